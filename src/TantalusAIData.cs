/*
 * Holds a Tantalus enemy's night-vision and helmet-strap choices, moving them between constructor
 * arguments, a placed object's TantalusSpawnController, and saved data keyed by
 * SavedAIDataTantalus member names. The argument constructor resolves Random values by coin flip,
 * and SaveData and the save constructor write and read the two values with matching keys. Spawn
 * gives the model head and body armor plus a helmet hitbox, and MixAndMatch sends both values over
 * a buffered Photon RPC so clients show the same gear.
 */
using System;
using EnumOptimization.Generics;
using UnityEngine;

public class TantalusAIData : EnemyAIData
{
    /// <summary>
    /// Member names are the save keys, so renaming one stops entries saved under the old name from
    /// matching on load.
    /// </summary>
    public enum SavedAIDataTantalus
    {
        nightVision,
        helmetStrap
    }

    private Nightvision nightVision;
    private HelmetStrap helmetStrap;

    public TantalusAIData(Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead,
        bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker, Nightvision nightVision, HelmetStrap helmetStrap)
        : base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol, ignoreCuriousInvestigations, hasMarker)
    {
        this.nightVision = nightVision;
        this.helmetStrap = helmetStrap;
        // Sealed, so this constructor call runs this version; it is the only constructor that
        // rolls randoms.
        DetermineRandoms();
    }

    public TantalusAIData(GameObject go)
        : base(go)
    {
        // Values are copied as the controller holds them; DetermineRandoms is not run here.
        var spawnController = go.GetComponent<TantalusSpawnController>();
        nightVision = spawnController.Nightvision;
        helmetStrap = spawnController.HelmetStrap;
    }

    public TantalusAIData(SaveDictionary aiInfo, GameVersion gameVersion)
        : base(aiInfo, gameVersion)
    {
        // Read under the same keys SaveData writes, with no rerolling on load.
        nightVision = Enum<Nightvision>.Parse(aiInfo[Enum<SavedAIDataTantalus>.ToString(SavedAIDataTantalus.nightVision)], false, true);
        helmetStrap = Enum<HelmetStrap>.Parse(aiInfo[Enum<SavedAIDataTantalus>.ToString(SavedAIDataTantalus.helmetStrap)], false, true);
    }

    public override void SaveData(ref MissionSaveData data)
    {
        // Runs first, so the two fields are appended to the last enemiesInfo item after the base
        // class's part.
        base.SaveData(ref data);

        var newSerializer = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataTantalus>.ToString(SavedAIDataTantalus.nightVision), nightVision);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataTantalus>.ToString(SavedAIDataTantalus.helmetStrap), helmetStrap);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, newSerializer.ToString());
    }

    public override GameObject Spawn()
    {
        // Returns null before base.Spawn when the baked heat map is not loaded, so nothing is
        // created.
        if (!HeatMapGenerator.instance.isBakedHeatMapLoaded)
        {
            return null;
        }

        base.Spawn();

        // Set armor properties on spawned object
        var aiHealth = gameObject.GetComponent<AIHealth>();
        // Both armor flags and the helmet hitbox are applied to every Tantalus, whatever gear was
        // chosen.
        aiHealth.BodyArmor = true;
        aiHealth.HeadArmor = true;

        // Instantiate helmet hitbox
        HitBoxCreator.GenerateHelmetHitbox(gameObject.transform);

        return gameObject;
    }

    public override string GetModelName()
    {
        return "AI/Models/Tantalus";
    }

    protected override string GetSpawnControllerName()
    {
        return typeof(TantalusSpawnController).Name;
    }

    protected override void ReferenceSpawnController()
    {
        spawnController = gameObject.GetComponent<TantalusSpawnController>();
    }

    protected override void MixAndMatch()
    {
        // Argument order must match the receiver's parameters: night vision first, then helmet
        // strap.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int) nightVision, (int) helmetStrap);
    }

    protected sealed override void DetermineRandoms()
    {
        // Each Random value becomes Enabled or Disabled with even odds; rolls below 0.5 give
        // Disabled.
        if (nightVision == Nightvision.Random)
        {
            float nightVisionRandom = UnityEngine.Random.Range(0f, 1f);
            if (nightVisionRandom < 0.5)
            {
                nightVision = Nightvision.Disabled;
            }
            else
            {
                nightVision = Nightvision.Enabled;
            }
        }

        if (helmetStrap == HelmetStrap.Random)
        {
            float helmetStrapRandom = UnityEngine.Random.Range(0f, 1f);
            if (helmetStrapRandom < 0.5)
            {
                helmetStrap = HelmetStrap.Disabled;
            }
            else
            {
                helmetStrap = HelmetStrap.Enabled;
            }
        }
    }
}
