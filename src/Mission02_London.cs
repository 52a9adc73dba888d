/*
 * Runs one mission's objective flow for two roles, an agent and a hacker, by overriding the base
 * story hooks (level start, a repeating timer, file transfers, hacked nodes and modem connections)
 * and by exposing public callbacks for mission triggers. Progress lives in LocalStoryDictionary
 * flags and rolls, so the handlers share state without fields. Paired prerequisites can finish in
 * either order: each handler checks the other's flag, so the follow-up goal appears when the
 * second one completes. Marker slots 1 to 4 are reused by successive goals, and ExitLevel copies
 * mission totals into GlobalStoryDictionary.
 */
using UnityEngine;

public class Mission02_London : ObjectivesStory 
{
	public override void StartLevel()
	{
		base.StartLevel();

        // Skipped when loading from a save, so none of the teleport, rolls, object deactivation,
        // goals or markers below run in that case.
        if (!MissionFlowManager.IsLoadingFromSave)
        {
            // Move the local player to the covert ops start if they're not playing as a low profile character
            GameObject player = GameInfoHelper.GetMyAvatar();

            if (!player.GetComponent<AgentInit>().IsLowProfile())
            {
                // Both position and rotation come from the same named waypoint, so the player
                // faces the waypoint's direction.
                player.transform.position = FindWaypoint("WP CovertOpsStart 1").transform.position;
                player.transform.rotation = FindWaypoint("WP CovertOpsStart 1").transform.rotation;
            }

            // Deactivate the Security Zone visualisation inside the Archive
            SecurityZoneVisualisation[] zoneVisualisations = Object.FindObjectsOfType<SecurityZoneVisualisation>();
            // Only the visualiser with this exact GameObject name is hidden; TurnArchivePublic
            // looks it up by the same name to show it again.
            for (int i = 0; i < zoneVisualisations.Length; i++)
            {
                if (zoneVisualisations[i].gameObject.name == "Security Zone Visualiser Archive")
                {
                    zoneVisualisations[i].IsDeactivated = true;
                }
            }

            // Randomise Pressure Point Character
            LocalStoryDictionary.instance.SetVariable("CharacterRandomiser", Random.Range(1, 4));

            // Randomise Pressure Point Evidence
            LocalStoryDictionary.instance.SetVariable("PressurePointRandomiser", Random.Range(1, 4));

            // Rndomise Auditor Ledger location
            LocalStoryDictionary.instance.SetVariable("ObjectivesRandomisationRoll", Random.Range(1, 5));

            // Random.Range with ints excludes the upper bound, so CharacterRandomiser and
            // PressurePointRandomiser are 1 to 3 and ObjectivesRandomisationRoll is 1 to 4. These
            // four checks leave exactly one ledger book active; for a roll of 3, E2, E8 and F5 are
            // disabled and F3 stays.
            if(LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll") != 1)
            {
                MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsE2").gameObject.SetActive(false);
            }

            if (LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll") != 2)
            {
                MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsE8").gameObject.SetActive(false);
            }

            if (LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll") != 3)
            {
                MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsF3").gameObject.SetActive(false);
            }

            if (LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll") != 4)
            {
                MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsF5").gameObject.SetActive(false);
            }

            ObjectivesScript.AddGoal("FindAuditorLedger", LocalizationGUI.instance.GetLocalizedText("LondonFindAuditorLedger"), Objective.Status.Active, Objective.Owner.Agent, false, 2500);

            // The roll maps to the book tags the same way as the checks above and the cabinet
            // switch in AuditorRecordsFound, so all three must change together; marker slot 1
            // points at the single book left active.
            switch (LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll"))
            {
                case 1:
                    AddObjectiveMarker(1, "FindAuditorLedger", MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsE2").gameObject, MarkerHandler.ObjectiveType.Primary);
                    break;
                case 2:
                    AddObjectiveMarker(1, "FindAuditorLedger", MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsE8").gameObject, MarkerHandler.ObjectiveType.Primary);
                    break;
                case 3:
                    AddObjectiveMarker(1, "FindAuditorLedger", MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsF3").gameObject, MarkerHandler.ObjectiveType.Primary);
                    break;
                case 4:
                    AddObjectiveMarker(1, "FindAuditorLedger", MiscUtils.GetFirstInteractableObjectByTag("BookAuditorRecordsF5").gameObject, MarkerHandler.ObjectiveType.Primary);
                    break;
            }


            ObjectivesScript.AddGoal("AcquireDecryptionKey", LocalizationGUI.instance.GetLocalizedText("LondonAcquireDecryptionKey"), Objective.Status.Active, Objective.Owner.Hacker, false, 2500);
            // Slot 2 holds the hacker's key marker until the key arrives, then is reused for the
            // DownloadTransactionRecords marker.
            AddHackerGoalMarker(2, "AcquireDecryptionKey", "PCIT01", MarkerHandler.ObjectiveType.Primary);

            ObjectivesScript.AddGoal("ConnectToServers", LocalizationGUI.instance.GetLocalizedText("LondonConnectToServers"), Objective.Status.Active, Objective.Owner.Agent, false, 2000);
            // Slot 3 is used only by this goal and is cleared in ModemConnectedEvent.
            AddObjectiveMarker(3, "ConnectToServers", MiscUtils.GetFirstInteractableObjectByTag("PCDataServAccess").gameObject, MarkerHandler.ObjectiveType.Primary);

            RadioMessageTrigger.PlayRadioMessage("Insertion");
        }
	}
	
	/// <summary>
	/// Polls story flags on each call; each block below is guarded by a flag it sets itself, so its
	/// effect happens once.
	/// </summary>
	public override void Timer() 
	{
        base.Timer();

        // Radio message advising agent to leave the lobby
        if ((GameInfo.gameRole == GameRole.Agent) && (!LocalStoryDictionary.instance.GetBool("LeavePublicSpacePlayed")) && (SecurityZoneManager.GetSecurityLevel(GameInfoHelper.GetMyAvatar()) != SecurityLevel.Public))
        {
            RadioMessageTrigger.PlayRadioMessage("LeavePublicSpace");
            // Setting the flag right after playing stops the message from repeating on later
            // ticks.
            LocalStoryDictionary.instance.SetVariable("LeavePublicSpacePlayed", true);
        }

        // Update Pressure Point objective
        if (!LocalStoryDictionary.instance.GetBool("PressurePoint_Updated") && LocalStoryDictionary.instance.GetBool("PressurePoint_Active"))
        {
            // Each evidence roll needs one specific email read: roll 1 needs M02Email02, roll 2
            // needs M02Email03, and roll 3 needs M02Email01.
            if((LocalStoryDictionary.instance.GetBool("M02Email02_Read") && (LocalStoryDictionary.instance.GetInt("PressurePointRandomiser") == 1) ||
            (LocalStoryDictionary.instance.GetBool("M02Email03_Read") && (LocalStoryDictionary.instance.GetInt("PressurePointRandomiser") == 2)) ||
            (LocalStoryDictionary.instance.GetBool("M02Email01_Read") && (LocalStoryDictionary.instance.GetInt("PressurePointRandomiser") == 3))))
            {
                // Set before the goal update so later ticks skip this block.
                LocalStoryDictionary.instance.SetVariable("PressurePoint_Updated", true);

                switch (LocalStoryDictionary.instance.GetInt("PressurePointRandomiser"))
                {
                    case 1:
                        UpdateGoal("PressurePoint", LocalizationGUI.instance.GetLocalizedText("LondonGivePressurePoint1"));
                        break;
                    case 2:
                        UpdateGoal("PressurePoint", LocalizationGUI.instance.GetLocalizedText("LondonGivePressurePoint2"));
                        break;
                    case 3:
                        UpdateGoal("PressurePoint", LocalizationGUI.instance.GetLocalizedText("LondonGivePressurePoint3"));
                        break;
                }

                // Clears the slot 4 marker on the pressure point node; the goal itself stays
                // active with its new text.
                RemoveGoalMarker(4);
            }
        }
	}
	
	/// <summary>
	/// Reacts to transfers by id; any other id falls through and does nothing.
	/// </summary>
	public override void OnFinishedFileTransfer(FileTransferTool.FileTransferType fileTransferType, string id)
	{
		switch(id)
		{
		case "M02Email17":
            LocalStoryDictionary.instance.SetVariable("HasDecryptionKey", true);
            // The server node is enabled only once the key is held, which lets the hacker hack it
            // later.
            EnableServerNode("DataServ03");
            UpdateGoal("AcquireDecryptionKey", Objective.Status.Completed);
            RemoveGoalMarker(2);
            // The download goal needs both the key and the modem connection; ModemConnectedEvent
            // makes the same check in reverse, so the goal is added by whichever event comes
            // second.
            if (LocalStoryDictionary.instance.GetBool("ModemConnectedToServerCluster"))
            {
                ObjectivesScript.AddGoal("DownloadTransactionRecords", LocalizationGUI.instance.GetLocalizedText("LondonDownloadTransactionRecords"), Objective.Status.Active, Objective.Owner.Hacker, false, 5000);
                AddHackerGoalMarker(2, "DownloadTransactionRecords", "DataServ03", MarkerHandler.ObjectiveType.Primary);
                HighlightNode("DataServ03");
            }
            break;
        // This id is the one NodeHackedEvent passes to StartFileTransfer when DataServ03 is
        // hacked.
        case "ServerFilesDownload":
            DisableServerNode("DataServ03");
            LocalStoryDictionary.instance.SetVariable("HasComputerFiles", true);
            // The radio line plays only on an instance that is not a client.
            if (!GameInfo.isClient)
                RadioMessageTrigger.PlayRadioMessage("GotServerFiles");
            UpdateGoal("DownloadTransactionRecords", Objective.Status.Completed);
            RemoveGoalMarker(2);
            // Exfiltration needs both the server files and the paper files; FileCabinetSearched
            // mirrors this check, so the Exfiltrate goal appears after whichever of the two
            // finishes last.
            if (LocalStoryDictionary.instance.GetBool("HasPaperFiles"))
            {
                ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("LondonExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 3000);
                AddObjectiveMarker(4, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("ExfilTrigger").gameObject, MarkerHandler.ObjectiveType.Primary);
            }
            break;
		}		
	}
	
	public override void NodeHackedEvent(NetworkViewIconInfo node)
	{
        switch (node.tag)
        {
            case "DataServ03":
                // Starts the download whose completion returns through OnFinishedFileTransfer as
                // "ServerFilesDownload".
                StartFileTransfer(6, FileTransferTool.FileTransferType.Downloading, "ServerFilesDownload");
                break;
        }
	}

    public override void ModemConnectedEvent(string nodeTag)
    {
        // Only the modem connection to this tagged node counts toward the server goal.
        if (nodeTag == "PCDataServAccess")
        {
            LocalStoryDictionary.instance.SetVariable("ModemConnectedToServerCluster", true);
            UpdateGoal("ConnectToServers", Objective.Status.Completed);
            RemoveGoalMarker(3);
            if (LocalStoryDictionary.instance.GetBool("HasDecryptionKey"))
            {
                ObjectivesScript.AddGoal("DownloadTransactionRecords", LocalizationGUI.instance.GetLocalizedText("LondonDownloadTransactionRecords"), Objective.Status.Active, Objective.Owner.Hacker, false, 5000);
                AddHackerGoalMarker(2, "DownloadTransactionRecords", "DataServ03", MarkerHandler.ObjectiveType.Primary);
                HighlightNode("DataServ03");
            }

            // Saves after the connection flag and any new goal are in place.
            SaveManager.instance.SaveMissionData();
        }
    }

	public void AuditorRecordsFound(MissionObjectiveTrigger objectiveTrigger)
	{
        GameObject cabinetToExamine = null;

        // Uses the same roll as StartLevel, so the cabinet matches the ledger found; a roll of 2
        // picks CabinetFileE8 after book E8.
        switch (LocalStoryDictionary.instance.GetInt("ObjectivesRandomisationRoll"))
        {
            case 1:
                cabinetToExamine = MiscUtils.GetFirstInteractableObjectByTag("CabinetFileE2").gameObject;
                break;
            case 2:
                cabinetToExamine = MiscUtils.GetFirstInteractableObjectByTag("CabinetFileE8").gameObject;
                break;
            case 3:
                cabinetToExamine = MiscUtils.GetFirstInteractableObjectByTag("CabinetFileF3").gameObject;
                break;
            case 4:
                cabinetToExamine = MiscUtils.GetFirstInteractableObjectByTag("CabinetFileF5").gameObject;
                break;
        }

        // Relies on the roll being 1 to 4 as set in StartLevel; any other value leaves
        // cabinetToExamine null. Enables the collider of the cabinet's child trigger.
        cabinetToExamine.GetComponentInChildren<InteractableObjectTrigger>().collider.enabled = true;

        LocalStoryDictionary.instance.SetVariable("HasAuditorRecords", true);

		UpdateGoal("FindAuditorLedger", Objective.Status.Completed);
        RemoveGoalMarker(1);

        ObjectivesScript.AddGoal("FindPaperFiles", LocalizationGUI.instance.GetLocalizedText("LondonFindPaperFiles"), Objective.Status.Active, Objective.Owner.Agent, false, 5000);
        // Slot 1, freed just above, is reused to point at the chosen cabinet.
        AddObjectiveMarker(1, "FindPaperFiles", cabinetToExamine, MarkerHandler.ObjectiveType.Primary);

        // Unregisters this trigger's callback so finding the ledger cannot fire again.
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);

		SaveManager.instance.SaveMissionData();
	}

    public void FileCabinetSearched(MissionObjectiveTrigger objectiveTrigger)
	{
        LocalStoryDictionary.instance.SetVariable("HasPaperFiles", true);
        RadioMessageTrigger.PlayRadioMessage("GotPaperFiles");

        UpdateGoal("FindPaperFiles", Objective.Status.Completed);
        RemoveGoalMarker(1);

        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);

		// Checks for the server files so that Exfiltrate is added by whichever of the two file
		// goals finishes second.
		if (LocalStoryDictionary.instance.GetBool("HasComputerFiles"))
		{
			ObjectivesScript.AddGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("LondonExfiltrate"), Objective.Status.Active, Objective.Owner.Agent, false, 3000);
            AddObjectiveMarker(4, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("ExfilTrigger").gameObject, MarkerHandler.ObjectiveType.Primary);
		}

        SaveManager.instance.SaveMissionData();
	}
	
	public void PressurePointGoalAdd()
	{
       // CharacterRandomiser (1 to 3) chooses which hacker node holds the pressure point: 1 uses
       // PC_Reception, 2 uses Laptop01 and 3 uses PCFacilities03.
       ObjectivesScript.AddGoal("PressurePoint", LocalizationGUI.instance.GetLocalizedText("LondonFindPressurePoint"), Objective.Status.Active, Objective.Owner.Hacker, true, 0);
       switch (LocalStoryDictionary.instance.GetInt("CharacterRandomiser"))
       {
           case 1:
               AddHackerGoalMarker(4, "PressurePoint", "PC_Reception", MarkerHandler.ObjectiveType.Secondary);
               HighlightNode("PC_Reception");
               break;
           case 2:
               AddHackerGoalMarker(4, "PressurePoint", "Laptop01", MarkerHandler.ObjectiveType.Secondary);
               HighlightNode("Laptop01");
               break;
           case 3:
               AddHackerGoalMarker(4, "PressurePoint", "PCFacilities03", MarkerHandler.ObjectiveType.Secondary);
               HighlightNode("PCFacilities03");
               break;
       }
	   // Set last; Timer waits for this flag before it checks which email was read.
	   LocalStoryDictionary.instance.SetVariable("PressurePoint_Active", true);
	}
	
	public void PressurePointGoalComplete()
	{
		UpdateGoal("PressurePoint", Objective.Status.Completed);
        // Completion and failure both clear marker slot 4, the one set in PressurePointGoalAdd.
        RemoveGoalMarker(4);
	}
	
	public void PressurePointGoalFail()
	{
		UpdateGoal("PressurePoint", Objective.Status.Failed);
        RemoveGoalMarker(4);
	}

    public void SetLowSecurityOverride()
    {
        // Overrides every zone's level at once and hides every visualiser, not just the Archive
        // one hidden in StartLevel.
        SecurityZoneManager.OverrideSecurityLevels(SecurityLevel.LowSecurity);

        // Deactivate all Security Zone visualisations
        SecurityZoneVisualisation[] zoneVisualisations = Object.FindObjectsOfType<SecurityZoneVisualisation>();
        for (int i = 0; i < zoneVisualisations.Length; i++)
        {
            zoneVisualisations[i].IsDeactivated = true;
        }
    }

    public void TurnArchivePublic()
    {
        // The untyped FindObjectsOfType returns Object[], so each item is cast with as to get a
        // SecurityZone array.
        SecurityZone[] securityZones = System.Array.ConvertAll(Object.FindObjectsOfType(typeof(SecurityZone)),
                                                            item => item as SecurityZone);

        // Find the Archive Security Zone and adjust its Security Level to be Public
        for (int i=0; i < securityZones.Length; i++)
        {
            if(securityZones[i].name == "Security Zone Archive")
            {
                securityZones[i].securityLevel = SecurityLevel.Public;
                // Stops at the first zone with this name; any later duplicates keep their level.
                break;
            }
        }

        // Reactivate the Security Zone visualisation inside the Archive
        SecurityZoneVisualisation[] zoneVisualisations = Object.FindObjectsOfType<SecurityZoneVisualisation>();
        for (int i = 0; i < zoneVisualisations.Length; i++)
        {
            if(zoneVisualisations[i].gameObject.name == "Security Zone Visualiser Archive")
            {
                // Reverses the hiding done in StartLevel so the now-public Archive zone is shown
                // again.
                zoneVisualisations[i].IsDeactivated = false;
            }
        }

        // Unlock the secondary door to the Archive
        InteractableObject interactable = MiscUtils.GetFirstInteractableObjectByTag("SecDoorArchive");
        // The cast with as gives null if the tagged object is not a DoorSecurity.
        DoorSecurity secDoor = interactable as DoorSecurity;
        secDoor.securityKeyPad.UnlockSecurityDoor();

        // Unlock the 'Social Engineer' achievement
        GlobalStoryDictionary.instance.SetVariable("Mission02_London" + SteamStatsAndAchievements.SOCIALENGINEER_SUFIX, true);

        // The achievement check runs only when Steam is initialised.
        if (SteamManager.Initialized)
        {
            GameAchievements.instance.CheckAchievementSocialEngineering();
        }
    }
	
	public void ReachedExfil(MissionObjectiveTrigger objectiveTrigger)
	{
		// Until both files are held, nothing happens and the trigger stays registered, so reaching
		// the exit early can be retried later.
		if(LocalStoryDictionary.instance.GetBool("HasComputerFiles") && LocalStoryDictionary.instance.GetBool("HasPaperFiles"))
		{
			UpdateGoal("Exfiltrate", Objective.Status.Completed);
            RemoveGoalMarker(4);
            // ExitLevel runs before the trigger is removed.
            ExitLevel();
            MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
		}
	}
	
	public override void ExitLevel()
	{
		// The one-time flag means replays do not add this mission's kills and footprint to the
		// global totals again.
		if(!GlobalStoryDictionary.instance.GetBool("Mission02_Done"))
		{
			GlobalStoryDictionary.instance.SetVariable("Mission02_Done", true);

			GlobalStoryDictionary.instance.SetVariable("MissionKills_London", LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("MissionFootprint_London", FootprintManager.instance.TotalFootprintValue);
			
			// Running totals add this mission's values to the stored globals.
			GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills")+LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint")+FootprintManager.instance.TotalFootprintValue);
			
			// KatyaPTSD grows by the same mission kill count.
			GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
		}

        // Integer maths truncates the result; with 7 of 12 intel, 700 / 12 gives 58. A
        // CollectibleIntelCount of zero would throw on this division.
        int currentPercentage = (FootprintManager.instance.IntelObtained * 100) / InfoLevel.instance.CollectibleIntelCount;
        // Only a higher percentage is stored, so the best run is kept.
        if (currentPercentage > GlobalStoryDictionary.instance.GetInt("Mission02_Intel"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission02_Intel", currentPercentage);
        }


		// The base exit runs last, after every global has been written.
		base.ExitLevel();
	}
}
