/*
 * Tracks a player's health on top of HealthBase, turning bullet, fall and steam pipe damage into
 * health loss, death and ragdoll. Bullet damage is scaled by a difficulty multiplier and by an
 * armor multiplier that Init reads from AgentInit. Health changes reach other clients through the
 * SetHealth RPC. In the mission-control role of a non-Alnevan game, SetHealth redraws the
 * heartbeat meter and raises PlayerHealthUpdated with the matching state.
 */
using UnityEngine;


public class PlayerHealth : HealthBase
{
    /// <summary>
    /// Normal is above 60% of max health, Erratic is above 30%, and Critical is at or below 30%.
    /// The state stays Undefined until the meter first updates.
    /// </summary>
    public enum HealthState
    {
        Undefined = 0,
        Normal = 1,
        Erratic = 2,
        Critical = 3
    }
    public delegate void PlayerHealthUpdate(HealthState state, float health);
    public event PlayerHealthUpdate PlayerHealthUpdated;

    public HealthState CurrentHealthState { get; private set; }

    public delegate void PlayerDiesHandler();
    public event PlayerDiesHandler PlayerDiesEvent;

    public delegate void PlayerGetsHitHandler();
    public event PlayerGetsHitHandler PlayerGetsHitEvent;

    /// <summary>
    /// Flat health removed per steam pipe hit; from 100 health, the fifth hit kills.
    /// </summary>
    protected const float SteamPipeDmg = 20f;

    protected AgentAnimationController playerAnimation;

    protected float playerMaxHealth;
    /// <summary>
    /// 1 for low-profile agents and 0.75 otherwise. It stays 0 until Init runs, so bullet damage
    /// before Init rounds to 0.
    /// </summary>
    protected float armorDamageMultiplier;

    /// <summary>
    /// Scales raw bullet damage: Easy takes a quarter and Insane takes triple. An unknown level
    /// logs an error and falls back to the Normal value.
    /// </summary>
    protected float difficultyDamageMultiplier
    {
        get
        {
            switch (GameOptions.instance.DifficultyOptions.PlayerHealth.Value)
            {
                case DifficultyLevel.Easy: return 0.25f;
                case DifficultyLevel.Normal: return 0.5f;
                case DifficultyLevel.Hard: return 1.0f;
                case DifficultyLevel.Insane: return 3.0f;
                default:
                    {
                        Debug.LogError("This should never happen");
                        return 0.5f;
                    }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        playerAnimation = GetComponent<AgentAnimationController>();
        // Fixed maximum; the meter thresholds and non-lethal fall damage are fractions of it.
        playerMaxHealth = 100f;
    }

    public virtual void Init()
    {
        armorDamageMultiplier = GetComponent<AgentInit>().IsLowProfile() ? 1 : 0.75f;
    }

    //We died for some reason
    public override void Kill(IncapacitationType incapacitationType)
    {
        // Analytics are sent before base.Kill, and PlayerDiesEvent fires last, after isConscious
        // is false.
        Analytics.ClandestineAnalytics.SendOneShotEvent(Analytics.AnalyticsEvent.SpyDie, incapacitationType.ToString());
        base.Kill(incapacitationType);
        isConscious = false;

        if (PlayerDiesEvent != null) PlayerDiesEvent();
    }

    //We took damage by some kind of projectile, kill motherfucker instantly with single shot in head OR with some shots anywhere on body
    public override void BulletDamage(WeaponType weaponType, AmmunitionType ammoType, Vector3 direction, Transform hitBox, Vector3 impactPoint, GameObject shooter)
    {
        // Airfoil rounds skip both the ammo table and the isConscious check. A Head hitbox sets
        // health to 0, and any other hitbox costs 1 point.
        if (ammoType == AmmunitionType.Airfoil)
        {
            SpawnBlood(impactPoint, direction, true);
            if (!CheatManager.instance.immortality)
            {
                if (hitBox.CompareTag("Head"))
                {
                    health = 0;
                }
                else
                {
                    health -= 1;
                }
            }
        }
        else
        {
            SpawnBlood(impactPoint, direction, false);

            if (isConscious)
            {
                float bulletDamage;
                // Per-weapon stats. The ammo type picks one damage value, and Ball or any type not
                // listed uses ballDamage.
                AmmoInfo ammoInfo = WeaponsInfo.instance.GetAmmoStats(weaponType);

                switch (ammoType)
                {
                    case AmmunitionType.AP:
                        bulletDamage = ammoInfo.apDamage;
                        break;
                    case AmmunitionType.Salvo:
                        bulletDamage = ammoInfo.salvoDamage;
                        break;
                    case AmmunitionType.Uranium:
                        bulletDamage = ammoInfo.uraniumDamage;
                        break;
                    default:
                        bulletDamage = ammoInfo.ballDamage;
                        break;
                }

                playerAnimation.Impact(direction);
                if (!CheatManager.instance.immortality)
                {
                    // Example: ballDamage 40 on Hard (1.0) with a 0.75 armor multiplier removes 30
                    // points. The same hit on Easy removes RoundToInt(7.5) = 8.
                    health -= Mathf.RoundToInt((bulletDamage * difficultyDamageMultiplier * armorDamageMultiplier));
                }

            }
        }

        //Only serialize the plebian
        if (PlayerGetsHitEvent != null)
        {
            PlayerGetsHitEvent();
            // Replication to other clients happens only when a hit handler is subscribed.
            SethHealthAndReplicateToMC(health);
        }

        //are we dead? if so Kill()
        if (isConscious && health <= 0)
        {
            // The isConscious guard stops a body that is already down from being killed twice.
            Kill(IncapacitationType.ShotDead);
        }

        // if dead activate Ragdoll instead of having the normal visual model to be visible
        if (!isConscious)
        {
            // Runs on every hit to a downed player, so later shots apply the ragdoll again with a
            // force of 500 to 1000 times the direction.
            Vector3 knockBackForceVector = direction * UnityEngine.Random.Range(500f, 1000f);

            ActivateRagdoll(hitBox.gameObject.name, knockBackForceVector);
        }

        GameInfoHelper.GetAgentCamera().GetComponent<AgentCameraController>().currentCameraMode.OnImpact();
    }

    public void FallDamage(float fallSpeed, bool lethal)
    {
        if (lethal)
        {
            health = 0f;
        }
        else
        {
            // A non-lethal fall removes half of max health: 100 drops to 50, and a second such
            // fall reaches 0 and kills. fallSpeed only sets the ragdoll push.
            health -= playerMaxHealth / 2f;
        }
		if(health <= 0)
        {
            Kill(IncapacitationType.ShotDead);
            // The push points straight down, at 65 times the fall speed, applied through the hip
            // joint.
            ActivateRagdoll(joints.hip.gameObject.name, Vector3.down * fallSpeed * 65f);
        }

    }

    public override void SteamPipeDamage(Vector3 dir)
    {
        health -= SteamPipeDmg;
        if (health <= 0)
        {
            Kill(IncapacitationType.ShotDead);
            // The knockback is 5000 along the normalized direction, so its size does not depend on
            // the length of dir.
            ActivateRagdoll(joints.hip.gameObject.name, dir.normalized * 5000f);
        }
    }

    public override void TransformerDamage(Vector3 dir)
    {
    }


    /// <summary>
    /// Sets health locally first, then sends it to every other client. The local SetHealth redraws
    /// the meter only in the mission-control role.
    /// </summary>
    public void SethHealthAndReplicateToMC(float newHealth)
    {
        SetHealth(newHealth);

        photonView.RPC("SetHealth", PhotonTargets.Others, newHealth);
    }

    public void ReplenishHealth()
    {
        SetHealth(playerMaxHealth);
        photonView.RPC("SetHealth", PhotonTargets.Others, playerMaxHealth);
    }

    [RPC]
    public void SetHealth(float newHealth)
    {
        health = newHealth;
        // Only the mission-control role in a non-Alnevan game draws the heartbeat meter.
        if (GameInfo.gameRole == GameRole.MC && !GameInfo.IsAlnevan)
        {
            UpdateHealthMeter();
        }
    }
   
    public void UpdateHealthMeter()
    {
        // Looked up by tag on each update. A missing object or sprite animation only logs an error
        // and leaves CurrentHealthState unchanged.
        GameObject HealthMeter = GameObject.FindGameObjectWithTag("HealthMeterTexture");
        if(HealthMeter != null)
        {
            UISpriteAnimation healthMeterSprite = HealthMeter.GetComponent<UISpriteAnimation>();
            if(healthMeterSprite != null)
            {
                // Example with max 100: 75 is Normal, 45 is Erratic, and 30 or less is Critical.
                if(health <= playerMaxHealth && health > playerMaxHealth * 0.6f)
                {
                    CurrentHealthState = HealthState.Normal;
                    if (PlayerHealthUpdated != null) PlayerHealthUpdated(HealthState.Normal, health);
                    healthMeterSprite.namePrefix = "Heartbeat-Normal_";
                }
                else if(health <= playerMaxHealth * 0.6f && health > playerMaxHealth * 0.3f)
                {
                    healthMeterSprite.namePrefix = "Heartbeat-Erratic";
                    CurrentHealthState = HealthState.Erratic;
                    if (PlayerHealthUpdated != null) PlayerHealthUpdated(HealthState.Erratic, health);
                }
                else
                {
                    healthMeterSprite.namePrefix = "Heartbeat-Critical_";
                    CurrentHealthState = HealthState.Critical;
                    if (PlayerHealthUpdated != null) PlayerHealthUpdated(HealthState.Critical, health);
                }

                // Resizes the sprite to the native pixel size of its new frame.
                HealthMeter.GetComponent<UISprite>().MakePixelPerfect();
            }
            else
            {
                Debug.LogError("Fucksticks! Object tagged HealthMeterTexture has no UISpriteAnimation component");
            }
        }
        else
        {
            Debug.LogError("No object with tag HealthMeterTexture found");
        }
    }
        
}
