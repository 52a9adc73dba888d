/*
 * Holds a security guard's appearance choices and carries them between three sources: constructor
 * arguments, a placed scene object's SecurityGuardSpawnController, and a saved SaveDictionary. The
 * argument constructor resolves any Random choices through DetermineRandoms. SaveData writes the
 * eight appearance fields under keys named after SavedAIDataSecurityGuard, and the save
 * constructor reads them back by the same keys. When spawned, armor and phenotype pick the model,
 * upperBody sets AIHealth body armor, and MixAndMatch sends all eight values over a buffered
 * Photon RPC so every client dresses the model alike.
 */
using System;
using EnumOptimization.Generics;
using UnityEngine;

public class SecurityGuardAIData : EnemyAIData
{
    /// <summary>
    /// Member names serve as the save keys in both SaveData and the save constructor, so renaming a
    /// member changes the key and entries saved under the old name no longer match.
    /// </summary>
    public enum SavedAIDataSecurityGuard
    {
        armor,
        phenotype,
        mustache,
        cap,
        lowerBody,
        upperBody,
        hair,
        skin
    }

    /// <summary>
    /// Chooses between the two cap pools and the two upper-body pools in DetermineRandoms; only the
    /// argument constructor assigns it.
    /// </summary>
    private readonly RandomSetting randomSetting;
    private Phenotype phenotype;
    private Armor armor;
    private Mustache mustache;
    private Cap cap;
    private LowerBody lowerBody;
    private UpperBody upperBody;
    private Hair hair;
    private Skin skin;
    /// <summary>
    /// Used only inside DetermineRandoms, to choose the hair and skin pools.
    /// </summary>
    private Race race;

    public SecurityGuardAIData(Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead,
        bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker, RandomSetting randomSetting, Phenotype phenotype, Armor armor, Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody, Hair hair, Skin skin)
        : base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks, takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol, ignoreCuriousInvestigations, hasMarker)
    {
        this.randomSetting = randomSetting;
        this.phenotype = phenotype;
        this.armor = armor;
        this.mustache = mustache;
        this.cap = cap;
        this.lowerBody = lowerBody;
        this.upperBody = upperBody;
        this.hair = hair;
        this.skin = skin;

        // Runs last so every field it reads, randomSetting included, is already set. Because it is
        // sealed, this constructor call cannot dispatch to a further override.
        DetermineRandoms();
    }

    public SecurityGuardAIData(GameObject go)
        : base(go)
    {
        // Copies the values the placed object's controller holds as they are; DetermineRandoms is
        // not called on this path.
        var spawnController = go.GetComponent<SecurityGuardSpawnController>();
        mustache = spawnController.Mustache;
        cap = spawnController.Cap;
        lowerBody = spawnController.LowerBody;
        upperBody = spawnController.UpperBody;
        hair = spawnController.Hair;
        skin = spawnController.Skin;
        armor = spawnController.Armor;
        phenotype = spawnController.Phenotype;
    }

    public SecurityGuardAIData(SaveDictionary aiInfo, GameVersion gameVersion)
        : base(aiInfo, gameVersion)
    {
        // Each field is read under the same key that SaveData writes it with. No random rolls
        // happen on load, so the look is whatever was saved.
        armor = Enum<Armor>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.armor)], false, true);
        phenotype = Enum<Phenotype>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.phenotype)], false, true);
        mustache = Enum<Mustache>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.mustache)], false, true);
        cap = Enum<Cap>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.cap)], false, true);
        lowerBody = Enum<LowerBody>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.lowerBody)], false, true);
        upperBody = Enum<UpperBody>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.upperBody)], false, true);
        hair = Enum<Hair>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.hair)], false, true);
        skin = Enum<Skin>.Parse(aiInfo[Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.skin)], false, true);
    }

    public override void SaveData(ref MissionSaveData data)
    {
        // Runs before the guard fields are built, so those fields are appended to the last item of
        // data.enemiesInfo after the base class has written its part.
        base.SaveData(ref data);

        // Fields are written as enum-name keys paired with their values, matching the lookups in
        // the save constructor.
        var newSerializer = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.armor), armor);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.phenotype), phenotype);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.mustache), mustache);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.cap), cap);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.lowerBody), lowerBody);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.upperBody), upperBody);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.hair), hair);
        SaveSerialization.Append(ref newSerializer, Enum<SavedAIDataSecurityGuard>.ToString(SavedAIDataSecurityGuard.skin), skin);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, newSerializer.ToString());
    }

    public override GameObject Spawn()
    {
        // Without the baked heat map, nothing is spawned and callers get null; this check happens
        // before base.Spawn creates anything.
        if (!HeatMapGenerator.instance.isBakedHeatMapLoaded)
        {
            return null;
        }

        // The return value is ignored; the inherited gameObject field is used from here on.
        base.Spawn();

        // Set armor properties on spawned object
        var aiHealth = gameObject.GetComponent<AIHealth>();
        // Body armor follows upperBody, not armor. For rolled data, DetermineRandoms keeps the two
        // in step by forcing upperBody to Armor whenever armor is BodyArmor.
        aiHealth.BodyArmor = upperBody == UpperBody.Armor;

        return gameObject;
    }

    public override string GetModelName()
    {
        // Body armor or a fit build both select the fit model. For example, an unfit guard with
        // BodyArmor still gets SecurityGuardFit; otherwise the plain model is used.
        return armor == Armor.BodyArmor || phenotype == Phenotype.Fit
            ? "AI/Models/SecurityGuardFit"
            : "AI/Models/SecurityGuard";
    }

    protected override string GetSpawnControllerName()
    {
        return typeof(SecurityGuardSpawnController).Name;
    }

    protected override void ReferenceSpawnController()
    {
        spawnController = gameObject.GetComponent<SecurityGuardSpawnController>();
    }

    protected override void MixAndMatch()
    {
        // AllBuffered sends the call to all clients and keeps it for clients that join later. The
        // ints go in this fixed order, which must match the receiving MixAndMatch parameters.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int) mustache, (int) cap, (int) lowerBody, (int) upperBody, (int) hair, (int) skin, (int) phenotype, (int) armor);
    }

    /// <summary>
    /// Each field still set to Random is replaced by a weighted roll, and fields set explicitly are
    /// kept, except upperBody, which armor can override. The order matters: armor is settled before
    /// upperBody, and race and hair are settled before skin.
    /// </summary>
    protected sealed override void DetermineRandoms()
    {
        if (armor == Armor.Random)
        {
            float armorTypeRandom = UnityEngine.Random.Range(0f, 1f);
            if (armorTypeRandom < 0.5f)
            {
                armor = Armor.BodyArmor;
            }
            else
            {
                armor = Armor.Unarmored;
            }
        }

        if (phenotype == Phenotype.Random)
        {
            float phenotypeRandom = UnityEngine.Random.Range(0f, 1f);
            // Fit is three times as likely: a roll of 0.2 gives Unfit, while 0.3 gives Fit.
            if (phenotypeRandom < 0.25f)
            {
                phenotype = Phenotype.Unfit;
            }
            else
            {
                phenotype = Phenotype.Fit;
            }
        }

        if (mustache == Mustache.Random)
        {
            float mustacheRandom = UnityEngine.Random.Range(0f, 1f);
            if (mustacheRandom < 0.5f)
            {
                mustache = Mustache.Enabled;
            }
            else
            {
                mustache = Mustache.Disabled;
            }
        }

        if (cap == Cap.Random)
        {
            float capRandom = UnityEngine.Random.Range(0f, 1f);
            // The setting only changes which cap can appear; a bare head still takes half the
            // rolls either way.
            if (randomSetting == RandomSetting.AllOniW)
            {
                if (capRandom < 0.5f)
                {
                    cap = Cap.Cap1;
                }
                else
                {
                    cap = Cap.None;
                }
            }
            else
            {
                if (capRandom < 0.5f)
                {
                    cap = Cap.Cap2;
                }
                else
                {
                    cap = Cap.None;
                }
            }
        }

        if (lowerBody == LowerBody.Random)
        {
            float lowerBodyRandom = UnityEngine.Random.Range(0f, 1f);
            if (lowerBodyRandom < 0.5f)
            {
                lowerBody = LowerBody.Boots;
            }
            else
            {
                lowerBody = LowerBody.Shoes;
            }
        }

        // This is checked before upperBody's own Random test, so body armor replaces even an
        // explicitly chosen upper body.
        if (armor == Armor.BodyArmor)
        {
            upperBody = UpperBody.Armor;
        }
        else if (upperBody == UpperBody.Random)
        {
            float upperBodyRandom = UnityEngine.Random.Range(0f, 1f);
            // Three roughly equal bands: for example, a roll of 0.5 falls in the second band and
            // gives Pullover. The other setting splits evenly between Jacket and Vest.
            if (randomSetting == RandomSetting.AllOniW)
            {
                if (upperBodyRandom < 0.33f)
                {
                    upperBody = UpperBody.LongSleeve;
                }
                else if (upperBodyRandom < 0.67f)
                {
                    upperBody = UpperBody.Pullover;
                }
                else
                {
                    upperBody = UpperBody.ShortSleeve;
                }
            }
            else
            {
                if (upperBodyRandom < 0.5f)
                {
                    upperBody = UpperBody.Jacket;
                }
                else
                {
                    upperBody = UpperBody.Vest;
                }
            }
        }

        float raceRandom = UnityEngine.Random.Range(0f, 1f);
        // Rolled on every call, whether or not hair or skin is Random; rolls below 0.2 give Black,
        // so about one guard in five.
        race = raceRandom < 0.2f ? Race.Black : Race.White;

        if (hair == Hair.Random)
        {
            float hairRandom = UnityEngine.Random.Range(0f, 1f);
            // White bands: below 0.5 gives Black, 0.5 up to 0.9 gives Blond, and the top tenth
            // gives Red. Otherwise, three quarters of rolls give CurlyBlack and one quarter
            // CurlyGrey.
            if (race == Race.White)
            {
                if (hairRandom < 0.5)
                {
                    hair = Hair.Black;
                }
                else if (hairRandom < 0.9f)
                {
                    hair = Hair.Blond;
                }
                else
                {
                    hair = Hair.Red;
                }
            }
            else
            {
                if (hairRandom < 0.75)
                {
                    hair = Hair.CurlyBlack;
                }
                else
                {
                    hair = Hair.CurlyGrey;
                }
            }
        }

        if (skin == Skin.Random)
        {
            float skinRandom = UnityEngine.Random.Range(0f, 1f);
            if (race == Race.White)
            {
                // Red hair always gives Skin03, including hair set explicitly rather than rolled.
                // For example, a hair roll of 0.95 gives Red, and then Skin03 follows whatever
                // skinRandom is.
                if (hair == Hair.Red)
                {
                    skin = Skin.Skin03;
                }
                else if (skinRandom < 0.33f)
                {
                    skin = Skin.Skin01;
                }
                else if (skinRandom < 0.67f)
                {
                    skin = Skin.Skin02;
                }
                else
                {
                    skin = Skin.Skin03;
                }
            }
            else
            {
                // Dark skins split into roughly equal thirds at 0.33 and 0.67, the same cut points
                // as the white skins.
                if (skinRandom < 0.33f)
                {
                    skin = Skin.SkinDark01;
                }
                else if (skinRandom < 0.67f)
                {
                    skin = Skin.SkinDark02;
                }
                else
                {
                    skin = Skin.SkinDark03;
                }
            }
        }
    }
}
