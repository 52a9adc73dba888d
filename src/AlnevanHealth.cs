/*
 * Applies damage to the Alnevan character through PlayerHealth's hooks, reusing its fields, blood,
 * ragdoll and replication helpers. BulletDamage works out the hit and raises AlnevanGetsHitEvent,
 * which also triggers health replication. When health reaches zero it calls this class's own Kill,
 * which raises AlnevanDiesEvent. Transformer damage is ignored, and Init does no setup.
 */
using UnityEngine;


/// <summary>
/// Damage rules match PlayerHealth, but death raises AlnevanDiesEvent and skips the base kill steps
/// and analytics.
/// </summary>
public class AlnevanHealth : PlayerHealth
{
    /// <summary>
    /// Raised from this class's Kill. PlayerDiesEvent is not raised here.
    /// </summary>
    public delegate void AlnevanDiesHandler();
    public event AlnevanDiesHandler AlnevanDiesEvent;

    /// <summary>
    /// Raised for every bullet hit, Airfoil or not, before the death check. Health is replicated
    /// only when this event has a handler.
    /// </summary>
    public delegate void AlnevanGetsHitHandler();
    public event AlnevanGetsHitHandler AlnevanGetsHitEvent;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Empty override. PlayerHealth.Init, which sets armorDamageMultiplier from AgentInit, does not
    /// run for this class.
    /// </summary>
    public override void Init()
    {
        
    }

    /// <summary>
    /// Only zeroes health and clears isConscious before notifying. The incapacitationType argument
    /// is not used.
    /// </summary>
    public override void Kill(IncapacitationType incapacitationType)
    {
        health = 0;
        isConscious = false;

        if (AlnevanDiesEvent != null) AlnevanDiesEvent();
    }

    public override void BulletDamage(WeaponType weaponType, AmmunitionType ammoType, Vector3 direction, Transform hitBox, Vector3 impactPoint, GameObject shooter)
    {
        // Airfoil hits skip the isConscious check. A Head hitbox sets health to 0, and any other
        // hitbox takes exactly 1 point.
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

            // Other ammo only harms a conscious character. Hits on a body that is already down
            // still spawn blood and ragdoll below.
            if (isConscious)
            {
                float bulletDamage;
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
                    case AmmunitionType.Ball:
                    case AmmunitionType.Airfoil:
                        default:
                        bulletDamage = ammoInfo.ballDamage;
                        break;
                }

                playerAnimation.Impact(direction);

                if (!CheatManager.instance.immortality)
                {
                    // Example: 40 base damage on Normal (0.5) with a 0.75 armor multiplier removes
                    // RoundToInt(15) = 15 points.
                    health -= Mathf.RoundToInt((bulletDamage * difficultyDamageMultiplier * armorDamageMultiplier));
                }

                
            }
        }

        if (AlnevanGetsHitEvent != null)
        {
            AlnevanGetsHitEvent();
            SethHealthAndReplicateToMC(health);  
        }

        //are we dead? if so Kill()
        if (isConscious && health <= 0)
        {
            // The isConscious check stops Kill from firing again on later hits.
            Kill(IncapacitationType.ShotDead);
        }

        // if dead activate Ragdoll instead of having the normal visual model to be visible
        if (!isConscious)
        {
            // The force is the hit direction scaled by a random float from 500 to 1000.
            Vector3 knockBackForceVector = direction * UnityEngine.Random.Range(500f, 1000f);

            ActivateRagdoll(hitBox.gameObject.name, knockBackForceVector);
        }

        GameInfoHelper.GetAgentCamera().GetComponent<AgentCameraController>().currentCameraMode.OnImpact();
    }

    public override void TransformerDamage(Vector3 dir)
    {

    }
}
