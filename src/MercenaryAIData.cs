/*
 * Holds the setup of one mercenary enemy and turns it into a spawned, dressed character. The
 * authoring constructor resolves every Random look value by rolling dice, while the constructor
 * taking a GameObject and the save constructor copy values as they are. SaveData and the save
 * constructor must use the same keys. Spawn waits for a baked heat map, then adds body armor, adds
 * head armor and a helmet hitbox for the Heavy type only, and re-reads the type from the spawn
 * controller. MixAndMatch sends the look to all clients as integers.
 */
using UnityEngine;
using System;
using System.Text;
using EnumOptimization.Generics;

public class MercenaryAIData : EnemyAIData
{
    /// <summary>
    /// The names of these values are the save keys, so renaming one makes older save entries
    /// unreadable by the save constructor.
    /// </summary>
    public enum SavedAIDataMercenary { type, race, face, hat, glasses, haircut, helmetStrap }

    public MercenaryType type;
    public Face face;
    public Hat hat;
    public Glasses glasses;
    public Haircut haircut;
    public HelmetStrap helmetStrap;

    /// <summary>
    /// Used when the enemy is placed from settings. The look values are stored first because
    /// DetermineRandoms reads them and replaces each Random value.
    /// </summary>
    public MercenaryAIData(Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead, bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker,
        MercenaryType type, Face face, Hat hat, Glasses glasses, Haircut haircut,HelmetStrap helmetStrap)
        : base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol, ignoreCuriousInvestigations, hasMarker)
    {
        this.type = type;
        this.face = face;
        this.hat = hat;
        this.glasses = glasses;
        this.haircut = haircut;
        this.helmetStrap = helmetStrap;
        DetermineRandoms();
    }

    /// <summary>
    /// Takes the look from an enemy already in the scene. No dice are rolled, so the object's
    /// current controller values are kept as they are.
    /// </summary>
    public MercenaryAIData(GameObject go)
        : base(go)
    {
        MercenarySpawnController spawnController = go.GetComponent<MercenarySpawnController>();
        this.face = spawnController.Face;
        this.hat = spawnController.Hat;
        this.glasses = spawnController.Glasses;
        this.haircut = spawnController.Haircut;
        this.helmetStrap = spawnController.HelmetStrap;
        this.type = spawnController.MercenaryType;
    }

    /// <summary>
    /// Each key comes from the name of a SavedAIDataMercenary value and must match a key that
    /// SaveData writes. DetermineRandoms is not called, so the saved values are used exactly.
    /// </summary>
    public MercenaryAIData(SaveDictionary aiInfo,GameVersion gameVersion)
        : base(aiInfo,gameVersion)
    {
        this.type = Enum<MercenaryType>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.type)], false, true);
        this.face = Enum<Face>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.face)], false, true);
        this.hat = Enum<Hat>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.hat)], false, true);
        this.glasses = Enum<Glasses>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.glasses)], false, true);
        this.haircut = Enum<Haircut>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.haircut)], false, true);
        this.helmetStrap = Enum<HelmetStrap>.Parse(aiInfo[Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.helmetStrap)], false, true);
    }

    /// <summary>
    /// base.SaveData runs first, and AppendToLastListItem then adds these fields to the last item
    /// in enemiesInfo, so that order of calls keeps them with this enemy's entry.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb,Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.type), this.type);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.face), this.face);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.hat), this.hat);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.glasses), this.glasses);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.haircut), this.haircut);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMercenary>.ToString(SavedAIDataMercenary.helmetStrap), this.helmetStrap);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }

    /// <summary>
    /// Returns null without spawning until the baked heat map is loaded. The code after that reads
    /// the inherited gameObject that base.Spawn works with.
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

        // Only Heavy gets head armor. Medium and any other type value get it turned off.
        if (type == MercenaryType.Heavy)
            aiHealth.HeadArmor = true;
        else
            aiHealth.HeadArmor = false;

        // The helmet hitbox is added only when head armor is set, so a Medium has no helmet to
        // hit.
        if (aiHealth.HeadArmor)
        {
            HitBoxCreator.GenerateHelmetHitbox(gameObject.transform);
        }
        // Copies the type back from the controller of the spawned object, so this data matches
        // what the object reports.
        MercenarySpawnController spawnController = gameObject.GetComponent<MercenarySpawnController>();
        this.type = spawnController.MercenaryType;

        return gameObject;
    }
    public override string GetModelName()
    {
        // Heavy uses the heavy model. Every other type value falls back to the medium model.
        return (type == MercenaryType.Heavy) ? "AI/Models/MercenaryHeavy" : "AI/Models/MercenaryMedium";
    }
    protected override string GetSpawnControllerName()
    {
        return typeof(MercenarySpawnController).Name;
    }
    protected override void ReferenceSpawnController()
    {
        this.spawnController = gameObject.GetComponent<MercenarySpawnController>();
    }
    protected override void MixAndMatch()
    {
        // The receiving MixAndMatch takes these arguments by position, so the order (type, face,
        // hat, glasses, haircut, helmetStrap) must match it. AllBuffered also delivers the call to
        // clients that join later.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int)type,(int)face,(int)hat,(int)glasses,(int)haircut,(int)helmetStrap);
    }

    /// <summary>
    /// The type is resolved first because the hat and glasses rolls below depend on it.
    /// </summary>
    protected override sealed void DetermineRandoms()
    {
        if (type == MercenaryType.Random)
        {
            float typeChance = UnityEngine.Random.Range(0f, 1f);
            if (typeChance < 0.5f)
            {
                type = MercenaryType.Heavy;
            }
            else
            {
                type = MercenaryType.Medium;
            }
        }
        // Each roll is a float from 0 to 1. For example, 0.6 fails the check against 0.5 and
        // passes the one against 0.75, so the face becomes Beard.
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
        // A Heavy always gets a hat. Other types get one on a coin flip.
        if (hat == Hat.Random)
        {
            if (type == MercenaryType.Heavy)
            {
                hat = Hat.Enabled;
            }
            else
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
        }
        // A Heavy splits its roll into four quarters: helmet goggles, goggles, shades and none.
        // For example, 0.4 gives Goggles. Other types get shades on a roll below 0.5.
        if (glasses == Glasses.Random)
        {
            float glassesChance = UnityEngine.Random.Range(0f, 1f);
            if (type == MercenaryType.Heavy)
            {
                if (glassesChance < 0.25f)
                {
                    glasses = Glasses.GogglesHelmet;
                }
                else if (glassesChance < 0.5f)
                {
                    glasses = Glasses.Goggles;
                }
                else if (glassesChance < 0.75f)
                {
                    glasses = Glasses.Shades;
                }
                else
                {
                    glasses = Glasses.None;
                }
            }
            else
            {
                if (glassesChance < 0.5f)
                {
                    glasses = Glasses.Shades;
                }
                else
                {
                    glasses = Glasses.None;
                }
            }
        }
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
        // The strap is left off on a roll below 0.3, so it is on about seven times in ten.
        if (helmetStrap == HelmetStrap.Random)
        {
            float helmetStrapChance = UnityEngine.Random.Range(0f, 1f);
            if (helmetStrapChance < 0.3)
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
