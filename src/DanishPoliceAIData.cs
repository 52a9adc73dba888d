using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

/// <summary>
/// Class which holds the data needed to spawn a Danish police AI.
/// </summary>
public class DanishPoliceAIData : EnemyAIData
{
    #region Enums
    /// <summary>
    /// An enum of all the AI data that gets stored in save manager
    /// for spawning Danish police AI.
    /// </summary>
    public enum SavedAIDataDanishPolice
    {
        /// <summary>
        /// The member names are the keys used in the save dictionary, so renaming one breaks
        /// loading of existing saves that hold the old name.
        /// </summary>
        armor,
        phenotype,
        mustache,
        cap,
        lowerBody,
        upperBody,
        hair,
        skin
    }
    #endregion
    
    #region Data
    /// <summary>
    /// Options of random setting.
    /// </summary>
    private readonly RandomSetting randomSetting;

    /// <summary>
    /// Style of armor randomly setting.
    /// </summary>
    public Armor armor;

    /// <summary>
    /// Style of phenotype randomly setting.
    /// </summary>
    public Phenotype phenotype;

    /// <summary>
    /// Style of mustache randomly setttings
    /// </summary>
    private Mustache mustache;

    /// <summary>
    /// Style of cap randomly setting.
    /// </summary>
    private Cap cap;

    /// <summary>
    /// Style of lowerBody randomly setting.
    /// </summary>
    private LowerBody lowerBody;

    /// <summary>
    /// Style of upperBody randomly setting.
    /// </summary>
    private UpperBody upperBody;

    /// <summary>
    /// Style of hair randomly setting.
    /// </summary>
    private Hair hair;

    /// <summary>
    /// Style of skin randomly setting.
    /// </summary>
    private Skin skin;
    #endregion

    #region Constructors
    /// <summary>
    /// A constructor that builds a Danish police AI from level editor.
    /// </summary>
    /// <param name="spawnPosition">
    /// The position that Danish police AI spawns.
    /// </param>
    /// <param name="spawnRotation">
    /// The starting rotation of Danish police AI.
    /// </param>
    /// <param name="firstWaypoint">
    /// The first point on the patrol path for Danish police AI.
    /// </param>
    /// <param name="waitingForConversation">
    /// Whether the Danish police AI should be static.
    /// </param>
    /// <param name="bindName">
    /// The id of the Danish police AI.
    /// </param>
    /// <param name="disableIdleBarks">
    /// Whether the Danish police AI shouldn't say idle bark when alerted.
    /// </param>
    /// <param name="takedownable">
    /// When a Danish police AI spots the player, whether the AI can be taken down by SWAT-turn.
    /// </param>
    /// <param name="agitatedPatrol">
    /// When Danish police AI is patrolling, whether the AI shouldn't put the weapon back on the back.
    /// </param>
    /// <param name="ignoreCuriousInvestigations">
    /// Whether the Danish police AI should ignore curious investigations.
    /// </param>
    /// <param name="hasMarker">
    /// Whether the Danish police AI should have a hud anchor on top of his head.
    /// </param>
    /// <param name="randomSetting">
    /// Options of random setting.
    /// </param>
    /// <param name="armor">
    /// Whether this Danish police AI wears a bullet proof vest.
    /// </param>
    /// <param name="phenotype">
    /// whether this Danish police AI is fit
    /// </param>
    /// <param name="mustache">
    /// Whether or not this AI has a mustache
    /// </param>
    /// <param name="cap">
    /// What cap and hair style this AI has
    /// </param>
    /// <param name="lowerBody">
    /// What shoes/socks this character has
    /// </param>
    /// <param name="upperBody">
    /// What uniform style this character has
    /// </param>
    /// <param name="hair">
    /// The hair color of the AI
    /// </param>
    /// <param name="skin">
    /// The skin color of the AI
    /// </param>
    public DanishPoliceAIData(Vector3 spawnPosition, Quaternion spawnRotation,
        GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks,
        bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead,
        bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker, RandomSetting randomSetting,
        Phenotype phenotype, Armor armor, Mustache mustache, Cap cap, LowerBody lowerBody, UpperBody upperBody,
        Hair hair, Skin skin) :
        base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks,
            takedownable, weaponType, weaponSilenced, dropWeaponWhenDead, agitatedPatrol,
            ignoreCuriousInvestigations, hasMarker)
    {
        // randomSetting must be stored before DetermineRandoms runs, because the cap, lower body
        // and upper body rolls read it.
        this.randomSetting = randomSetting;
        this.phenotype = phenotype;
        this.armor = armor;
        this.mustache = mustache;
        this.cap = cap;
        this.lowerBody = lowerBody;
        this.upperBody = upperBody;
        this.hair = hair;
        this.skin = skin;

        // Resolves every Random choice once here, so the saved and synced values are always
        // concrete looks rather than Random.
        DetermineRandoms();
    }

    /// <summary>
    /// A constructor that builds a Danish police AI from a dead Danish police AI.
    /// </summary>
    /// <param name="go">
    /// A dead Danish police AI's game object.
    /// </param>
    public DanishPoliceAIData(GameObject go) : base(go)
    {
        // Copies the looks the dead AI actually wore, so no roll happens on this path and the
        // respawned AI matches the corpse.
        DanishPoliceSpawnController spawnController = go.GetComponent<DanishPoliceSpawnController>();

        mustache = spawnController.Mustache;
        cap = spawnController.Cap;
        lowerBody = spawnController.LowerBody;
        upperBody = spawnController.UpperBody;
        hair = spawnController.Hair;
        skin = spawnController.Skin;
        // Armor and phenotype are read back from the spawn controller, which Spawn writes them to;
        // without that write these would not survive death.
        armor = spawnController.Armor;
        phenotype = spawnController.Phenotype;
    }
    
    /// <summary>
    /// A constructor that rebuilds a Danish police AI from save manager.
    /// </summary>
    /// <param name="aiInfo">
    /// Contains all the data of a Danish police AI which is stored in save manager.
    /// </param>
    /// <param name="gameVersion">
    /// The game version when save manager is updated.
    /// </param>
    public DanishPoliceAIData(SaveDictionary aiInfo, GameVersion gameVersion) : base(aiInfo, gameVersion)
    {
        // Each key must be present in aiInfo, since the indexer is used directly; a save without
        // one of these keys fails here.
        armor = Enum<Armor>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.armor)],
            false, true);
        phenotype =
            Enum<Phenotype>.Parse(
                aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.phenotype)], false, true);
        mustache =
            Enum<Mustache>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.mustache)],
                false, true);
        cap = Enum<Cap>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.cap)], false,
            true);
        lowerBody =
            Enum<LowerBody>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.lowerBody)],
                false, true);
        upperBody =
            Enum<UpperBody>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.upperBody)],
                false, true);
        hair = Enum<Hair>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.hair)], false,
            true);
        skin = Enum<Skin>.Parse(aiInfo[Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.skin)], false,
            true);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Save all the data about this Danish police AI to save manager.
    /// </summary>
    /// <param name="data">
    /// All the data in save manager.
    /// </param>
    public override void SaveData(ref MissionSaveData data)
    {
        // The base writes its own entry first, and this entry is then appended to the last item of
        // enemiesInfo, so this call must stay first.
        base.SaveData(ref data);

        // Keys are written in the same names the loading constructor reads; adding a field means
        // adding it to both places and to the enum.
        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.armor), armor);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.phenotype),
            phenotype);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.mustache),
            mustache);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.cap), cap);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.lowerBody),
            lowerBody);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.upperBody),
            upperBody);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.hair), hair);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataDanishPolice>.ToString(SavedAIDataDanishPolice.skin), skin);

        // Appends to the last enemy entry, which is the one the base SaveData just added for this
        // AI.
        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }

    /// <summary>
    /// Spawn a Danish police AI in game.
    /// </summary>
    /// <returns>
    /// The game object of the Danish police AI.
    /// </returns>
    public override GameObject Spawn()
    {
        // Returns null with no spawn until the baked heat map is loaded; callers must handle a
        // null result.
        if (!HeatMapGenerator.instance.isBakedHeatMapLoaded) return null;

        // The base spawn creates gameObject and runs the setup and MixAndMatch RPCs, so the
        // components read below exist only after this call.
        base.Spawn();

        // Body armor on the health component follows the upper body, which DetermineRandoms forces
        // to Armor whenever armor is BodyArmor.
        if (upperBody == UpperBody.Armor)
            gameObject.GetComponent<AIHealth>().BodyArmor = true;
        DanishPoliceSpawnController spawnController = gameObject.GetComponent<DanishPoliceSpawnController>();
        spawnController.Armor = armor;
        spawnController.Phenotype = phenotype;

        return gameObject;
    }

    /// <summary>
    /// Get the model name of this Danish police AI.
    /// </summary>
    /// <returns>
    /// The name of resource that will be used for initializing the model of Danish police AI.
    /// </returns>
    public override string GetModelName()
    {
        // Any armored AI uses the fit model even when its phenotype is Unfit, because the armor
        // test alone selects it.
        return armor == Armor.BodyArmor || phenotype == Phenotype.Fit
            ? "AI/Models/DanishPoliceFit"
            : "AI/Models/DanishPolice";
    }

    /// <summary>
    /// Get the type name of "DanishPoliceSpawnController".
    /// </summary>
    /// <returns>
    /// The type name of "DanishPoliceSpawnController".
    /// </returns>
    protected override string GetSpawnControllerName()
    {
        return nameof(DanishPoliceSpawnController);
    }

    /// <summary>
    /// Programmatically get the reference to the "DanishPoliceSpawnController"
    /// </summary>
    protected override void ReferenceSpawnController()
	{
        spawnController = gameObject.GetComponent<DanishPoliceSpawnController>();
    }

    /// <summary>
    /// Activate the mustache, cap, etc of the Danish police AI.
    /// </summary>
    protected override void MixAndMatch()
    {
        // AllBuffered makes players joining later receive the same looks; the argument order must
        // match the MixAndMatch RPC signature.
        spawnController.photonView.RPC("MixAndMatch", PhotonTargets.AllBuffered, (int) mustache, (int) cap,
            (int) lowerBody, (int) upperBody, (int) hair, (int) skin, (int) phenotype);
    }

    /// <summary>
    /// Determine the random settings of armor, phenotype, etc.
    /// </summary>
    protected sealed override void DetermineRandoms()
    {
        // Each field is rolled only while it is Random, so values chosen in the editor are kept.
        if (armor == Armor.Random)
        {
            float randomArmor = Random.Range(0.0f, 1.0f);
            if (randomArmor < 0.5f)
                armor = Armor.BodyArmor;
            else
                armor = Armor.Unarmored;
        }

        if (phenotype == Phenotype.Random)
        {
            float randomPhenotype = Random.Range(0.0f, 1.0f);
            // Unfit is chosen for a roll under 0.25, so about one in four random AIs is unfit.
            if (randomPhenotype < 0.25f)
                phenotype = Phenotype.Unfit;
            else
                phenotype = Phenotype.Fit;
        }

        if (mustache == Mustache.Random)
        {
            float randomMustache = Random.Range(0.0f, 1.0f);
            if (randomMustache < 0.5f)
                mustache = Mustache.Enabled;
            else
                mustache = Mustache.Disabled;
        }

        if (cap == Cap.Random)
        {
            float randomCap = Random.Range(0.0f, 1.0f);
            // Mild gives a cap about one time in four; any other setting gives one about three
            // times in four.
            if (randomSetting == RandomSetting.Mild)
            {
                if (randomCap < 0.25f)
                    cap = Cap.Cap1;
                else
                    cap = Cap.None;
            }
            else
            {
                if (randomCap < 0.75f)
                    cap = Cap.Cap1;
                else
                    cap = Cap.None;
            }
        }

        if (lowerBody == LowerBody.Random)
        {
            float randomLowerBody = Random.Range(0.0f, 1.0f);
            if (randomSetting == RandomSetting.Mild)
            {
                if (randomLowerBody < 0.25f)
                    lowerBody = LowerBody.Boots;
                else
                    lowerBody = LowerBody.Shoes;
            }
            else
            {
                if (randomLowerBody < 0.75f)
                    lowerBody = LowerBody.Boots;
                else
                    lowerBody = LowerBody.Shoes;
            }
        }

        // Armor is resolved above so a BodyArmor result here overrides any upper body choice, even
        // one set in the editor.
        if (armor == Armor.BodyArmor)
        {
            upperBody = UpperBody.Armor;
        }
        else if (upperBody == UpperBody.Random)
        {
            float randomUpperBody = Random.Range(0.0f, 1.0f);
            if (randomSetting == RandomSetting.Mild)
            {
                // Mild splits evenly across three sleeve styles; any other setting picks Jacket or
                // Vest at even odds.
                if (randomUpperBody < 0.33f)
                    upperBody = UpperBody.LongSleeve;
                else if (randomUpperBody < 0.67f)
                    upperBody = UpperBody.Pullover;
                else
                    upperBody = UpperBody.ShortSleeve;
            }
            else
            {
                if (randomUpperBody < 0.5f)
                    upperBody = UpperBody.Jacket;
                else
                    upperBody = UpperBody.Vest;
            }
        }

        if (hair == Hair.Random)
        {
            float randomHair = Random.Range(0.0f, 1.0f);
            // Cumulative thresholds give about 40% blond, 35% black, 15% curly black and 10% red.
            if (randomHair < 0.40f)
                hair = Hair.Blond;
            else if (randomHair < 0.75f)
                hair = Hair.Black;
            else if (randomHair < 0.9f)
                hair = Hair.CurlyBlack;
            else
                hair = Hair.Red;
        }

        // Hair is rolled first so red hair can force Skin03; moving the skin roll above the hair
        // roll would break this rule.
        if (skin == Skin.Random)
        {
            float randomSkin = Random.Range(0.0f, 1.0f);
            if (hair == Hair.Red)
                skin = Skin.Skin03;
            else if (randomSkin < 0.33f)
                skin = Skin.Skin01;
            else if (randomSkin < 0.67f)
                skin = Skin.Skin02;
            else
                skin = Skin.Skin03;
        }
    }
    #endregion
}
