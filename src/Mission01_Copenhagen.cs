/*
 * Runs one mission across three levels (the construction site, Slotsholmen and Christiansborg) by
 * overriding callbacks from ObjectivesStory and by public handlers that mission triggers call.
 * StartLevel picks a setup branch from the level name; it adds goals, places numbered markers and
 * rolls random values. Events such as modem connections, node hacks, finished file transfers and
 * trigger handlers then complete or fail those goals. State that handlers and later levels rely on
 * lives in LocalStoryDictionary keys rather than fields, so Christiansborg setup can read what
 * Slotsholmen recorded. ExitLevel copies the mission results into GlobalStoryDictionary before
 * handing over to the base class.
 */
using UnityEngine;

/// <summary>
/// Holds no fields; every flag, counter and random roll it needs is read and written by key through
/// LocalStoryDictionary, so the key strings must match exactly between writers and readers.
/// </summary>
public class Mission01_Copenhagen : ObjectivesStory
{
    public override void StartLevel()
    {
        base.StartLevel();

        // Setup runs on a fresh start or on a level transition; loading a save of any other type
        // skips it, so goals are not added twice and the random rolls are not rolled again.
        if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
        {
            if (GameInfo.GetLevelName() == "Mission01_ConstructionSite")
            {
                // Unity's integer Random.Range excludes its upper bound, so this yields 1 to 4,
                // one value for each of FinansSecurityServer01 to 04; NodeHackedEvent and
                // MakeServersCrackable compare against exactly these four values.
                LocalStoryDictionary.instance.SetVariable("SecurityServerRandomiser", Random.Range(1, 5));
                // Integer range with an exclusive upper bound, so the value is 1, 2 or 3.
                LocalStoryDictionary.instance.SetVariable("ServerEmailRandomiser", Random.Range(1, 4));
                // Starts the intel total with this level's pickups; the two later levels add their
                // own counts to this value instead of replacing it.
                LocalStoryDictionary.instance.SetVariable("TotalIntelObjects", UnityEngine.Object.FindObjectsOfType<IntelPickupIObject>().Length);

                ObjectivesScript.AddGoal("ReachLibraryGarden", LocalizationGUI.instance.GetLocalizedText("CopenhagenReachLibraryGarden"), Objective.Status.Active, Objective.Owner.Agent, false, 1000, true);
                // Marker slots are numbered per level, and RemoveGoalMarker later clears them by
                // the same number, so slot numbers must stay in step with the handlers that remove
                // them.
                AddObjectiveMarker(1, "ReachLibraryGarden", MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").gameObject, MarkerHandler.ObjectiveType.Primary);

                // If agent is low profile
                bool isPlayerLowProfile = GameInfoHelper.GetMyAvatar().GetComponent<AgentInit>().IsLowProfile();

                // The checkpoint bypass and server identification goals exist only for a
                // low-profile agent; other agents never get them, and SocialEngineeringActive
                // stays unset for them.
                if (isPlayerLowProfile)
                {
                    ObjectivesScript.AddGoal("BypassGardenCheckpoint", LocalizationGUI.instance.GetLocalizedText("CopenhagenBypassGardenCheckpoint"), Objective.Status.Active, Objective.Owner.Agent, true, 500, true);
                    // Slot 2 sits on the conversation participant bound as PoliceDanishStreet;
                    // TurnGardenPublic and SocialEngineeringFailed both clear it.
                    AddObjectiveMarker(2, "BypassGardenCheckpoint", ConversationBindNames.Instance.GetParticipantFromBindName("PoliceDanishStreet").GameObject, MarkerHandler.ObjectiveType.Secondary);
                
                    // Setup secondary objectives
                    ObjectivesScript.AddGoal("IdentifySecServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenIdentifySecServer"), Objective.Status.Active, Objective.Owner.Hacker, true, 500, false);
                    
                    // Gates CoverBlown and the Timer polling for server emails, so neither does
                    // anything unless this flag is set here.
                    LocalStoryDictionary.instance.SetVariable("SocialEngineeringActive", true);
                }

                // Hides the garden entrance visualiser at the start; TurnGardenPublic shows it
                // again once the checkpoint is bypassed.
                foreach (SecurityZoneVisualisation visualiser in GameObject.FindObjectsOfType<SecurityZoneVisualisation>())
                {
                    if (visualiser.gameObject.name == "Security Zone GardenEntrance Visualiser")
                    {
                        visualiser.IsDeactivated = true;
                    }
                }

                RadioMessageTrigger.PlayRadioMessage("Insertion");
            }
            else if (GameInfo.GetLevelName() == "Mission01_Slotsholmen")
            {
                // Adds this level's pickups to the total carried over from the construction site,
                // for example 5 earlier plus 4 found here gives 9.
                LocalStoryDictionary.instance.SetVariable("TotalIntelObjects", LocalStoryDictionary.instance.GetInt("TotalIntelObjects") + UnityEngine.Object.FindObjectsOfType<IntelPickupIObject>().Length);

                // Reaching this level is what completes the goal that the previous level added.
                UpdateGoal("ReachLibraryGarden", Objective.Status.Completed);
                
                // This branch runs both when social engineering was attempted and failed and when
                // it was never offered because the agent was not low profile.
                if (!LocalStoryDictionary.instance.GetBool("CopenhagenSocialEngineeringSuccess"))
                {
                    // Every security level in this map is overridden to low security, whatever the
                    // zones themselves specify.
                    SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.LowSecurity);
                    UpdateGoal("BypassGardenCheckpoint", Objective.Status.Failed);

                    // Because when the Low Profile feature is not engaged, passing through the Garden Entrance places the player as
                    // High-Security in the next map, the HUD can appear red. This avoids to denote this.
                    foreach (SecurityZoneVisualisation visualiser in GameObject.FindObjectsOfType<SecurityZoneVisualisation>())
                    {
                        visualiser.IsDeactivated = true;
                    }
                }
                
                ObjectivesScript.AddGoal("InfiltrateChristiansborg", LocalizationGUI.instance.GetLocalizedText("CopenhagenInfiltrateChristiansborg"), Objective.Status.Active, Objective.Owner.Agent, false, 1000, true);
                AddObjectiveMarker(1, "InfiltrateChristiansborg", MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").gameObject, MarkerHandler.ObjectiveType.Primary);

                // Makes the PETDatabase node hackable; hacking it starts the download in
                // NodeHackedEvent, and the finished transfer completes DownloadPETDatabase.
                EnableServerNode("PETDatabase");
                ObjectivesScript.AddGoal("ConnectPoliceCommand", LocalizationGUI.instance.GetLocalizedText("CopenhagenConnectPoliceCommand"), Objective.Status.Active, Objective.Owner.Agent, true, 250, true);
                // Slot 2 is cleared by ModemConnectedEvent and slot 3 by the finished PETDatabase
                // download.
                AddObjectiveMarker(2, "ConnectPoliceCommand", MiscUtils.GetFirstInteractableObjectByTag("PETLaptop").gameObject, MarkerHandler.ObjectiveType.Secondary);
                ObjectivesScript.AddGoal("DownloadPETDatabase", LocalizationGUI.instance.GetLocalizedText("CopenhagenDownloadPETDatabase"), Objective.Status.Active, Objective.Owner.Hacker, true, 500, true);
                AddHackerGoalMarker(3, "DownloadPETDatabase", "PETDatabase", MarkerHandler.ObjectiveType.Secondary);

                MissionIntro.instance.FadeIn();
            }
            else if (GameInfo.GetLevelName() == "Mission01_Christiansborg")
            {
                LocalStoryDictionary.instance.SetVariable("TotalIntelObjects", LocalStoryDictionary.instance.GetInt("TotalIntelObjects") + UnityEngine.Object.FindObjectsOfType<IntelPickupIObject>().Length);

                UpdateGoal("InfiltrateChristiansborg", Objective.Status.Completed);

                // Primary goals
                ObjectivesScript.AddGoal("SearchAbsalonsOffice", LocalizationGUI.instance.GetLocalizedText("CopenhagenSearchAbsalonsOffice"), Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);
                // Slot 1 is cleared by FoundAbsalonsFolder, and the Exfiltrate marker then reuses
                // it.
                AddObjectiveMarker(1, "SearchAbsalonsOffice", MiscUtils.GetFirstInteractableObjectByTag("AbsalonFolder").gameObject, MarkerHandler.ObjectiveType.Primary);

                ObjectivesScript.AddGoal("SearchAbsalonsComputer", LocalizationGUI.instance.GetLocalizedText("CopenhagenSearchAbsalonsComputer"), Objective.Status.Active, Objective.Owner.Hacker, false, 5000, true);
                // Slot 2 is cleared when the M01C-Email05 transfer finishes in
                // OnFinishedFileTransfer.
                AddHackerGoalMarker(2, "SearchAbsalonsComputer", "PressD-02", MarkerHandler.ObjectiveType.Primary);

                // Carries the Slotsholmen outcome forward: without the database both goals fail,
                // but a modem connection already completed there is left completed.
                if (!LocalStoryDictionary.instance.GetBool("HasPETDatabase"))
                {
                    if (!LocalStoryDictionary.instance.GetBool("ConnectPoliceCommandCompleted"))
                    {
                        UpdateGoal("ConnectPoliceCommand", Objective.Status.Failed);
                    }
                    UpdateGoal("DownloadPETDatabase", Objective.Status.Failed);
                }
                
                // Secondary goals
                ObjectivesScript.AddGoal("BugPhones", LocalizationGUI.instance.GetLocalizedText("CopenhagenBugPhones") + "0/3", Objective.Status.Active, Objective.Owner.Agent, true, 500, true);
                // The goal text starts at 0/3, and CheckOptionalObjectiveResolution rewrites the
                // count. Slots 3, 4 and 5 match Switch1Bugged, Switch2Bugged and Switch3Bugged in
                // that order.
                AddObjectiveMarker(3, "BugPhones", MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitch1").gameObject, MarkerHandler.ObjectiveType.Secondary);
                AddObjectiveMarker(4, "BugPhones", MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitch2").gameObject, MarkerHandler.ObjectiveType.Secondary);
                AddObjectiveMarker(5, "BugPhones", MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitch3").gameObject, MarkerHandler.ObjectiveType.Secondary);

                // Gives 1, 2 or 3, because the upper bound is exclusive.
                LocalStoryDictionary.instance.SetVariable("DossierEmailRandomiser", Random.Range(1, 4));
                RadioMessageTrigger.PlayRadioMessage("Vandrehallen");
            }
        }
    }

    public override void OnAIDied(GameObject sender)
    {
        base.OnAIDied(sender);

        // Only the deaths of the two flankers bound to the street police conversation matter here;
        // any other death gets only the base handling.
        if (sender.GetComponent<AIConversationInfo>().BindName == "PoliceDanishStreetFlanker01" || sender.GetComponent<AIConversationInfo>().BindName == "PoliceDanishStreetFlanker02")
        {
            foreach (ConversationSceneTrigger trigger in UnityEngine.Object.FindObjectsOfType<ConversationSceneTrigger>())
            {
                if (trigger.gameObject.name == "ConversationTrigger PoliceExterior")
                {
                    // The context is null when the conversation is not currently playing, and then
                    // there is nothing to abort.
                    CPlaybackContext playbackContext = trigger.ConversationObject.CurrentPlaybackContext;

                    if (playbackContext != null)
                    {
                        playbackContext.Abort();
                    }

                    // Stops at the first trigger with this name, so only one conversation is ever
                    // aborted.
                    break;
                }
            }
        }
    }

    protected override void OnHackerSideSwitched(bool isHackerViewActive)
    {
        // The popup is shown only after LocalAssetNotification has run once, and only while the
        // Shown flag is still unset. It reopens each time the hacker view is switched to until the
        // button is clicked.
        if (LocalStoryDictionary.instance.GetBool("LocalAssetNotification_Triggered"))
        {
            if (!LocalStoryDictionary.instance.GetBool("LocalAssetNotification_Shown"))
            {
                if (isHackerViewActive)
                {
                    LocalAssetNotification();
                }
            }
        }
    }

    public override void OnLeftButtonClicked()
    {
        base.OnLeftButtonClicked();

        // Set on every left-button click that the base class reports, and this flag is what stops
        // OnHackerSideSwitched from showing the popup again.
        LocalStoryDictionary.instance.SetVariable("LocalAssetNotification_Shown", true);
    }

    public override void ModemConnectedEvent(string nodeTag)
    {
        if (nodeTag == "PETLaptop")
        {
            // Recorded in the dictionary so that Christiansborg setup leaves this goal completed
            // even if the database download never finishes.
            LocalStoryDictionary.instance.SetVariable("ConnectPoliceCommandCompleted", true);
            UpdateGoal("ConnectPoliceCommand", Objective.Status.Completed);
            RemoveGoalMarker(2);
            // Saves at once so that a reload keeps the connection and the completed goal.
            SaveManager.instance.SaveMissionData(false);
        }
    }

    public override void NodeHackedEvent(NetworkViewIconInfo node)
    {
        // Each of the four server branches disables all four nodes, so only one crack attempt is
        // possible. Success depends only on whether the hacked server's number equals the roll;
        // for example, with a roll of 3, hacking server 02 fails CrackServer and leaves
        // CrackedCorrectServer unset.
        if (node.tag == "FinansSecurityServer01")
        {
            DisableServerNode("FinansSecurityServer01");
            DisableServerNode("FinansSecurityServer02");
            DisableServerNode("FinansSecurityServer03");
            DisableServerNode("FinansSecurityServer04");

            if (LocalStoryDictionary.instance.GetInt("SecurityServerRandomiser") == 1)
            {
                LocalStoryDictionary.instance.SetVariable("CrackedCorrectServer", true);
                UpdateGoal("CrackServer", Objective.Status.Completed);
            }
            else
            {
                UpdateGoal("CrackServer", Objective.Status.Failed);
            }
        }
        else if (node.tag == "FinansSecurityServer02")
        {
            DisableServerNode("FinansSecurityServer01");
            DisableServerNode("FinansSecurityServer02");
            DisableServerNode("FinansSecurityServer03");
            DisableServerNode("FinansSecurityServer04");

            if (LocalStoryDictionary.instance.GetInt("SecurityServerRandomiser") == 2)
            {
                LocalStoryDictionary.instance.SetVariable("CrackedCorrectServer", true);
                UpdateGoal("CrackServer", Objective.Status.Completed);
            }
            else
            {
                UpdateGoal("CrackServer", Objective.Status.Failed);
            }
        }
        else if (node.tag == "FinansSecurityServer03")
        {
            DisableServerNode("FinansSecurityServer01");
            DisableServerNode("FinansSecurityServer02");
            DisableServerNode("FinansSecurityServer03");
            DisableServerNode("FinansSecurityServer04");

            if (LocalStoryDictionary.instance.GetInt("SecurityServerRandomiser") == 3)
            {
                LocalStoryDictionary.instance.SetVariable("CrackedCorrectServer", true);
                UpdateGoal("CrackServer", Objective.Status.Completed);
            }
            else
            {
                UpdateGoal("CrackServer", Objective.Status.Failed);
            }
        }
        else if (node.tag == "FinansSecurityServer04")
        {
            DisableServerNode("FinansSecurityServer01");
            DisableServerNode("FinansSecurityServer02");
            DisableServerNode("FinansSecurityServer03");
            DisableServerNode("FinansSecurityServer04");

            if (LocalStoryDictionary.instance.GetInt("SecurityServerRandomiser") == 4)
            {
                LocalStoryDictionary.instance.SetVariable("CrackedCorrectServer", true);
                UpdateGoal("CrackServer", Objective.Status.Completed);
            }
            else 
            {
                UpdateGoal("CrackServer", Objective.Status.Failed);
            }
        }
        else if (node.tag == "PETDatabase")
        {
            // Starts the download under the id PETDatabaseDownload; OnFinishedFileTransfer matches
            // that id to finish the goal.
            StartFileTransfer(8, FileTransferTool.FileTransferType.Downloading, "PETDatabaseDownload");
        }
    }

    public override void OnFinishedFileTransfer(FileTransferTool.FileTransferType fileTransferType, string id)
    {
        if (id == "PETDatabaseDownload")
        {
            // Disables the node so that hacking it again cannot start a second download.
            DisableServerNode("PETDatabase");
            LocalStoryDictionary.instance.SetVariable("HasPETDatabase", true);
            // Only a non-client plays the radio message.
            if (!GameInfo.isClient) { RadioMessageTrigger.PlayRadioMessage("GotCommandPostFiles"); }
            UpdateGoal("DownloadPETDatabase", Objective.Status.Completed);
            RemoveGoalMarker(3);
        }
        else if (id == "M01C-Email05")
        {
            LocalStoryDictionary.instance.SetVariable("HasAbsalonEmailHeaders", true);
            UpdateGoal("SearchAbsalonsComputer", Objective.Status.Completed);
            RemoveGoalMarker(2);

            // The exit opens only once both the email headers and the folder are obtained;
            // FoundAbsalonsFolder runs the same check, so whichever of the two finishes second
            // adds the Exfiltrate goal.
            if (LocalStoryDictionary.instance.GetBool("HasAbsalonsFile"))
            {
                // Activates the exfil trigger so that ReachedExfil can fire; it stays deactivated
                // until both items are held.
                MiscUtils.GetFirstInteractableObjectByTag("TriggerReachedExfil").IsDeactivated = false;
                ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("CopenhagenExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 3000, true);
                AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("TriggerReachedExfil").gameObject, MarkerHandler.ObjectiveType.Primary);
            }
        }
        else if (id == "M01C-Email15")
        {
            // Reading this email grants a bribe local asset to the hacker.
            HackerController.instance.AddLocalAsset(LocalAssetType.Bribe, 0);
        }
    }

    public override void CoverBlown()
    {
        // A blown cover fails the social engineering goals only when that route was set up for a
        // low-profile agent.
        if (LocalStoryDictionary.instance.GetBool("SocialEngineeringActive")) { SocialEngineeringFailed(); }
    }

    public void LocalAssetNotification()
    {
        // Triggered is set before the box is shown; together with the Shown flag, this lets
        // OnHackerSideSwitched show the box again until the player clicks it.
        LocalStoryDictionary.instance.SetVariable("LocalAssetNotification_Triggered", true);

        DisplayChoiceBox(LocalizationGUI.instance.GetLocalizedText("PopupLocalAssetsUnlocked_Title"), LocalizationGUI.instance.GetLocalizedText("PopupLocalAssetsUnlocked_Text"), LocalizationGUI.instance.GetLocalizedText("PopupLocalAssetsUnlocked_Button"), null);
    }

    /// <summary>
    /// Enables all four server nodes whether or not the right one is known. Only when
    /// IdentifiedServer is set does it rewrite the CrackServer text to name the rolled server; the
    /// switch has no default, so any value outside 1 to 4 leaves the text unchanged.
    /// </summary>
    public void MakeServersCrackable()
    {
        EnableServerNode("FinansSecurityServer01");
        EnableServerNode("FinansSecurityServer02");
        EnableServerNode("FinansSecurityServer03");
        EnableServerNode("FinansSecurityServer04");

        if (LocalStoryDictionary.instance.GetBool("IdentifiedServer"))
        {
            switch (LocalStoryDictionary.instance.GetInt("SecurityServerRandomiser"))
            {
                case 1:
				    UpdateGoal("CrackServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenCrackServer01"));
                    break;
                case 2:
				    UpdateGoal("CrackServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenCrackServer02"));
                    break;
                case 3:
				    UpdateGoal("CrackServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenCrackServer03"));
                    break;
                case 4:
				    UpdateGoal("CrackServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenCrackServer04"));
                    break;
            }
        }
    }

    public void TurnGardenPublic()
    {
        // Slotsholmen setup reads this flag to decide whether to lower security and fail the
        // bypass goal.
        LocalStoryDictionary.instance.SetVariable("CopenhagenSocialEngineeringSuccess", true);

        // Only the first zone with this exact name becomes public; any other zone keeps its level.
        foreach (SecurityZone zone in System.Array.ConvertAll(Object.FindObjectsOfType(typeof(SecurityZone)), item => item as SecurityZone))
        {
            if (zone.name == "Security Zone GardenEntrance")
            {
                zone.securityLevel = SecurityLevel.Public;
                break;
            }
        }

        foreach (SecurityZoneVisualisation visualiser in GameObject.FindObjectsOfType<SecurityZoneVisualisation>())
        {
            if (visualiser.gameObject.name == "Security Zone GardenEntrance Visualiser")
            {
                // Shows the garden visualiser again, which StartLevel hid, so the now-public zone
                // is displayed.
                visualiser.IsDeactivated = false;
            }
        }
        
        UpdateGoal("BypassGardenCheckpoint", Objective.Status.Completed);
        RemoveGoalMarker(2);
        
        // A successful bypass also fails server identification if that goal is still active; a
        // goal already completed is left as it is.
        if (MissionObjectiveManager.instance.IsObjectiveActive("IdentifySecServer"))
        {
            UpdateGoal("IdentifySecServer", Objective.Status.Failed);
        }

        // Stored globally under the mission name plus a suffix, so the social engineering result
        // is kept outside this mission.
        GlobalStoryDictionary.instance.SetVariable("Mission01_Copenhagen" + SteamStatsAndAchievements.SOCIALENGINEER_SUFIX, true);

        // The achievement check runs only when Steam has initialised; the global flag above is set
        // either way.
        if (SteamManager.Initialized)
        {
            GameAchievements.instance.CheckAchievementSocialEngineering();
        }
    }

    public void SocialEngineeringFailed()
    {
        // Each goal is failed only while it is still active, so goals that were already completed
        // or failed keep their status.
        if (MissionObjectiveManager.instance.IsObjectiveActive("BypassGardenCheckpoint"))
        {
            UpdateGoal("BypassGardenCheckpoint", Objective.Status.Failed);
            RemoveGoalMarker(2);
        }

        if (MissionObjectiveManager.instance.IsObjectiveActive("IdentifySecServer"))
        {
            UpdateGoal("IdentifySecServer", Objective.Status.Failed);
        }

        if (MissionObjectiveManager.instance.IsObjectiveActive("CrackServer"))
        {
            UpdateGoal("CrackServer", Objective.Status.Failed);
        }
    }

    public void GardenGuardKilled()
    {
        // Set all security zones to high security
        SecurityZone[] zones = GameObject.FindObjectsOfType<SecurityZone>();

        // Every security zone in the level becomes high security, including the garden zone that
        // TurnGardenPublic may have made public.
        foreach (SecurityZone zone in zones)
        {
            zone.securityLevel = SecurityLevel.HighSecurity;
        }

        // Turn off all visualisers to avoid misleading the player, as the SecurityZone above has been overwritten.
        foreach (SecurityZoneVisualisation visualiser in GameObject.FindObjectsOfType<SecurityZoneVisualisation>())
        {
            visualiser.IsDeactivated = true;
        }
        
        GameObject myAgent = GameInfoHelper.GetMyAvatar();

        // Both reports name the local avatar as their source, and the noise is reported at the
        // avatar's own position.
        AICoordinator.instance.ReportVisualEvent(VisualEventContext.Takedown, myAgent);
        AICoordinator.instance.ReportNoise(myAgent.transform.position, myAgent, 25.0f, NoiseType.Alarming);
    }

    public void Switch1Bugged(MissionObjectiveTrigger objectiveTrigger)
    {
        // Deal with the optional objective
        LocalStoryDictionary.instance.SetVariable("PhoneSwitchesBugged", LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") + 1);

        RemoveGoalMarker(3);
        CheckOptionalObjectiveResolution();
        // Unhooks this handler from the trigger after the first call.
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    public void Switch2Bugged(MissionObjectiveTrigger objectiveTrigger)
    {
        // Deal with the optional objective
        LocalStoryDictionary.instance.SetVariable("PhoneSwitchesBugged", LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") + 1);
        RemoveGoalMarker(4);
        CheckOptionalObjectiveResolution();
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    public void Switch3Bugged(MissionObjectiveTrigger objectiveTrigger)
    {
        // Deal with the optional objective
        LocalStoryDictionary.instance.SetVariable("PhoneSwitchesBugged", LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") + 1);
        RemoveGoalMarker(5);
        CheckOptionalObjectiveResolution();
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    public void FoundSafeCode(MissionObjectiveTrigger objectiveTrigger)
    {
        // Only need for this goal if we haven't already unlocked it
        if (!LocalStoryDictionary.instance.GetBool("AbsalonsSafeOpened"))
        {
            ObjectivesScript.AddGoal("OpenAbsalonsSafe", LocalizationGUI.instance.GetLocalizedText("CopenhagenOpenAbsalonsSafe"), Objective.Status.Active, Objective.Owner.Agent, false, 0, true);
        }

        LocalStoryDictionary.instance.SetVariable("AbsalonsSafeCodeFound", true);
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    public void OpenedSafe(MissionObjectiveTrigger objectiveTrigger)
    {
        // Completes the safe goal only if it was added, which happens when the code was found
        // before the safe was opened.
        if (LocalStoryDictionary.instance.GetBool("AbsalonsSafeCodeFound"))
        {
            UpdateGoal("OpenAbsalonsSafe", Objective.Status.Completed);
        }

        LocalStoryDictionary.instance.SetVariable("AbsalonsSafeOpened", true);
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    public void FoundAbsalonsFolder(MissionObjectiveTrigger objectiveTrigger)
    {
        // Only a non-client runs this handler; a client returns at once.
        if (GameInfo.isClient) { return; }

        // A second call after the folder is taken returns early, so goals, spawns and saves happen
        // once. The flag is set first in the try block, so even if a later step throws, a repeat
        // call still returns here.
        if (LocalStoryDictionary.instance.GetBool("HasAbsalonsFile")) { return; }

        try
        {
            LocalStoryDictionary.instance.SetVariable("HasAbsalonsFile", true);
            UpdateGoal("SearchAbsalonsOffice", Objective.Status.Completed);
            RemoveGoalMarker(1);
            RadioMessageTrigger.PlayRadioMessage("GotAbsalonFile");
            if (LocalStoryDictionary.instance.GetBool("HasAbsalonEmailHeaders"))
            {
                MiscUtils.GetFirstInteractableObjectByTag("TriggerReachedExfil").IsDeactivated = false;
                ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("CopenhagenExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 3000, true);
                AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("TriggerReachedExfil").gameObject, MarkerHandler.ObjectiveType.Primary);
            }

            // Spawn the enemies waiting for this mission event
            AISpawnerEnemy[] spawners = AICoordinator.OnMissionEventSpawners();

            foreach (AISpawnerEnemy spawner in spawners)
            {
                spawner.Spawn();
                spawner.Init();
            }

            // Disable all checkpoints
            CheckPoint[] checkpoints = GameObject.FindObjectsOfType<CheckPoint>();
            
            foreach (CheckPoint checkpoint in checkpoints)
            {
                // Every checkpoint in the level is disabled once the folder is taken.
                checkpoint.Disable();
            }
            
            MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
            // Saved last, after the trigger is removed and the world changes are made.
            SaveManager.instance.SaveMissionData(false);
        }
        catch (System.Exception e)
        {
            // Any exception is logged and not rethrown, so the steps after the one that failed are
            // skipped.
            Debug.LogError(e);
        }
    }

    public void ReachedExfil(MissionObjectiveTrigger objectiveTrigger)
    {
        // If either item is missing, nothing happens and the trigger stays hooked, so entering the
        // exit again later can still finish the mission.
        if (LocalStoryDictionary.instance.GetBool("HasAbsalonsFile") && LocalStoryDictionary.instance.GetBool("HasAbsalonEmailHeaders"))
        {
            UpdateGoal("Exfiltrate", Objective.Status.Completed);
            RemoveGoalMarker(1);

            // If there are optional goals yet to complete then fail them as the player is exiting the level
            if (!LocalStoryDictionary.instance.GetBool("BuggedPhones"))
            {
                UpdateGoal("BugPhones", Objective.Status.Failed);
            }

            ExitLevel();
            MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
        }
    }

    public override void Timer()
    {
        // Polling runs only in the construction site level, and base.Timer runs on every tick
        // whatever the level.
        if (GameInfo.GetLevelName() == "Mission01_ConstructionSite")
        {
            if (LocalStoryDictionary.instance.GetBool("SocialEngineeringActive") && MissionObjectiveManager.instance.IsObjectiveActive("IdentifySecServer"))
            {
                // Reading any one of the four server emails is enough. Because IdentifySecServer
                // is completed at once, later ticks fail the active check and CrackServer is added
                // only once.
                if (LocalStoryDictionary.instance.GetBool("M01A-EmailServer01_Read")
                    || LocalStoryDictionary.instance.GetBool("M01A-EmailServer02_Read")
                    || LocalStoryDictionary.instance.GetBool("M01A-EmailServer03_Read")
                    || LocalStoryDictionary.instance.GetBool("M01A-EmailServer04_Read"))
                {
                    LocalStoryDictionary.instance.SetVariable("IdentifiedServer", true);
                    UpdateGoal("IdentifySecServer", Objective.Status.Completed);

                    ObjectivesScript.AddGoal("CrackServer", LocalizationGUI.instance.GetLocalizedText("CopenhagenPrepareServerCrack"), Objective.Status.Active, Objective.Owner.Hacker, true, 250, false);
                }
            }
        }
        
        base.Timer();
    }

    public override void ExitLevel() 
    {
        // The global copy runs only the first time the mission is finished, so running the mission
        // again does not add kills or footprint to the running totals twice.
        if (!GlobalStoryDictionary.instance.GetBool("Mission01_Done"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission01_Done", true);
            GlobalStoryDictionary.instance.SetVariable("MissionKills_Copenhagen", LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Copenhagen", FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("CopenhagenSocialEngineeringSuccess", LocalStoryDictionary.instance.GetBool("CopenhagenSocialEngineeringSuccess"));
            GlobalStoryDictionary.instance.SetVariable("HasPETDatabase", LocalStoryDictionary.instance.GetBool("HasPETDatabase"));
            GlobalStoryDictionary.instance.SetVariable("HasAbsalonEmailHeaders", LocalStoryDictionary.instance.GetBool("HasAbsalonEmailHeaders"));
            GlobalStoryDictionary.instance.SetVariable("BuggedPhones", LocalStoryDictionary.instance.GetBool("BuggedPhones"));
            // Kills and footprint are added to lifetime totals, while the per-mission keys above
            // are overwritten.
            GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);

            // Increment Katya's PTSD level by the number of kills this mission
            GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
        }

        // Intel collected, as a percentage truncated by integer division; for example, 7 of 9
        // gives 700 / 9 = 77. Unlike the block above, this runs on every exit.
        int stat = (FootprintManager.instance.IntelObtained * 100) / InfoLevel.instance.CollectibleIntelCount;
        // Only a higher score replaces the stored value, so the best run is kept.
        if (stat > GlobalStoryDictionary.instance.GetInt("Mission01_Intel"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission01_Intel", stat);
        }

        base.ExitLevel();
    }

    private void CheckOptionalObjectiveResolution()
    {
        // Both branches rewrite the goal text with the current count, for example ending in 2/3.
        // Only an exact count of 3 sets BuggedPhones and completes the goal, and the three switch
        // handlers each increment the count at most once because they unhook themselves.
        if (LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") == 3)
        {
		    UpdateGoal("BugPhones", LocalizationGUI.instance.GetLocalizedText("CopenhagenBugPhones") + LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") + "/3");
            LocalStoryDictionary.instance.SetVariable("BuggedPhones", true);
            UpdateGoal("BugPhones", Objective.Status.Completed);
        }
        else
        {
		    UpdateGoal("BugPhones", LocalizationGUI.instance.GetLocalizedText("CopenhagenBugPhones") + LocalStoryDictionary.instance.GetInt("PhoneSwitchesBugged") + "/3");
        }
    }
}
