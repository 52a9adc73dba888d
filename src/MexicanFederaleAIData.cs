using UnityEngine;
using System;
using System.Text;
using EnumOptimization.Generics;

public class MexicanFederaleAIData : EnemyAIData
{
    /// <summary>
    /// Chooses which pair of probability tables the lower and upper body rolls use. SaveData does
    /// not write it, and only the authoring constructor sets it, so it has an effect only inside
    /// DetermineRandoms.
    /// </summary>
    RandomSetting randomSetting;
    Phenotype phenotype;
    Armor armor;
    Mustache mustache;
    Cap cap;
    LowerBody lowerBody;
    UpperBody upperBody;
    public FederaleHair hair;
    public FederaleSkin skin;

    /// <summary>
    /// The value names are save keys shared by SaveData and the save constructor. There is no key
    /// for randomSetting.
    /// </summary>
    public enum SavedAIDataMexicanFederale { armor, phenotype, mustache, cap, lowerBody, upperBody, hair, skin }

    /// <summary>
    /// All values are assigned before DetermineRandoms because it reads randomSetting and armor
    /// while resolving the others.
    /// </summary>
    public MexicanFederaleAIData
        (Vector3 spawnPosition, Quaternion spawnRotation, GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks, bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead, bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker,
        RandomSetting randomSetting, Phenotype phenotype, Armor armor, Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody, FederaleHair hair, FederaleSkin skin)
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
        DetermineRandoms();
    }

    /// <summary>
    /// Copies the look from the spawn controller of an existing object. randomSetting is left at
    /// its default.
    /// </summary>
    public MexicanFederaleAIData(GameObject go)
        : base(go)
    {
        MexicanFederaleSpawnController spawnController = go.GetComponent<MexicanFederaleSpawnController>();
        this.phenotype = spawnController.Phenotype;
        this.armor = spawnController.Armor;
        this.mustache = spawnController.Mustache;
        this.cap = spawnController.Cap;
        this.lowerBody = spawnController.LowerBody;
        this.upperBody = spawnController.UpperBody;
        this.hair = spawnController.Hair;
        this.skin = spawnController.Skin;
    }

    /// <summary>
    /// Reads the values exactly as saved, including upperBody, without rolling again.
    /// </summary>
    public MexicanFederaleAIData(SaveDictionary aiInfo,GameVersion gameVersion)
        : base(aiInfo,gameVersion)
    {
        this.armor = Enum<Armor>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.armor)], false, true);
        this.phenotype = Enum<Phenotype>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.phenotype)], false, true);
        this.mustache = Enum<Mustache>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.mustache)], false, true);
        this.cap = Enum<Cap>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.cap)], false, true);
        this.lowerBody = Enum<LowerBody>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.lowerBody)], false, true);
        this.upperBody = Enum<UpperBody>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.upperBody)], false, true);
        this.hair = Enum<FederaleHair>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.hair)], false, true);
        this.skin = Enum<FederaleSkin>.Parse(aiInfo[Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.skin)], false, true);
    }

    /// <summary>
    /// Runs after base.SaveData so that AppendToLastListItem adds these fields to this enemy's
    /// entry.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.armor), this.armor);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.phenotype), this.phenotype);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.mustache), this.mustache);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.cap), this.cap);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.lowerBody), this.lowerBody);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.upperBody), this.upperBody);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.hair), this.hair);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataMexicanFederale>.ToString(SavedAIDataMexicanFederale.skin), this.skin);

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }

    /// <summary>
    /// Returns null until the baked heat map is loaded. Body armor is set whatever the armor value
    /// is.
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
        // The fit model is used when the enemy has body armor or a Fit body type. For example,
        // Unarmored with Unfit gives the standard model.
        return (this.armor == Armor.BodyArmor || this.phenotype == Phenotype.Fit) ? "AI/Models/MexicanFederaleFit" : "AI/Models/MexicanFederale";
    }
    protected override string GetSpawnControllerName()
    {
        return typeof(MexicanFederaleSpawnController).Name;
    }
    protected override void ReferenceSpawnController()
    {
        this.spawnController = gameObject.GetComponent<MexicanFederaleSpawnController>();
    }
    protected override void MixAndMatch()
    {
        // The order is mustache, cap, lowerBody, upperBody, hair, skin, then phenotype. Armor is
        // not sent itself; its effect travels as an upperBody of Armor and through the model name.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int)mustache, (int)cap, (int)lowerBody, (int)upperBody, (int)hair, (int)skin, (int)phenotype);
    }

    protected override sealed void DetermineRandoms()
    {
        // Armor is resolved first because the upper body step below depends on it.
        if (armor == Armor.Random)
        {
            float armorChance = UnityEngine.Random.Range(0f, 1f);
            if (armorChance < 0.5f)
            {
                armor = Armor.BodyArmor;
            }
            else
            {
                armor = Armor.Unarmored;
            }
        }

        // Only a roll below 0.25 gives Unfit, so about three in four rolls give Fit.
        if (phenotype == Phenotype.Random)
        {
            float phenotypeChance = UnityEngine.Random.Range(0f, 1f);
            if (phenotypeChance < 0.25f)
            {
                phenotype = Phenotype.Unfit;
            }
            else
            {
                phenotype = Phenotype.Fit;
            }
        }
        // A roll below 0.66 adds a mustache.
        if (this.mustache == Mustache.Random)
        {
            float mustacheChance = UnityEngine.Random.Range(0f, 1f);
            if (mustacheChance < 0.66f)
            {
                this.mustache = Mustache.Enabled;
            }
            else
            {
                this.mustache = Mustache.Disabled;
            }
        }
        // Three bands: below 0.33 gives Cap1, below 0.66 gives Cap2, and the rest gives no cap.
        if (this.cap == Cap.Random)
        {
            float capChance = UnityEngine.Random.Range(0f, 1f);
            if (capChance < 0.33f)
            {
                this.cap = Cap.Cap1;
            }
            else if (capChance < 0.66f)
            {
                this.cap = Cap.Cap2;
            }
            else
            {
                this.cap = Cap.None;
            }
        }
        if (this.lowerBody == LowerBody.Random)
        {
            float lowerBodyChance = UnityEngine.Random.Range(0f, 1f);
            // Configuration1 favors shoes, with boots only below 0.25. Any other setting reverses
            // this, with boots below 0.75.
            if (randomSetting == RandomSetting.Configuration1)
            {
                if (lowerBodyChance < 0.25f)
                {
                    this.lowerBody = LowerBody.Boots;
                }
                else
                {
                    this.lowerBody = LowerBody.Shoes;
                }
            }
            else //set 2
            {
                if (lowerBodyChance < 0.75f)
                {
                    this.lowerBody = LowerBody.Boots;
                }
                else
                {
                    this.lowerBody = LowerBody.Shoes;
                }
            }
        }

        // Body armor overrides the upper body, even a value that was not Random, so an armored
        // enemy always wears Armor.
        if (this.armor == Armor.BodyArmor)
            this.upperBody = UpperBody.Armor;
        else if (this.upperBody == UpperBody.Random)
        {
            float upperBodyChance = UnityEngine.Random.Range(0f, 1f);
            // Configuration1 splits the roll three ways between long sleeve, pullover and short
            // sleeve. Any other setting chooses between jacket and vest on a coin flip.
            if (randomSetting == RandomSetting.Configuration1)
            {
                if (upperBodyChance < 0.33f)
                {
                    this.upperBody = UpperBody.LongSleeve;
                }
                else if (upperBodyChance < 0.67f)
                {
                    this.upperBody = UpperBody.Pullover;
                }
                else
                {
                    this.upperBody = UpperBody.ShortSleeve;
                }
            }
            else
            {
                if (upperBodyChance < 0.5f)
                {
                    this.upperBody = UpperBody.Jacket;
                }
                else
                {
                    this.upperBody = UpperBody.Vest;
                }
            }
        }

        // Three bands compared against double literals: below 0.33 Normal, below 0.66 Curly,
        // otherwise Bald.
        if (hair == FederaleHair.Random)
        {
            float hairChance = UnityEngine.Random.Range(0f, 1f);
            if (hairChance < 0.33)
            {
                hair = FederaleHair.Normal;
            }
            else if (hairChance < 0.66)
            {
                hair = FederaleHair.Curly;
            }
            else
            {
                hair = FederaleHair.Bald;
            }
        }

        // A coin flip between Light and Dark.
        if (skin == FederaleSkin.Random)
        {
            float skinChance = UnityEngine.Random.Range(0f, 1f);
            if (skinChance < 0.5f)
            {
                skin = FederaleSkin.Light;
            }
            else
            {
                skin = FederaleSkin.Dark;
            }
        }

    }
}
