/*
 * Runs one mission's objective chain. StartLevel sets up the terrain hole collision, the opening
 * goals and the load position. Conversation waypoints, objective triggers and game events then
 * call the public methods, and each one completes the current goal, removes its marker and adds
 * the next goal with a marker, often followed by a save. Progress is kept as flags in
 * LocalStoryDictionary, so steps done out of order, such as finding the basement code before being
 * asked for it, resolve when the later step checks those flags. Cover loss goes through
 * ReloadMissionOnCoverBlown, which hasCoverBeenBlown gates. While Xenia's conversation runs,
 * CoverBlown is held back, and Timer calls it again once that conversation ends. ExitLevel copies
 * the mission results into GlobalStoryDictionary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

//*************************************************************
// W A R S A W //
//*************************************************************

public class Mission03_Warsaw : ObjectivesStory
{
    /// <summary>
    /// Timer moves this state forward only, from NotTalking to Talking to Finished, and nothing
    /// here resets it.
    /// </summary>
    private enum XeniaSpottedConversation { NotTalking, Talking, Finished }
    
    /// <summary>
    /// Set by ReloadMissionOnCoverBlown and never cleared here, so CoverBlown and AIFleeEvent start
    /// the cover-blown failure at most once.
    /// </summary>
    private bool hasCoverBeenBlown = false;
    /// <summary>
    /// Non-null from the moment CharacterHostileEvent finds Xenia's trigger until Timer sees her
    /// conversation end; while it is set, CoverBlown returns without acting.
    /// </summary>
    private ConversationSceneTrigger triggerXenia = null;
    private XeniaSpottedConversation currentSpottedConversation = XeniaSpottedConversation.NotTalking;
    private bool IsXeniaTalking { get { return triggerXenia != null; } }

    public override void StartLevel()
    {
        base.StartLevel();

        // Hole setup needs both entrance triggers; if either object is missing, the error is
        // logged and the avatar gets no ResolveHoleCollision at all.
        GameObject terrainTriggerGO1 = GameObject.Find("Terrain Hole Trigger 1");
        GameObject terrainTriggerGO2 = GameObject.Find("Terrain Hole Trigger 2");
        if (terrainTriggerGO1 == null || terrainTriggerGO2 == null)
        {
            ProdLog.Log("ERROR: Warsaw mission script - terrain hole trigger not found!");
        }
        else
        {
            // The component goes on the player's avatar, and Setup is called only after both
            // collider arrays are assigned; the terrain array holds the first TerrainCollider that
            // Unity finds.
            ResolveHoleCollision hole = GameInfoHelper.GetMyAvatar().AddComponent<ResolveHoleCollision>();
            hole.entranceTriggers = new Collider[] { terrainTriggerGO1.collider, terrainTriggerGO2.collider };
            hole.terrainColliders = new TerrainCollider[] { UnityEngine.Object.FindObjectOfType<TerrainCollider>() };
            hole.Setup();
        }

        // Only a fresh start deactivates the visualiser and adds the opening goals. A load from a
        // non-start save only moves Xenia back to her toilet waypoint.
        if (!MissionFlowManager.IsLoadingFromSave)
        {
            //deactivate security visualisers
            SecurityZoneVisualisation[] visualisers = UnityEngine.GameObject.FindObjectsOfType<SecurityZoneVisualisation>();
            for (int i = 0; i < visualisers.Length; i++)
            {
                // Matched by exact GameObject name; TurnGuestWingPublic reactivates visualisers
                // with this same name.
                if (visualisers[i].gameObject.name == "Security Zone Visualiser Upper Floor")
                {
                    visualisers[i].IsDeactivated = true;
                }
            }
            
            ObjectivesScript.AddGoal("MaintainCover", LocalizationGUI.instance.GetLocalizedText("WarsawMaintainCover"), Objective.Status.Active, Objective.Owner.Agent, false, 0, false);
            ObjectivesScript.AddGoal("IdentifyBaxter", LocalizationGUI.instance.GetLocalizedText("WarsawIdentifyBaxter"), Objective.Status.Active, Objective.Owner.Agent, false, 1000, true);
            // Marker slot 1 carries the agent's current main objective; each later step calls
            // RemoveGoalMarker(1) and then AddObjectiveMarker(1, ...) for the next goal.
            AddObjectiveMarker(1, "IdentifyBaxter", ConversationBindNames.Instance.GetParticipantFromBindName("SabinaBorkowska").GameObject, MarkerHandler.ObjectiveType.Primary);
        }
        //set default on load position
        else if (MissionFlowManager.LoadingType != SaveManager.GameLoading.MissionStartData)
        {
            TeleportCharacterToWaypoint("XeniaRozhkova", "WP XeniaToilet 1", true, true);
        }


        // Runs on fresh starts and on loads alike, so a game loaded after GrishinQuestStarted gets
        // the rootkit permission on the Preachers PC again.
        if (LocalStoryDictionary.instance.GetBool("GotObjectiveConnectToPreachers"))
        {
            PCInteractableObject preachersPC = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject>("PCPreachers");
            preachersPC.AllowRootkit = true;
        }
    }

    /// <summary>
    /// Reached from the base class, from XeniaBlewCover and from Timer once Xenia's conversation
    /// has finished.
    /// </summary>
    public override void CoverBlown()
    {
        // The cover has already been blown or xenia is holding a conversation, nothing to do here...
        if (hasCoverBeenBlown || IsXeniaTalking)
            return;

        ReloadMissionOnCoverBlown();
    }

    private void ReloadMissionOnCoverBlown()
    {
        // The flag is set first so that any further CoverBlown or fleeing-civilian event returns
        // before a second screen is queued.
        hasCoverBeenBlown = true;

        UpdateGoal("MaintainCover", Objective.Status.Failed);

        // DelayedReloadGame is attached before the screen is enabled; it runs when the screen
        // raises ScreenHasFinished.
        MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
        MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.CoverBlown);
    }

    public override void CharacterHostileEvent(GameObject aiGameObject)
    {
        base.CharacterHostileEvent(aiGameObject);

        AIConversationInfo convInfo = aiGameObject.GetComponent<AIConversationInfo>();

        // Only Xenia turning hostile starts her conversation. The trigger is stored before the
        // null check, and a found trigger makes IsXeniaTalking true, which holds back CoverBlown
        // until Timer sees the conversation end.
        if (convInfo != null && convInfo.BindName == "XeniaRozhkova")
        {
            triggerXenia = GameObject.Find("ConversationTrigger XeniaRozhkova").GetComponent<ConversationSceneTrigger>();
            if (triggerXenia != null)
            {
                triggerXenia.TriggerConversation();
            }
        }
    }

    public override void AIFleeEvent(GameObject aiGameObject)
    {
        // An AI with no AIKnowledge component is ignored here.
        AIKnowledge knowledge = aiGameObject.GetComponent<AIKnowledge>();

        // A fleeing civilian blows the cover without going through CoverBlown. The Xenia check
        // does not apply here, but the hasCoverBeenBlown flag does.
        if (knowledge != null && knowledge.aiType == AIType.Civilian && !hasCoverBeenBlown)
        {
            // Cover is blown...
            ReloadMissionOnCoverBlown();
        }
    }

    /// <summary>
    /// Baxter's death purges him from the footprint. Without HasBaxtersBook it ends in the
    /// KilledVIP screen and a reload; with the book it only records Dead_RichardBaxter, which
    /// ExitLevel copies to the global story.
    /// </summary>
    public override void OnAIDied(GameObject sender)
    {
        base.OnAIDied(sender);
        AIConversationInfo convInfo = sender.GetComponent<AIConversationInfo>();
        if (convInfo != null && convInfo.BindName == "RichardBaxter")
        {
            // kill the footprint after the kill func
            FootprintManager.instance.PurgeAIFromFootprint(sender);
            if (!LocalStoryDictionary.instance.GetBool("HasBaxtersBook"))
            {
                MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
                MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
            }
            else
                LocalStoryDictionary.instance.SetVariable("Dead_RichardBaxter", true);
        }
    }

    /// <summary>
    /// Same rule as OnAIDied, but knocking Baxter down while the book is held records nothing.
    /// </summary>
    public override void OnAIKnockedDown(GameObject sender)
    {
        base.OnAIKnockedDown(sender);
        AIConversationInfo convInfo = sender.GetComponent<AIConversationInfo>();
        if (convInfo != null && convInfo.BindName == "RichardBaxter")
        {
            // kill the footprint after the kill func
            FootprintManager.instance.PurgeAIFromFootprint(sender);
            if (!LocalStoryDictionary.instance.GetBool("HasBaxtersBook"))
            {
                MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
                MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
            }
        }
    }
	
    /// <summary>
    /// A connection to either Preachers PC counts. The ModemConnectedToPreachers flag makes the
    /// body run once, so later connections do not re-teleport anyone or add ReturnToGrishin again.
    /// </summary>
    public override void ModemConnectedEvent(string nodeTag)
    {
        if (nodeTag == "PCPreachersLaptop" || nodeTag == "PCPreachers")
        {
            if (!LocalStoryDictionary.instance.GetBool("ModemConnectedToPreachers"))
            {
                LocalStoryDictionary.instance.SetVariable("ModemConnectedToPreachers", true);
                UpdateGoal("ConnectToPreachers", Objective.Status.Completed);
                RemoveGoalMarker(1);
                // Grishin and Baxter are moved to their next scene positions, and Baxter is forced
                // idle right after his teleport.
                TeleportCharacterToWaypoint("Grishin", "WP GrishinWinterGarden 1", true, true);
                TeleportCharacterToWaypoint("RichardBaxter", "WP BaxterGuestSuite 1", true, true);
                GameObject baxterGO = ConversationBindNames.Instance.GetParticipantFromBindName("RichardBaxter").GameObject;
                baxterGO.GetComponent<AIAnimationController>().ForceIdle();
				ObjectivesScript.AddGoal("ReturnToGrishin", LocalizationGUI.instance.GetLocalizedText("WarsawReturnToGrishin"), Objective.Status.Active, Objective.Owner.Agent, false, 1000, true);
                AddObjectiveMarker(1, "ReturnToGrishin", ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").GameObject, MarkerHandler.ObjectiveType.Primary);
            }
        }
    }
	
    /// <summary>
    /// Hacking CVSRepo only opens the upload choice; the buttons decide the outcome. Hacking
    /// PrintServer completes PrintBankStatement from marker slot 2 and disables the node.
    /// </summary>
    public override void NodeHackedEvent(NetworkViewIconInfo node)
    {
        if (node.tag == "CVSRepo")
        {
            DisplayChoiceBox(
                LocalizationGUI.instance.GetLocalizedText( "WarsawUploadPreachers_Title" ), 
                LocalizationGUI.instance.GetLocalizedText( "WarsawUploadPreachers_Text" ), 
                LocalizationGUI.instance.GetLocalizedText( "WarsawUploadPreachers_ButtonLeft" ), 
                LocalizationGUI.instance.GetLocalizedText( "WarsawUploadPreachers_ButtonRight" ));
        }
        if (node.tag == "PrintServer")
        {
            UpdateGoal("PrintBankStatement", Objective.Status.Completed);
            RemoveGoalMarker(2);
            DisableServerNode("PrintServer");
        }
    }

    #region ChoiceBox Callbacks
    public override void OnLeftButtonClicked()
    {
        base.OnLeftButtonClicked();
        // The id given here is the string OnFinishedFileTransfer matches to record the police
        // upload; the right button does the same with the Wintermute id.
        StartFileTransfer(8f, FileTransferTool.FileTransferType.Uploading, "PreachersEvidenceUpload_Police");
    }

    public override void OnRightButtonClicked()
    {
        base.OnRightButtonClicked();
        StartFileTransfer(8f, FileTransferTool.FileTransferType.Uploading, "PreachersEvidenceUpload_Wintermute");
    }
    #endregion

    /// <summary>
    /// Dispatches on the transfer id. The M03Email10 check stands apart from the else-if chain, so
    /// it is tested for every finished transfer.
    /// </summary>
    public override void OnFinishedFileTransfer(FileTransferTool.FileTransferType fileTransferType, string id)
    {
        if (id == "M03Email10")
        {
            //set cleaner asset in warsaw
            HackerController.instance.AddLocalAsset(LocalAssetType.Cleaner, 0);
        }
        // Both upload choices disable CVSRepo, complete UploadPreachersData and clear marker slot
        // 6. Only the story flag they set differs, and ExitLevel later copies that flag to the
        // global story.
        if (id == "PreachersEvidenceUpload_Police")
        {
            DisableServerNode("CVSRepo");
            LocalStoryDictionary.instance.SetVariable("Preachers_Police", true);
            UpdateGoal("UploadPreachersData", Objective.Status.Completed);
            RemoveGoalMarker(6);
        }
        else if (id == "PreachersEvidenceUpload_Wintermute")
        {
            DisableServerNode("CVSRepo");
            LocalStoryDictionary.instance.SetVariable("Preachers_Wintermute", true);
            UpdateGoal("UploadPreachersData", Objective.Status.Completed);
            RemoveGoalMarker(6);
        }
        else if(id == "M03Email12")
        {
            // This transfer completes FindPressurePoint from slot 2, which ShotDownByBaxter set
            // up.
            LocalStoryDictionary.instance.SetVariable("GotVatkovAccountInfo", true);
            UpdateGoal("FindPressurePoint", Objective.Status.Completed);
            RemoveGoalMarker(2);
            RadioMessageTrigger.PlayRadioMessage("GotAccountVatkov");
            // unlock doors if they were closed earlier
            if (LocalStoryDictionary.instance.GetBool("ClosedGuestWingDoor"))
            {
                List<DoorManager> safeDoors = MiscUtils.GetInteractableObjectsByTag<DoorManager>("GuestSuiteDoors");
                for (int i = 0; i < safeDoors.Count; i++)
                {
                    safeDoors[i].IsDeactivated = false;
                }
                LocalStoryDictionary.instance.SetVariable("ClosedGuestWingDoor", false);
            }
        }
    }

    // Called from Conversation Last Waypoint
    public void ResetPlayerRotation()
    {
            // Resets the avatar's rotation to identity.
            GameInfoHelper.GetMyAvatar().transform.rotation = Quaternion.identity;
    }

    // Called from Conversation Last Waypoint
    public void ExitDialogue()
    {
        ConversationBindNames.Instance.GetParticipantFromBindName("Player").ExitDialog();
        ConversationBindNames.Instance.GetParticipantFromBindName("Daniel").ExitDialog();
    }

    // Called from Conversation Last Waypoint
    public void PirogovAndAndreyevExitDialog()
    {
        ConversationBindNames.Instance.GetParticipantFromBindName("PhilemonPirogov").ExitDialog();
        ConversationBindNames.Instance.GetParticipantFromBindName("EmmanuelAndreyev").ExitDialog();
    }

    // Called from Conversation Waypoint
    public void XeniaBlewCover()
    {
        // Goes through CoverBlown, so it does nothing while triggerXenia is set or once the cover
        // is already blown.
        CoverBlown();
    }

    /// <summary>
    /// Completes IdentifyBaxter, points slot 1 at Baxter for ApproachBaxter, marks the Sabina
    /// conversation as played and saves.
    /// </summary>
    public void GetBaxterID()
    {
        UpdateGoal("IdentifyBaxter", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal("ApproachBaxter", LocalizationGUI.instance.GetLocalizedText("WarsawWaitForDaniel"), Objective.Status.Active, Objective.Owner.Agent, false, 500, true);
        AddObjectiveMarker(1, "ApproachBaxter", ConversationBindNames.Instance.GetParticipantFromBindName("RichardBaxter").GameObject, MarkerHandler.ObjectiveType.Primary);
        
        LocalStoryDictionary.instance.SetVariable("SabinaBorkowska_Played", true);
        SaveManager.instance.SaveMissionData(false);
    }

    public void VatkovLeaving()
    {
        // Only swaps the ApproachBaxter goal text; its status and marker stay as they are.
        UpdateGoal("ApproachBaxter", LocalizationGUI.instance.GetLocalizedText("WarsawApproachBaxter"));
    }

    /// <summary>
    /// Opens two tracks at once: the agent's CanvasParty goal on Grishin in slot 1 and the hacker's
    /// FindPressurePoint goal on the Preachers laptop in slot 2.
    /// </summary>
    public void ShotDownByBaxter()
    {
        UpdateGoal("ApproachBaxter", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal("CanvasParty", LocalizationGUI.instance.GetLocalizedText("WarsawCanvasParty"), Objective.Status.Active, Objective.Owner.Agent, false, 500, true);
        AddObjectiveMarker(1, "CanvasParty", ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").GameObject, MarkerHandler.ObjectiveType.Primary);

        ObjectivesScript.AddGoal("FindPressurePoint", LocalizationGUI.instance.GetLocalizedText("WarsawFindPressurePoint"), Objective.Status.Active, Objective.Owner.Hacker, false, 2000, true);
        AddHackerGoalMarker(2, "FindPressurePoint", "PCPreachersLaptop", MarkerHandler.ObjectiveType.Primary);

        SaveManager.instance.SaveMissionData(false);
    }

    /// <summary>
    /// GotObjectiveConnectToPreachers is what StartLevel reads after a load to grant rootkit access
    /// again.
    /// </summary>
    public void GrishinQuestStarted()
    {
        UpdateGoal("CanvasParty", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal("ConnectToPreachers", LocalizationGUI.instance.GetLocalizedText("WarsawConnectToPreachers"), Objective.Status.Active, Objective.Owner.Agent, false, 5000, true);
        AddObjectiveMarker(1, "ConnectToPreachers", MiscUtils.GetFirstInteractableObjectByTag("PCPreachers").gameObject, MarkerHandler.ObjectiveType.Primary);

        LocalStoryDictionary.instance.SetVariable("GotObjectiveConnectToPreachers", true);

        PCInteractableObject preachersPC = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject> ("PCPreachers");
		preachersPC.AllowRootkit = true;

        // If the basement code is still unknown, FindBasementCode goes in slot 3. If it was found
        // earlier, the game skips straight to ReachPreachersDen in slot 5.
        if (!LocalStoryDictionary.instance.GetBool("GotBasementCode"))
        {
            ObjectivesScript.AddGoal("FindBasementCode", LocalizationGUI.instance.GetLocalizedText("WarsawFindBasementCode"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
            AddObjectiveMarker(3, "FindBasementCode", MiscUtils.GetFirstInteractableObjectByTag("NotepadBasementCode").gameObject, MarkerHandler.ObjectiveType.Primary);
            LocalStoryDictionary.instance.SetVariable("GotObjectiveFindBasementCode", true);
        }
        else
        {
            SecurityKeyPad boilerPad = MiscUtils.GetFirstInteractableObjectByTag<SecurityKeyPad>("KeypadBasementBoiler");
            string boilerCode = boilerPad.keypadCode;
            // The keypad's code is added to the end of the localized text, so the goal shows the
            // actual code to enter.
            ObjectivesScript.AddGoal("ReachPreachersDen", LocalizationGUI.instance.GetLocalizedText("WarsawReachPreachersDen") + boilerCode, Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
            AddObjectiveMarker(5, "ReachPreachersDen", boilerPad.gameObject, MarkerHandler.ObjectiveType.Secondary);
            LocalStoryDictionary.instance.SetVariable("GotObjectiveReachPreachersDen", true);
        }

        SaveManager.instance.SaveMissionData(false);            
    }

    /// <summary>
    /// Can run before or after GrishinQuestStarted. GotBasementCode is set first so that
    /// GrishinQuestStarted, ReachedPreachersDen and Timer all see it; once the den has been
    /// reached, only that flag changes.
    /// </summary>
    public void GotBasementCode(MissionObjectiveTrigger objectiveTrigger)
    {
        LocalStoryDictionary.instance.SetVariable("GotBasementCode", true);
        if (!LocalStoryDictionary.instance.GetBool("ReachedPreachersDen"))
        {
            // The code route replaces the passphrase route, so an unfinished
            // FindUpstairsPassPhrase goal is failed and slot 4 is cleared.
            if (LocalStoryDictionary.instance.GetBool("GotObjectiveFindUpstairsPass") && !LocalStoryDictionary.instance.GetBool("ReadWarsawPassword"))
            {
                UpdateGoal("FindUpstairsPassPhrase", Objective.Status.Failed);
                RemoveGoalMarker(4);
            }
            if (LocalStoryDictionary.instance.GetBool("GotObjectiveFindBasementCode"))
            {
                UpdateGoal("FindBasementCode", Objective.Status.Completed);
                RemoveGoalMarker(3);
                SecurityKeyPad boilerPad = MiscUtils.GetFirstInteractableObjectByTag<SecurityKeyPad>("KeypadBasementBoiler");
                string boilerCode = boilerPad.keypadCode;
                ObjectivesScript.AddGoal("ReachPreachersDen", LocalizationGUI.instance.GetLocalizedText("WarsawReachPreachersDen") + boilerCode, Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
                AddObjectiveMarker(5, "ReachPreachersDen", boilerPad.gameObject, MarkerHandler.ObjectiveType.Secondary);
                LocalStoryDictionary.instance.SetVariable("GotObjectiveReachPreachersDen", true);
            }
        }
        // Removing the trigger stops this handler from firing again; the state is then saved.
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
        SaveManager.instance.SaveMissionData(false);
    }        

    /// <summary>
    /// This hacker goal uses slot 4. Its flag lets GotBasementCode and ReachedPreachersDen fail the
    /// goal if another route gets there first.
    /// </summary>
    public void NeedUpstairsPassphrase()
    {
        ObjectivesScript.AddGoal("FindUpstairsPassPhrase", LocalizationGUI.instance.GetLocalizedText("WarsawFindUpstairsPassPhrase"), Objective.Status.Active, Objective.Owner.Hacker, true, 0, true);
        AddHackerGoalMarker(4, "FindUpstairsPassPhrase", "PCHenryk", MarkerHandler.ObjectiveType.Primary);
        LocalStoryDictionary.instance.SetVariable("GotObjectiveFindUpstairsPass", true);
    }

	/// <summary>
	/// Only the first zone with this name is made public, because the loop breaks on it. The
	/// visualiser hidden at StartLevel is shown again.
	/// </summary>
	public void TurnGuestWingPublic()
	{
		SecurityZone[] zones = Array.ConvertAll (UnityEngine.Object.FindObjectsOfType(typeof(SecurityZone)), item => item as SecurityZone);
		for( int i = 0; i < zones.Length; i++ )
		{
			if (zones[i].name == "Security Zone Upper Guest Wing")
			{
				zones[i].securityLevel = SecurityLevel.Public;
				break;
			}
		}
        //reactivate visualisers
        SecurityZoneVisualisation[] visualisers = UnityEngine.GameObject.FindObjectsOfType<SecurityZoneVisualisation>();
        for (int i = 0; i < visualisers.Length; i++)
        {
            if (visualisers[i].gameObject.name == "Security Zone Visualiser Upper Floor")
            {
                visualisers[i].IsDeactivated = false;
            }
        }
		
		SaveManager.instance.SaveMissionData(false);
		// The key is built from the mission name plus the suffix constant. The achievement check
		// runs only when SteamManager is initialized, while the flag is set either way.
		GlobalStoryDictionary.instance.SetVariable("Mission03_Warsaw"+ SteamStatsAndAchievements.SOCIALENGINEER_SUFIX ,true);
		if(SteamManager.Initialized)
		{
			GameAchievements.instance.CheckAchievementSocialEngineering();
		}
	}
	
    /// <summary>
    /// On the first entry, this plays the radio message, adds IDPreachersLeader in slot 6 and sets
    /// ReachedPreachersDen. Later entries skip that, and the flag also stops GotBasementCode and
    /// Timer from acting on the superseded goals.
    /// </summary>
    public void ReachedPreachersDen(MissionObjectiveTrigger objectiveTrigger)
    {
        if (!LocalStoryDictionary.instance.GetBool("ReachedPreachersDen"))
        {
            RadioMessageTrigger.PlayRadioMessage("EnterPreachersDen");
            ObjectivesScript.AddGoal("IDPreachersLeader", LocalizationGUI.instance.GetLocalizedText("WarsawIDPreachersLeader"), Objective.Status.Active, Objective.Owner.Hacker, true, 0, true);
            AddHackerGoalMarker(6, "IDPreachersLeader", "PCPreachers", MarkerHandler.ObjectiveType.Secondary);
            LocalStoryDictionary.instance.SetVariable("ReachedPreachersDen", true);
        }

        // Example: the player gets in without the code, so GotObjectiveFindBasementCode is true
        // and GotBasementCode is false, and FindBasementCode is marked failed.
        if (LocalStoryDictionary.instance.GetBool("GotObjectiveFindBasementCode") && !LocalStoryDictionary.instance.GetBool("GotBasementCode"))
        {
            UpdateGoal("FindBasementCode", Objective.Status.Failed);
            RemoveGoalMarker(3);
        }
        if (LocalStoryDictionary.instance.GetBool("GotObjectiveFindUpstairsPass") && !LocalStoryDictionary.instance.GetBool("ReadWarsawPassword"))
        {
            UpdateGoal("FindUpstairsPassPhrase", Objective.Status.Failed);
            RemoveGoalMarker(4);
        }
        // ReachPreachersDen exists only if a code was known, from GrishinQuestStarted or
        // GotBasementCode, so it is completed only when its flag says it was given.
        if (LocalStoryDictionary.instance.GetBool("GotObjectiveReachPreachersDen"))
        {
            UpdateGoal("ReachPreachersDen", Objective.Status.Completed);
            RemoveGoalMarker(5);
        }

        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
    }

    /// <summary>
    /// Slot 6 is reused once IDPreachersLeader is done. Enabling CVSRepo lets NodeHackedEvent open
    /// the upload choice.
    /// </summary>
    public void ActivatePreachersRepo()
    {
        UpdateGoal("IDPreachersLeader", Objective.Status.Completed);
        RemoveGoalMarker(6);
        EnableServerNode("CVSRepo");
        ObjectivesScript.AddGoal("UploadPreachersData", LocalizationGUI.instance.GetLocalizedText("WarsawUploadPreachersData"), Objective.Status.Active, Objective.Owner.Hacker, true, 2000, true);
        AddHackerGoalMarker(6, "UploadPreachersData", "CVSRepo", MarkerHandler.ObjectiveType.Secondary);
    }

    /// <summary>
    /// The guest suite stays locked until the account info arrives; the M03Email12 branch of
    /// OnFinishedFileTransfer unlocks it.
    /// </summary>
    public void GrishinQuestCompleted()
    {
        //Closes the guest suite doors while the Vatkov account info is not found
        if (!LocalStoryDictionary.instance.GetBool("GotVatkovAccountInfo"))
        {
            // find doors, close and lock them
            List<DoorManager> guestSuiteDoors = MiscUtils.GetInteractableObjectsByTag<DoorManager>("GuestSuiteDoors");
            for (int i = 0; i < guestSuiteDoors.Count; i++)
            {
                // Only doors in the Opened state are triggered, so a closed door is not toggled
                // open before it is deactivated.
                if (guestSuiteDoors[i].CurrentDoorState == DoorState.Opened)
                    guestSuiteDoors[i].TriggerActionFromMC();
                guestSuiteDoors[i].IsDeactivated = true;
            }
            LocalStoryDictionary.instance.SetVariable("ClosedGuestWingDoor", true);
        }

        UpdateGoal("ReturnToGrishin", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal("InterrogateBaxter", LocalizationGUI.instance.GetLocalizedText("WarsawInterrogateBaxter"), Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);
        AddObjectiveMarker(1, "InterrogateBaxter", ConversationBindNames.Instance.GetParticipantFromBindName("RichardBaxter").GameObject, MarkerHandler.ObjectiveType.Primary);

		// Security clearance given, don't punish player if donig other objectives
		if( !LocalStoryDictionary.instance.GetBool("WarsawPassedGuard") )
		{
			// TurnGuestWingPublic saves on its own, so the else branch saves only when that call
			// is skipped; either way the method saves once.
			LocalStoryDictionary.instance.SetVariable("WarsawPassedGuard", true);
			TurnGuestWingPublic();
		}
		else
		{
			SaveManager.instance.SaveMissionData(false);
		}
    }

    /// <summary>
    /// Plays the premature message only when Grishin was helped and the account info is still
    /// missing. The trigger is removed only in that case, so in every other case it stays armed.
    /// </summary>
    public void GuestSuiteDoor(MissionObjectiveTrigger objectiveTrigger)
    {
        if (!LocalStoryDictionary.instance.GetBool("GotVatkovAccountInfo"))
        {
            if (LocalStoryDictionary.instance.GetBool("HelpedGrishin"))
            {
                RadioMessageTrigger.PlayRadioMessage("BaxterDoorPremature");
                MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
            }
        }
    }
	
	/// <summary>
	/// Enables PrintServer and puts PrintBankStatement in slot 2; NodeHackedEvent completes the
	/// goal when the server is hacked.
	/// </summary>
	public void PrintDocuments()
	{
		EnableServerNode("PrintServer");
		ObjectivesScript.AddGoal("PrintBankStatement", LocalizationGUI.instance.GetLocalizedText("WarsawPrintBankStatement"), Objective.Status.Active, Objective.Owner.Hacker, false, 2000, true);
		AddHackerGoalMarker(2, "PrintBankStatement", "PrintServer", MarkerHandler.ObjectiveType.Primary);
	}

    public void ReadyToExfiltrate()
    {
        // MissionCompleted is what ReachedExfil checks, so entering the exfil area before this
        // point does nothing and leaves the trigger armed.
        LocalStoryDictionary.instance.SetVariable("MissionCompleted", true);
        UpdateGoal("InterrogateBaxter", Objective.Status.Completed);
        RemoveGoalMarker(1);
        ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("WarsawExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 3000, true);
        AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("TriggerExfil").gameObject, MarkerHandler.ObjectiveType.Primary);
    }

    public void ReachedExfil(MissionObjectiveTrigger objectiveTrigger)
    {
        if (LocalStoryDictionary.instance.GetBool("MissionCompleted"))
        {
            UpdateGoal("Exfiltrate", Objective.Status.Completed);
            UpdateGoal("MaintainCover", Objective.Status.Completed);
            // ExitLevel writes the results before the exfil trigger is removed.
            ExitLevel();
            MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
        }
    }

    /// <summary>
    /// Polls flags set elsewhere, such as emails read. Each block is guarded by its own flag, so
    /// its effects happen once.
    /// </summary>
    public override void Timer()
    {
        // The passphrase goal is completed only if neither the basement code nor the den has
        // already made it moot.
        if (!LocalStoryDictionary.instance.GetBool("GotBasementCode") && !LocalStoryDictionary.instance.GetBool("ReachedPreachersDen") && !LocalStoryDictionary.instance.GetBool("ReadWarsawPassword") && LocalStoryDictionary.instance.GetBool("M03Email04_Read"))
        {
            LocalStoryDictionary.instance.SetVariable("ReadWarsawPassword", true);
            UpdateGoal("FindUpstairsPassPhrase", Objective.Status.Completed);
            RemoveGoalMarker(4);
            RadioMessageTrigger.PlayRadioMessage("GotUpstairsPassPhrase");
        }
        if (!LocalStoryDictionary.instance.GetBool("IdentifiedPreachersLeader") && LocalStoryDictionary.instance.GetBool("M03Email07_Read"))
        {
            LocalStoryDictionary.instance.SetVariable("IdentifiedPreachersLeader", true);
            RadioMessageTrigger.PlayRadioMessage("IdentifiedPreachersLeader");
        }
        if (LocalStoryDictionary.instance.GetBool("RichardBaxter_Played") && !LocalStoryDictionary.instance.GetBool("AutosavedAfterBaxter"))
        {
            LocalStoryDictionary.instance.SetVariable("AutosavedAfterBaxter", true);
            SaveManager.instance.SaveMissionData(false);
        }

        // Example: Xenia turns hostile and triggerXenia is set. The first tick with her
        // conversation playing moves the state to Talking. The first tick after it stops moves it
        // to Finished and clears triggerXenia, so the CoverBlown call that follows is no longer
        // blocked and the reload starts.
        if (IsXeniaTalking)
        {
            if (currentSpottedConversation == XeniaSpottedConversation.NotTalking && triggerXenia.IsConversationPlaying)
            {
                currentSpottedConversation = XeniaSpottedConversation.Talking;
            }
            else if (currentSpottedConversation == XeniaSpottedConversation.Talking && !triggerXenia.IsConversationPlaying)
            {
                currentSpottedConversation = XeniaSpottedConversation.Finished;
                triggerXenia = null;
                CoverBlown();
            }
        }

        // The base Timer runs after the mission checks.
        base.Timer();
    }

    public override void ExitLevel()
    {
        // Totals are added only the first time the mission is finished, so replays do not add
        // kills or footprint to the global counts again.
        if (GlobalStoryDictionary.instance.GetBool("Mission03_Done") == false)
        {
            GlobalStoryDictionary.instance.SetVariable("Mission03_Done", true);
            GlobalStoryDictionary.instance.SetVariable("MissionKills_Warsaw", LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Warsaw", FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("Dead_RichardBaxter", LocalStoryDictionary.instance.GetBool("Dead_RichardBaxter"));
            GlobalStoryDictionary.instance.SetVariable("Preachers_Police", LocalStoryDictionary.instance.GetBool("Preachers_Police"));
            GlobalStoryDictionary.instance.SetVariable("Preachers_Wintermute", LocalStoryDictionary.instance.GetBool("Preachers_Wintermute"));
            GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
        }
        // Integer percentage, rounded down; for example, 2 of 3 intel gives 200 / 3 = 66. It is
        // stored only if it beats the best stored value, on every exit.
        int percentIntel = (FootprintManager.instance.IntelObtained * 100) / InfoLevel.instance.CollectibleIntelCount;
        if (percentIntel > GlobalStoryDictionary.instance.GetInt("Mission03_Intel"))
            GlobalStoryDictionary.instance.SetVariable("Mission03_Intel", percentIntel);
        base.ExitLevel();
    }
}
