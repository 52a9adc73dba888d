using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

/// <summary>
/// Class which holds the data needed to spawn an enemy AI.
/// </summary>
public abstract class EnemyAIData : AIData
{
    #region Enums
    /// <summary>
    /// An enum of all the AI data that gets stored in save manager
    /// for spawning enemy AI.
    /// </summary>
    public enum SavedAIDataEnemy
    {
        /// <summary>
        /// The member names are the save keys; renaming one stops older saves from loading.
        /// </summary>
        weaponType,
        weaponSilenced,
        isHolstered,
        dropWeaponWhenDead,
        agitatedPatrol,
        ignoreCuriousInvestigations
    }
    #endregion
    
    #region Data
    /// <summary>
    /// Enum to determine the weapon type initially equipped by an enemy.
    /// </summary>
    public WeaponType weaponType;
    
    /// <summary>
    /// When spawned, whether the AI weapon has a silencer or not.
    /// </summary>
    public bool weaponSilenced;
    
    /// <summary>
    /// Whether the default weapon is holstered.
    /// </summary>
    public bool isHolstered;
    
    /// <summary>
    /// Whether the enemy AI shouldn't set it's weapon to the back if the AI spotted
    /// the player during his normal patrol.
    /// </summary>
    public bool agitatedPatrol;

    /// <summary>
    /// Whether the enemy AI should ignore curious investigations.
    /// </summary>
    public bool ignoreCuriousInvestigations;

    /// <summary>
    /// Whether the enemy AI should drop the weapon when he's dead.
    /// </summary>
    public bool dropWeaponWhenDead = true;
    #endregion

    #region Constructors
    /// <summary>
    /// A constructor that builds an enemy AI from level editor.
    /// </summary>
    /// <param name="spawnPosition">
    /// The position that enemy AI spawns.
    /// </param>
    /// <param name="spawnRotation">
    /// The starting rotation of enemy AI.
    /// </param>
    /// <param name="firstWaypoint">
    /// The first point on the patrol path for enemy AI.
    /// </param>
    /// <param name="waitingForConversation">
    /// Whether the enemy AI should be static.
    /// </param>
    /// <param name="bindName">
    /// The id of the enemy AI.
    /// </param>
    /// <param name="disableIdleBarks">
    /// Whether the enemy AI shouldn't say idle bark when alerted.
    /// </param>
    /// <param name="takedownable">
    /// When an enemy AI spots the player, whether the AI can be taken down by SWAT-turn.
    /// </param>
    /// <param name="agitatedPatrol">
    /// When enemy AI is patrolling, whether the AI shouldn't put the weapon back on the back.
    /// </param>
    /// <param name="ignoreCuriousInvestigations">
    /// Whether the enemy AI should ignore curious investigations.
    /// </param>
    /// <param name="hasMarker">
    /// Whether the enemy AI should have a hud anchor on top of his head.
    /// </param>
    /// <param name="weaponType">
    /// The primary weapon type that this enemy gets.
    /// </param>
    /// <param name="weaponSilenced">
    /// Whether the weapon has a silencer.
    /// </param>
    protected EnemyAIData(Vector3 spawnPosition, Quaternion spawnRotation,
        GameObject firstWaypoint, bool waitingForConversation, string bindName, bool disableIdleBarks,
        bool takedownable, WeaponType weaponType, bool weaponSilenced, bool dropWeaponWhenDead,
        bool agitatedPatrol, bool ignoreCuriousInvestigations, bool hasMarker) :
        base(spawnPosition, spawnRotation, firstWaypoint, waitingForConversation, bindName, disableIdleBarks,
            takedownable, hasMarker)
    {
        // isHolstered is not set here, so an editor-built enemy starts with the field's default of
        // false.
        this.weaponType = weaponType;
        this.weaponSilenced = weaponSilenced;
        this.dropWeaponWhenDead = dropWeaponWhenDead;
        this.agitatedPatrol = agitatedPatrol;
        this.ignoreCuriousInvestigations = ignoreCuriousInvestigations;
    }

    /// <summary>
    /// A constructor that builds an enemy AI from a dead enemy AI.
    /// </summary>
    /// <param name="go">
    /// A dead enemy AI's game object.
    /// </param>
    protected EnemyAIData(GameObject go) : base(go)
    {
        // Without a weapon controller or current weapon, the weapon fields keep their defaults,
        // with dropWeaponWhenDead staying true.
        AIWeaponController weaponController = go.GetComponent<AIWeaponController>();
        if (weaponController != null && weaponController.currentWeapon != null)
        {
            weaponType = weaponController.currentWeapon.weaponType;
            weaponSilenced = weaponController.currentWeapon.HasAttachment(Attachment.AttachmentTypes.Silencer);
            isHolstered = weaponController.IsHolstered;
            dropWeaponWhenDead = weaponController.dropWeaponWhenDead;
        }

        // Unlike the weapon controller, these components are assumed to be present on the dead AI.
        agitatedPatrol = go.GetComponent<AILocomotionController>().agitatedPatrol;
        ignoreCuriousInvestigations = go.GetComponent<AIKnowledge>().ignoreCuriousInvestigations;
    }
    
    /// <summary>
    /// A constructor that rebuilds an enemy AI from save manager.
    /// </summary>
    /// <param name="aiInfo">
    /// Contains all the data of an enemy AI which is stored in save manager.
    /// </param>
    /// <param name="gameVersion">
    /// The game version when save manager is updated.
    /// </param>
    protected EnemyAIData(SaveDictionary aiInfo, GameVersion gameVersion) : base(aiInfo, gameVersion)
    {
        // SaveData writes agitatedPatrol and ignoreCuriousInvestigations only for saves at or above
        // a given version, so they are read only for those versions.
        weaponType =
            Enum<WeaponType>.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.weaponType)], false, true);
        weaponSilenced = bool.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.weaponSilenced)]);
        isHolstered = bool.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.isHolstered)]);
        dropWeaponWhenDead = bool.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.dropWeaponWhenDead)]);
        if (gameVersion >= GameVersion.Version20)
            agitatedPatrol = bool.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.agitatedPatrol)]);
        if (gameVersion >= GameVersion.Version31)
            ignoreCuriousInvestigations = 
                bool.Parse(aiInfo[Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.ignoreCuriousInvestigations)]);
    }
    #endregion

    #region Methods
    /// <inheritdoc/>
    public override void SaveData(ref MissionSaveData data)
    {
        // The base entry is written first so this data is appended to the entry it just created.
        base.SaveData(ref data);

        StringBuilder sb = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.weaponType), weaponType);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.weaponSilenced), weaponSilenced);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.isHolstered), isHolstered);
        SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.dropWeaponWhenDead),
            dropWeaponWhenDead);

        // agitatedPatrol is written only when the save's game version is Version20 or later.
        if (GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.Version20)
        {
            SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.agitatedPatrol),
                agitatedPatrol);
        }

        // ignoreCuriousInvestigations is written only when the save's game version is Version31 or
        // later.
        if (GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.Version31)
        {
            SaveSerialization.Append(ref sb, Enum<SavedAIDataEnemy>.ToString(SavedAIDataEnemy.ignoreCuriousInvestigations),
                ignoreCuriousInvestigations);
        }

        SaveManager.AppendToLastListItem(ref data, ref data.enemiesInfo, sb.ToString());
    }
    
    /// <summary>
    /// Spawn an enemy AI in game.
    /// </summary>
    /// <returns>
    /// The game object of the enemy AI.
    /// </returns>
    public override GameObject Spawn()
    {
        // The base spawn must run first, as the components fetched below belong to the object it
        // creates.
        base.Spawn();

        AIWeaponController weaponController = this.GetComponent<AIWeaponController>(); 
        // The settings held here are copied onto the spawned object's components, which are what
        // the live AI uses.
        weaponController.InitializeWeapon(weaponType, weaponSilenced, false, false, false, false, false);
        weaponController.dropWeaponWhenDead = dropWeaponWhenDead;

        AILocomotionController locomotionController = this.GetComponent<AILocomotionController>();
        locomotionController.agitatedPatrol = agitatedPatrol;

        AIKnowledge aiKnowledge = this.GetComponent<AIKnowledge>();
        aiKnowledge.ignoreCuriousInvestigations = ignoreCuriousInvestigations;

        // The SG551 weapon uses a fast unholster.
        if (weaponType == WeaponType.SG551)
            this.GetComponent<AIAnimationController>().FastUnholster();

        // Sent to all players, buffered so players joining later also run the setup, and sent
        // before MixAndMatch.
        spawnController.photonView.RPC("EnemyAISetup", PhotonTargets.AllBuffered);

        // Randomize the AI based off its behavior type
        MixAndMatch();

        return gameObject;
    }

    /// <summary>
    /// Get the template name of this enemy AI.
    /// </summary>
    /// <returns>
    /// The name of a template which is required to be loaded before everything else.
    /// </returns>
    protected override string GetTemplateName()
    {
        // This template is loaded before everything else for every enemy, whatever its subclass.
        return "AI/AITemplateEnemy";
    }
    
    /// <inheritdoc/>
    protected override AIGender GetGender()
    {
        // Every enemy is male.
        return AIGender.Male;
    }

    /// <summary>
    /// Activate the mustache, cap, etc of the AI.
    /// </summary>
    protected abstract void MixAndMatch();

    /// <summary>
    /// Determine the random settings of armor, phenotype, etc.
    /// </summary>
    protected abstract void DetermineRandoms();
    #endregion
}
