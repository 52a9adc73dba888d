using UnityEngine;
using System;
using System.Text;
using EnumOptimization.Generics;

public class PartyGuardAIData : EnemyAIData
{
    /// <summary>
    /// The value names are the save keys, so they must stay in step with what the save constructor
    /// reads.
    /// </summary>
    public enum SavedAIDataPartyGuard { equipment, hair, beard, hairColor }

    /// <summary>
    /// Not checked for Random in DetermineRandoms, so it is used exactly as given.
    /// </summary>
    PartyGuardEquipment equipment;
    PartyGuardHair hair;
    PartyGuardBeard beard;
    PartyGuardHairColor hairColor;

    /// <summary>
    /// DetermineRandoms runs after all four fields are set, because the hair color roll reads the
    /// resolved hair.
    /// </summary>
    public PartyGuardAIData(Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead, bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker,
        PartyGuardEquipment equipment, PartyGuardHair hair, PartyGuardBeard beard, PartyGuardHairColor hairColor)
        : base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol, ignoreCuriousInvestigations, hasMarker)
    {
        this.equipment = equipment;
        this.hair = hair;
        this.beard = beard;
        this.hairColor = hairColor;
        DetermineRandoms();
    }

    public PartyGuardAIData(GameObject go)
        : base(go)
    {
        PartyGuardSpawnController spawnController = go.GetComponent<PartyGuardSpawnController>();
        this.equipment = spawnController.Equipment;
        this.hair = spawnController.Hair;
        this.beard = spawnController.Beard;
        this.hairColor = spawnController.HairColor;
    }

    /// <summary>
    /// The saved values are taken as they are, with no rolls.
    /// </summary>
    public PartyGuardAIData(SaveDictionary aiInfo,GameVersion gameVersion)
        : base(aiInfo,gameVersion)
    {
        this.equipment = Enum<PartyGuardEquipment>.Parse(aiInfo[Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.equipment)], false, true);
        this.hair = Enum<PartyGuardHair>.Parse(aiInfo[Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.hair)], false, true);
        this.beard = Enum<PartyGuardBeard>.Parse(aiInfo[Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.beard)], false, true);
        this.hairColor = Enum<PartyGuardHairColor>.Parse(aiInfo[Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.hairColor)], false, true);
    }

    /// <summary>
    /// These fields are added to the last enemiesInfo item that exists after base.SaveData.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb, Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.equipment), this.equipment);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.hair), this.hair);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.beard), this.beard);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataPartyGuard>.ToString(SavedAIDataPartyGuard.hairColor), this.hairColor);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }

    /// <summary>
    /// Returns null until the baked heat map is loaded. Unlike the other enemy data types, no armor
    /// flags are set after spawning.
    /// </summary>
    public override GameObject Spawn()
    {
        if (!HeatMapGenerator.instance.isBakedHeatMapLoaded)
        {
            return null;
        }

        base.Spawn();
        return gameObject;
    }

    public override string GetModelName()
    {
        return "AI/Models/PartyGuard";
    }
    protected override string GetSpawnControllerName()
    {
        return typeof(PartyGuardSpawnController).Name;
    }

    protected override void ReferenceSpawnController()
    {
        this.spawnController = gameObject.GetComponent<PartyGuardSpawnController>();
    }

    protected override void MixAndMatch()
    {
        // The arguments go by position: equipment, hair, beard, then hair color. AllBuffered also
        // reaches clients that join later.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int)equipment, (int)hair, (int)beard, (int)hairColor);
    }

    /// <summary>
    /// Hair is resolved before hair color because the color choice depends on it.
    /// </summary>
    protected override sealed void DetermineRandoms()
    {
        // Below 0.5 gives Full, below 0.75 gives Mohawk, otherwise Bald. For example, 0.8 gives
        // Bald.
        if (hair == PartyGuardHair.Random)
        {
            float hairChance = UnityEngine.Random.Range(0f, 1f);
            if (hairChance < 0.5f)
            {
                hair = PartyGuardHair.Full;
            }
            else if (hairChance < 0.75f)
            {
                hair = PartyGuardHair.Mohawk;
            }
            else
            {
                hair = PartyGuardHair.Bald;
            }
        }
        // A coin flip. A roll of exactly 0.5 leaves the beard off.
        if (beard == PartyGuardBeard.Random)
        {
            float beardChance = UnityEngine.Random.Range(0f, 1f);
            if (beardChance < 0.5f)
            {
                beard = PartyGuardBeard.Enabled;
            }
            else
            {
                beard = PartyGuardBeard.Disabled;
            }
        }
        if (hairColor == PartyGuardHairColor.Random)
        {
            float hairColorChance = UnityEngine.Random.Range(0f, 1f);
            // Only full hair gets a weighted color: blond below 0.15, black below 0.5, and brown
            // for the remaining half.
            if (hair == PartyGuardHair.Full)
            {
                if (hairColorChance < 0.15f)
                {
                    hairColor = PartyGuardHairColor.Blond;
                }
                else if (hairColorChance < 0.5f)
                {
                    hairColor = PartyGuardHairColor.Black;
                }
                else
                {
                    hairColor = PartyGuardHairColor.Brown;
                }
            }
            else
            {
                // A Mohawk or Bald guard always gets Blond when the color was Random, and the roll
                // above goes unused.
                hairColor = PartyGuardHairColor.Blond;
            }
        }
    }
}
