using UnityEngine;
using System;
using System.Text;
using EnumOptimization.Generics;

public class MercenaryFrenchAIData : EnemyAIData
{
    /// <summary>
    /// The value names are the save keys read back by the save constructor.
    /// </summary>
    public enum SavedAIDataMercenaryFrench { face, hat, glasses, haircut }

    public Face face;
    public Hat hat;
    /// <summary>
    /// A bool, unlike the glasses enum on the other mercenary, so it is written and read with bool
    /// conversion and is never randomized.
    /// </summary>
    public bool glasses;
    public Haircut haircut;

    /// <summary>
    /// DetermineRandoms is called after the fields are set, because it checks them for Random.
    /// </summary>
    public MercenaryFrenchAIData(Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead, bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker,
        Face face, Hat hat, bool glasses, Haircut haircut)
        : base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol, ignoreCuriousInvestigations, hasMarker)
    {
        this.face = face;
        this.hat = hat;
        this.glasses = glasses;
        this.haircut = haircut;
        DetermineRandoms();
    }

    public MercenaryFrenchAIData(GameObject go)
        : base(go)
    {
        MercenaryFrenchSpawnController spawnController = go.GetComponent<MercenaryFrenchSpawnController>();
        this.face = spawnController.Face;
        this.hat = spawnController.Hat;
        this.haircut = spawnController.Haircut;
        this.glasses = spawnController.Glasses;
    }

    public MercenaryFrenchAIData(SaveDictionary aiInfo,GameVersion gameVersion)
        :base(aiInfo,gameVersion)
    {
        this.face = Enum<Face>.Parse(aiInfo[Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.face)], false, true);
        this.hat = Enum<Hat>.Parse(aiInfo[Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.hat)], false, true);
        // Read with bool.Parse because SaveData writes this field as a bool.
        this.glasses = bool.Parse(aiInfo[Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.glasses)]);
        this.haircut = Enum<Haircut>.Parse(aiInfo[Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.haircut)], false, true);
    }

    /// <summary>
    /// This class's fields are added to the last enemiesInfo item after base.SaveData has run.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.face), this.face);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.hat), this.hat);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.glasses), this.glasses);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenaryFrench>.ToString(SavedAIDataMercenaryFrench.haircut), this.haircut);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }

    /// <summary>
    /// Returns null until the baked heat map is loaded. Only body armor is added. Head armor is not
    /// touched here.
    /// </summary>
    public override GameObject Spawn()
    {
        if (!HeatMapGenerator.instance.isBakedHeatMapLoaded)
        {
            return null;
        }

        base.Spawn();
        AIHealth aiHealth = gameObject.GetComponent<AIHealth>();
        aiHealth.BodyArmor = true;
        return gameObject;
    }

    public override string GetModelName()
    {
        return "AI/Models/MercenaryFrench";
    }
    protected override string GetSpawnControllerName()
    {
        return typeof(MercenaryFrenchSpawnController).Name;
    }
    protected override void ReferenceSpawnController()
    {
        this.spawnController = gameObject.GetComponent<MercenaryFrenchSpawnController>();
    }
    protected override void MixAndMatch()
    {
        // The arguments go by position: face, hat, the glasses bool, then haircut. This order must
        // match the receiving method.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int)face, (int)hat, glasses, (int)haircut);
    }

    /// <summary>
    /// Glasses are not handled here because the bool has no Random state to resolve.
    /// </summary>
    protected override sealed void DetermineRandoms()
    {
        // Same bands as the other mercenary face: below 0.5 Balaclava, below 0.75 Beard, otherwise
        // Shaven.
        if (face == Face.Random)
        {
            float faceChance = UnityEngine.Random.Range(0f, 1f);
            if (faceChance < 0.5f)
            {
                face = Face.Balaclava;
            }
            else if (faceChance < 0.75f)
            {
                face = Face.Beard;
            }
            else
            {
                face = Face.Shaven;
            }
        }
        // A coin flip. A roll of exactly 0.5 gives Disabled.
        if (hat == Hat.Random)
        {
            float hatChance = UnityEngine.Random.Range(0f, 1f);
            if (hatChance < 0.5f)
            {
                hat = Hat.Enabled;
            }
            else
            {
                hat = Hat.Disabled;
            }
        }
        // The roll is compared against a double literal, with the same 50/50 split between Mohawk
        // and Bald.
        if (haircut == Haircut.Random)
        {
            float haircutChance = UnityEngine.Random.Range(0f, 1f);
            if (haircutChance < 0.5)
            {
                haircut = Haircut.Mohawk;
            }
            else
            {
                haircut = Haircut.Bald;
            }
        }
    }
}
