using System;
using System.Collections.Generic;
using System.Linq;
using Audio.Music;
using UnityEngine;
/// <summary>
/// This is the base class for all level scripts that will use the test level structure of conversations/objectives and such.
/// Overall meant to be an abstract for handling all the systems needed for a level. Behaviour can be extended in the child classes
/// through the virtual functions (which is a lot of them honestly)
/// </summary>
public class ObjectivesStory : ObjectivesScript
{
    private const float timeToReloadGameOnFail = 0.5f;

    /// <summary>
    /// Dictionary used for conversations to translate main parent names to the required markers.
    /// </summary>
    private Dictionary<GameObject, GameObject> dictParent_Marker;

    /// <summary>
    /// Used to cancel the public space change that happens at the end.
    /// </summary>
    private float timerCancelPublicSpaceStart = 5f;
    private float timerCancelPublicSpace;

    private AIHealth alertAiHealth;

    private bool hasReloadedTheGame;

    public ObjectivesStory()
        : base()
    {
        objectivesAccomplished = new HashSet<string>();
        dictParent_Marker = new Dictionary<GameObject, GameObject>();

        // These subscriptions require the manager references and PlayerControls.instance to exist
        // when the object is constructed.
        footprintManager.AIDiedEvent += new FootprintManager.AIDiedHandler(OnAIDied);
        footprintManager.AIKnockedDownEvent += new FootprintManager.AIKnockedDownHandler(OnAIKnockedDown);
        takeDownController.TakeDownEvent += new TakedownController.TakeDownHandler(OnAITakeDown);
        cameraEnemyDetection.CharacterSeenEvent += new CameraEnemyDetection.CharacterSeenHandler(OnCharacterSeen);
        PlayerControls.instance.HackerSideSwitched += OnHackerSideSwitched;
    }
    public virtual void Dispose()
    {
        base.Dispose();

        if (footprintManager != null)
        {
            footprintManager.AIDiedEvent -= new FootprintManager.AIDiedHandler(OnAIDied);
        }

        if (footprintManager != null)
        {
            footprintManager.AIKnockedDownEvent -= new FootprintManager.AIKnockedDownHandler(OnAIKnockedDown);
        }

        if (takeDownController != null)
        {
            takeDownController.TakeDownEvent -= new TakedownController.TakeDownHandler(OnAITakeDown);
        }

        if (cameraEnemyDetection != null)
        {
            cameraEnemyDetection.CharacterSeenEvent -= new CameraEnemyDetection.CharacterSeenHandler(OnCharacterSeen);
        }

        if (PlayerControls.instance != null)
        {
            PlayerControls.instance.HackerSideSwitched -= OnHackerSideSwitched;
        }
    }

    /// <summary>
    /// Event called when character has been alerted and is hostile.
    /// </summary>
    public override void CharacterHostileEvent(GameObject aiGameObject)
    {
        base.CharacterHostileEvent(aiGameObject);

        //Handle the lower  public space check.
        AIHealth hostileAiHealth = aiGameObject.GetComponent<AIHealth>();

        if (hostileAiHealth == null)
        {
            return;
        }

        alertAiHealth = hostileAiHealth;

        // A countdown already running is not restarted by further hostile guards, so the check
        // runs once per window, timed from the first alert. alertAiHealth still points at the
        // latest hostile guard.
        if (this.timerCancelPublicSpace <= 0)
        {
            timerCancelPublicSpace = timerCancelPublicSpaceStart;
        }
    }

    /// <summary>
    /// Used by child classes to do continution actions when cover is blown.
    /// </summary>
    public virtual void CoverBlown() { }

    /// <summary>
    /// Logs when the AI death has been detected.
    /// </summary>
    public virtual void OnAIDied(GameObject sender)
    {
        LocalStoryDictionary.instance.SetVariable("MissionKills", LocalStoryDictionary.instance.GetInt("MissionKills") + 1);
    }

    /// <summary>
    /// Triggers when an AI has been knocked out by player.
    /// </summary>
    public virtual void OnAIKnockedDown(GameObject sender) { }

    /// <summary>
    /// Triggered when AI has been takedown.
    /// </summary>
    public virtual void OnAITakeDown() { }

    /// <summary>
    /// Triggered when a character is detected by camera.
    /// </summary>
    public virtual void OnCharacterSeen(GameObject character) { }

    #region Helper functions
    /// <summary>
    /// Logs when AI has gone into combat.
    /// </summary>
    protected void OnAIEnterCombat()
    {
        LocalStoryDictionary.instance.SetVariable("TriggeredCombat", true);
    }

    protected override void OnPickedUpObject(PickableIObject picked)
    {
        if (picked.pickableType == PickableObjectType.Intel)
        {
            // Only Intel pickups count; other pickable types are ignored.
            LocalStoryDictionary.instance.SetVariable("IntelCollected", LocalStoryDictionary.instance.GetInt("IntelCollected") + 1);
        }
    }
    #endregion 

    /// <summary>
    /// Called when data is saved on exit.
    /// </summary>
    public override void ExitLevel()
    {
        // Achievements are checked before the profile is saved so their results are persisted.
        // Mission saves are removed only after the profile save.
        base.ExitLevel();

        // Check for any storyline achievements
        MissionObjectiveManager.instance.CheckStorylineAchievements();

        //Save profile after level is finished.
        SaveManager.instance.SaveProfileData();
        SaveManager.instance.RemoveMissionSaves();
    }

    public override void StartLevel()
    {
        // Make anything that should be filtered be filtered.
        GameObject[] filterObjects = GameObject.FindGameObjectsWithTag("FilterObject");
        
        if (filterObjects.Length > 0)
        {
            for (int i = 0; i < filterObjects.Length; i++)
            {
                // Each object is handled only by the first component found, in the order mission,
                // story bool, story int, then crosshair. Any later ones on the same object are
                // ignored.
                FilterObjectByMission byMission = filterObjects[i].GetComponent<FilterObjectByMission>();
                if (byMission != null)
                {
                    byMission.Filter();
                    continue;
                }

                FilterObjectByStoryBool byBool = filterObjects[i].GetComponent<FilterObjectByStoryBool>();
                if (byBool != null)
                {
                    byBool.Filter();
                    continue;
                }

                FilterObjectByStoryInt byInt = filterObjects[i].GetComponent<FilterObjectByStoryInt>();
                if (byInt != null)
                {
                    byInt.Filter();
                    continue;
                }

                HQCommScreenCrosshairController hqCommCrosshair = filterObjects[i].GetComponent<HQCommScreenCrosshairController>();
                if (hqCommCrosshair != null)
                {
                    hqCommCrosshair.MoveReticle();
                }
            }
        }

        //Reset if cover was blown from previous mission.
        if (MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
        {
            LocalStoryDictionary.instance.SetVariable("CoverBlown", false);
        }

        // The initial music key is assigned only for a new game, and only if the controller
        // exists.
        if (MusicController.IsInstantiated && MissionFlowManager.LoadingType == SaveManager.GameLoading.NotLoading)
        {
            MusicController.Instance.AssignInitialDictionaryKey();
        }

        // Base start runs last, so it sees the filtered scene and the updated story values.
        base.StartLevel();
    }

    /// <summary>
    /// Timers for handling things such as the public space cancellation.
    /// </summary>
    public override void Timer()
    {
        base.Timer();
        
        //Check for public space
        if (this.timerCancelPublicSpace > 0)
        {
            this.timerCancelPublicSpace -= Time.deltaTime;
            if (this.timerCancelPublicSpace <= 0)
            {
                // Skipped once cover is already blown, so the zone override, the message and
                // CoverBlown() happen at most once while the flag stays set.
                if (!LocalStoryDictionary.instance.GetBool("CoverBlown"))
                {
                    // Cover is blown only if, once the delay runs out, the guard that last turned
                    // hostile is still conscious or any active AI is in combat. Knocking that
                    // guard out inside the window with nobody else fighting keeps the cover.
                    if (alertAiHealth.IsConscious() || AICoordinator.instance.activeAI.Any(ai => ai.GetComponent<AIKnowledge>().state == AIState.Combat))
                    {
                        //Change public space indicators visability.
                        SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.LowSecurity);  // Set all security zones to LowSecurity.

                        SecurityZoneVisualisation[] securityZoneVisualisations = UnityEngine.Object.FindObjectsOfType<SecurityZoneVisualisation>();
                        foreach (var securityZone in securityZoneVisualisations)
                        {
                            securityZone.IsDeactivated = true;
                        }

                        // The player is only notified when there were zones to cancel and the
                        // avatar is currently low profile.
                        if (securityZoneVisualisations.Length > 0 && GameInfoHelper.GetMyAvatar().GetComponent<AgentInit>().IsLowProfile())
                        {
                            PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple,
                                        PlayerMessageManager.PlayerMessageNotificationType.Negative,
                                        LocalizationGUI.instance.Localized_Data["NotificationPublicSpaceCancelled"]);
                        }

                        //Process public space override at the end.
                        LocalStoryDictionary.instance.SetVariable("CoverBlown", true);

                        this.CoverBlown();
                    }
                }

                // Reset to exactly zero so the countdown stays idle until the next hostile event,
                // whatever the outcome. With the 5 second window at a deltaTime of 0.02, the check
                // fires after about 250 frames.
                this.timerCancelPublicSpace = 0;
            }
        }
    }

    protected void DelayedReloadGame()
    {
        if (!this.hasReloadedTheGame)
        {
            // The flag is set before scheduling, so repeated fail calls cause a single restart 0.5
            // seconds later, for the life of this object.
            this.hasReloadedTheGame = true;
            LevelTransition.instance.RestartIn(timeToReloadGameOnFail);
        }
    }

    protected Waypoint FindWaypoint(string name)
    {
        GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
        for (int i = 0; i < waypoints.Length; i++)
        {
            if (waypoints[i].name == name)
            {
                return waypoints[i].GetComponent<Waypoint>();
            }
        }
        // Returns null when no object tagged Waypoint has exactly this name. With duplicate names,
        // the first match found wins.
        return null;
    }

    protected void TeleportCharacterToWaypoint(string characterBindname, string waypointName, bool setPatrol = false, bool reEnableNavmeshAgent = true)
    {
        // Any failure, such as an unknown bind name or a null waypoint, is only logged. Steps done
        // before the failure are not undone.
        try
        {
            GameObject character = ConversationBindNames.Instance.GetParticipantFromBindName(characterBindname).GameObject;
            Waypoint waypoint = this.FindWaypoint(waypointName);

            CharacterController charCont = character.GetComponent<CharacterController>();
            if (!charCont.enabled)
            {
                charCont.enabled = true;
            }
            // The agent is off while the transform is set directly, so it does not hold the
            // character at its old spot. With reEnableNavmeshAgent false it is left off.
            character.GetComponent<NavMeshAgent>().enabled = false;
            character.transform.position = waypoint.transform.position;
            character.transform.rotation = waypoint.transform.rotation;
            if (reEnableNavmeshAgent)
            {
                character.GetComponent<NavMeshAgent>().enabled = true;
            }
            // The patrol path starts from the same waypoint, and clearing waitingForConversation
            // lets the AI act on it.
            if (setPatrol)
            {
                character.GetComponent<WaypointController>().SetNewPatrolPath(waypoint);
                character.GetComponent<AIKnowledge>().waitingForConversation = false;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("ERROR Trying to teleport character: " + characterBindname + " error: " + ex);
        }
    }

    protected void DespawnEnemies()
    {
        // The loop walks a snapshot copy rather than the live list while despawning.
        GameObject[] activeAis = AICoordinator.instance.activeAI.ToArray();
        for (int i = 0; i < activeAis.Length; i++)
        {
            if (activeAis[i].GetComponent<AIKnowledge>().aiType == AIType.Enemy)
            {
                AICoordinator.instance.DespawnAI(activeAis[i]);
            }
        }
    }

    protected void GiveGunToKatya()
    {
        Inventory playerInventory = GameInfoHelper.GetPlayerGameObject().GetComponent<Inventory>();
        // A player who already has a weapon keeps it, and GunGivenByMissionScript is left
        // untouched.
        if (playerInventory.PlayerHasWeapon()) return;
        playerInventory.GunGivenByMissionScript = true;
        playerInventory.AssignWeaponAndInventory(WeaponType.SR1Vector.ToString(), true, true);
    }
}
