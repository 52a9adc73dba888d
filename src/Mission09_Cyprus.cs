/*
 * Runs the objectives of a two-scene mission. StartLevel picks the setup from the scene name and
 * story flags: goals, markers, locked doors, zeroed hacker supplies and enemy spawns. The event
 * overrides and the public trigger callbacks then move the goals forward. Progress is kept as
 * flags in the local story dictionary, so callbacks that can fire in either order (codes found or
 * database connected, the two log downloads) act only once both halves are done. Marker slots are
 * small integers reused across goals. ExitLevel writes the mission results into the global story
 * dictionary.
 */
using UnityEngine;
using System.Linq;

public class Mission09_Cyprus : ObjectivesStory
{
	public override void StartLevel ()
	{
		base.StartLevel ();
			
		// Goals and markers are created only on a fresh start or a level transition, so other save
		// loads skip this block. The block further down runs on every load, so its scene changes
		// keyed on "KBE_ESCAPE_ACTIVE" are always reapplied.
		if(!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
		{
			if(GameInfo.GetLevelName() == "Mission09_KBEHQ")
			{
				ObjectivesScript.AddGoal("FindSatelliteCodes", 				LocalizationGUI.instance.GetLocalizedText("CyprusFindSatelliteCodes"	), 	Objective.Status.Active, 	Objective.Owner.Agent, 		false, 7500, true);
				AddObjectiveMarker(1, "FindSatelliteCodes", 				MiscUtils.GetFirstInteractableObjectByTag("SatelliteCodes").gameObject,  	MarkerHandler.ObjectiveType.Primary);
						
				ObjectivesScript.AddGoal("ConnectToDatabase", 				LocalizationGUI.instance.GetLocalizedText("CyprusConnectToDatabase"		), 	Objective.Status.Active, 	Objective.Owner.Agent, 		false, 2000, true);
				AddObjectiveMarker(2, "ConnectToDatabase", 					MiscUtils.GetFirstInteractableObjectByTag("SarahPC").gameObject, 	MarkerHandler.ObjectiveType.Primary);
			

				// The downstairs doors stay locked until SpawnEnemies reopens them, once both the
				// codes and the database are obtained.
				foreach (var item in MiscUtils.GetInteractableObjectByTagName("DownstairsDoor"))
				{
					item.IsDeactivated = true;
				}
				
				// The exit transition stays off until the database download has finished and an
				// Exfiltrate goal exists. Either OnFinishedFileTransfer or SpawnEnemies turns it
				// back on, whichever runs second.
				MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").IsDeactivated = true;
				
				HackerController.instance.AvailableHealthKit 		= 0;
				HackerController.instance.AvailableAmmo 			= 0;
				HackerController.instance.AvailableBribes 			= 0;
				HackerController.instance.AvailableCleaner 			= 0;
				HackerController.instance.AvailableSocialEngineer 	= 0;		
				
				RadioMessageTrigger.PlayRadioMessage("Insertion");
			}
			else if(GameInfo.GetLevelName() == "Mission09_KBEHQSub")
			{

				// The escape branch runs only while the high-profile branch flag is false and the
				// mission is not yet done. The flag it sets gates the Tantalus triggers, Exfil,
				// the scene rewiring below and the achievement chosen in ExitLevel.
				if(GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE") == false && GlobalStoryDictionary.instance.GetBool("Mission09_Done") == false)
				{
					LocalStoryDictionary.instance.SetVariable("KBE_ESCAPE_ACTIVE", true);
					
					ObjectivesScript.AddGoal("ReachSubBay", 					LocalizationGUI.instance.GetLocalizedText("CyprusReachSubBay"			), 	Objective.Status.Active, 	Objective.Owner.Agent, 		false, 10000, true);
					AddObjectiveMarker(1, "ReachSubBay", 						MiscUtils.GetFirstInteractableObjectByTag("TriggerPathMarkerMunitionsStaircase").gameObject, 		MarkerHandler.ObjectiveType.Primary);
					
					EnableServerNode("NameServer-01");
					EnableServerNode("NameServer-02");
					
					ObjectivesScript.AddGoal("DownloadLogs", 					LocalizationGUI.instance.GetLocalizedText("CyprusDownloadLogs"			), 	Objective.Status.Active, 	Objective.Owner.Hacker, 	true, 500, true);
					AddHackerGoalMarker(2, "DownloadLogs", "NameServer-01",    	MarkerHandler.ObjectiveType.Secondary);
					AddHackerGoalMarker(3, "DownloadLogs", "NameServer-02",    	MarkerHandler.ObjectiveType.Secondary);
					
					HackerController.instance.AvailableHealthKit 		= 0;
					HackerController.instance.AvailableAmmo 			= 0;
					HackerController.instance.AvailableBribes 			= 0;
					HackerController.instance.AvailableCleaner 			= 0;
					HackerController.instance.AvailableSocialEngineer 	= 0;
					
					// Only the Bravo and Charlie spawners are spawned here. Alpha waits for the
					// TantalusAlpha trigger. Each spawner gets Spawn then Init.
					foreach (var spawner in AICoordinator.OnMissionEventSpawners())
					{
						var name = spawner.gameObject.name;
						if(name.StartsWith("AISpawnerTantalus Bravo") || name.StartsWith("AISpawnerTantalus Charlie"))
						{
							spawner.Spawn();
							spawner.Init ();
						}
					}
				}
				else
				{
					// This starts a marker chain for slot 1. PathMarkerMunitionsStaircase moves it
					// to the dock staircase, and PathMarkerDockStaircase then moves it to the
					// exfil trigger.
					AddObjectiveMarker(1, "Exfiltrate", 		MiscUtils.GetFirstInteractableObjectByTag("TriggerPathMarkerMunitionsStaircase").gameObject,		MarkerHandler.ObjectiveType.Primary);
					
					foreach (var spawner in AICoordinator.OnMissionEventSpawners())
					{
						var name = spawner.gameObject.name;
						if(name.StartsWith("AISpawnerMercenary"))
						{
							spawner.Spawn();
							spawner.Init ();
						}
					}
					
					// The water heaters are used only by the escape branch's diversion goal, so
					// they are disabled on this path.
					foreach (var item in MiscUtils.GetInteractableObjectByTagName("Waterheater"))
					{
						item.IsDeactivated = true;
					}
					
					if(GlobalStoryDictionary.instance.GetBool("Dead_WenZhi") == false)
						RadioMessageTrigger.PlayRadioMessage("EncounterWen");
					
				}
				MissionIntro.instance.FadeIn();
			}
		}
		
		
		if(GameInfo.GetLevelName() == "Mission09_KBEHQSub")
		{
			if(LocalStoryDictionary.instance.GetBool("KBE_ESCAPE_ACTIVE"))
			{
				// The three reinforcement spawners must exist under these exact names. If one is
				// missing, GameObject.Find returns null and the GetComponent call throws.
				var resl = GameObject.Find("AISpawnerTantalus Reinforcements Lower")  .GetComponent<AISpawnerEnemy>();
				var resm = GameObject.Find("AISpawnerTantalus Reinforcements Middle") .GetComponent<AISpawnerEnemy>();
				var resu = GameObject.Find("AISpawnerTantalus Reinforcements Upper")  .GetComponent<AISpawnerEnemy>();
			
				// Alarms that point at a mercenary reinforcement spawner are retargeted to the
				// Tantalus spawner at the same level (lower, middle or upper). Alarms that point
				// at any other spawner are left as they are.
				foreach (var item in MiscUtils.GetInteractableObjectByType(typeof(AlarmInteractable)))
				{
					var ai = (AlarmInteractable)item;
					if(ai.reinforcementSpawner.gameObject.name == "AISpawnerMercenary Reinforcements Lower")
						ai.reinforcementSpawner = resl;
					else if(ai.reinforcementSpawner.gameObject.name == "AISpawnerMercenary Reinforcements Middle")
						ai.reinforcementSpawner = resm;
					else if(ai.reinforcementSpawner.gameObject.name == "AISpawnerMercenary Reinforcements Upper")
						ai.reinforcementSpawner = resu;
				}
			
				DisableSecurity();
			}
			else
			{
				// Outside the escape branch, every active RadioMessageTrigger object in this scene
				// is deactivated. FindObjectsOfType does not return inactive objects.
				var radios = UnityEngine.Object.FindObjectsOfType<RadioMessageTrigger>();
				foreach (var item in radios)
				{
					item.gameObject.SetActive(false);
				}
				
				if(GlobalStoryDictionary.instance.GetBool("Dead_WenZhi") == true)
					DisableSecurity();
			}
		}
	}
	
	/// <summary>
	/// Turns off player detection on every security camera interactable and sets the level's
	/// DisableAdmin flag. It is called in the escape branch, and otherwise only when the story flag
	/// checked above is true.
	/// </summary>
	private void DisableSecurity()
	{
		foreach (var item in MiscUtils.GetInteractableObjectByType(typeof(SecurityCamInteractable)))
		{
			((SecurityCamInteractable)item).SetCanDetectPlayer(false);
		}
				
		InfoLevel.instance.DisableAdmin = true;
	}
	
	public override void Timer ()
	{
		base.Timer ();
	}
	
	public override void ModemConnectedEvent (string nodeTag)
	{
		// Only this node tag reacts. It sets "HasDatabase", completes the connect goal and reuses
		// marker slot 2 for the download goal on "Srv-Data05".
		if(nodeTag == "SarahPC")
		{
			LocalStoryDictionary.instance.SetVariable("HasDatabase", true);
				
			UpdateGoal("ConnectToDatabase", 		Objective.Status.Completed);
			RemoveGoalMarker(2);
			
			EnableServerNode("Srv-Data05");
			
			ObjectivesScript.AddGoal("DownloadKBEDatabase", 	LocalizationGUI.instance.GetLocalizedText("CyprusDownloadKBEDatabase" 	), 	Objective.Status.Active, 	Objective.Owner.Hacker, 	false, 7500, true);
			AddHackerGoalMarker(2, "DownloadKBEDatabase", "Srv-Data05",    	MarkerHandler.ObjectiveType.Primary);

			// FoundSatelliteCodes makes the mirror check on "HasDatabase", so whichever of the two
			// events comes second calls SpawnEnemies, and only once.
			if(LocalStoryDictionary.instance.GetBool("HasSatelliteCodes"))
			{
				SpawnEnemies();
			}
			
			RadioMessageTrigger.PlayRadioMessage("GotDatabase");
			
			SaveManager.instance.SaveMissionData(false);
		}
	}
	/// <summary>
	/// Each hacked node starts a download whose id is matched in OnFinishedFileTransfer. Nodes with
	/// other tags start nothing.
	/// </summary>
	public override void NodeHackedEvent (NetworkViewIconInfo node)
	{
		if(node.tag == "Srv-Data05")
			StartFileTransfer(8, FileTransferTool.FileTransferType.Downloading, "DatabaseDownload");
		else if(node.tag == "NameServer-01")
			StartFileTransfer(5, FileTransferTool.FileTransferType.Downloading, "LogsDownload01");
		else if(node.tag == "NameServer-02")
			StartFileTransfer(4, FileTransferTool.FileTransferType.Downloading, "LogsDownload02");
			
	}
	
	public override void OnFinishedFileTransfer (FileTransferTool.FileTransferType fileTransferType, string id)
	{
		if(id == "DatabaseDownload")
		{
			DisableServerNode("Srv-Data05");
		
			UpdateGoal("DownloadKBEDatabase", 	Objective.Status.Completed);
			RemoveGoalMarker(2);
			
			// The Exfiltrate goal is active here only if SpawnEnemies ran before this download
			// finished, which created it with the "reach depot" text. In that case the text is
			// replaced and the exit is enabled here. Otherwise SpawnEnemies handles both later
			// through its IsObjectiveCompleted check.
			if(MissionObjectiveManager.instance.IsObjectiveActive("Exfiltrate"))
			{
				UpdateGoal("Exfiltrate", LocalizationGUI.instance.GetLocalizedText("CyprusExfiltrate"));
				MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").IsDeactivated = false;
			}
		}
		else if(id == "LogsDownload01")
		{
			DisableServerNode("NameServer-01");
			RemoveGoalMarker(2);
			// The two log downloads share one flag. The first to finish sets
			// "DownloadedFirstLogs", and the second sees it and completes "DownloadLogs". Example:
			// LogsDownload02 finishes first and sets the flag; LogsDownload01 finishes later and
			// completes the goal. Each download removes only its own marker slot (2 or 3).
			if(LocalStoryDictionary.instance.GetBool("DownloadedFirstLogs"))
			{
				UpdateGoal("DownloadLogs", Objective.Status.Completed);
			}
			else
			{
				LocalStoryDictionary.instance.SetVariable("DownloadedFirstLogs", true);
			}
		}
		else if(id == "LogsDownload02")
		{
			DisableServerNode("NameServer-02");
			RemoveGoalMarker(3);
			if(LocalStoryDictionary.instance.GetBool("DownloadedFirstLogs"))
			{
				UpdateGoal("DownloadLogs", Objective.Status.Completed);
			}
			else
			{
				LocalStoryDictionary.instance.SetVariable("DownloadedFirstLogs", true);
			}
		}
	}
	
	protected override void OnPickedUpObject(PickableIObject picked)
	{
		// Only the first pickup counts. The goal is completed only if AddGoalRetrieveGhostFeed
		// offered it earlier. A feed picked up before that point makes AddGoalRetrieveGhostFeed
		// skip adding the goal. The base handler runs for every pickup.
		if(picked.tag == "GhostFeed" && LocalStoryDictionary.instance.GetBool("HasGhostFeed") == false)
		{
			LocalStoryDictionary.instance.SetVariable("HasGhostFeed", true);
			if(LocalStoryDictionary.instance.GetBool("GoalGhostFeedActive") == true)
			{
				UpdateGoal("RetrieveGhostFeed", Objective.Status.Completed);
				RemoveGoalMarker(4);
			}
		}
		base.OnPickedUpObject(picked);
	}
	
	public void FoundSatelliteCodes(MissionObjectiveTrigger objectiveTrigger)
	{
		// The codes are recorded before the "HasDatabase" check, so a later ModemConnectedEvent
		// sees them and spawns the enemies itself.
		LocalStoryDictionary.instance.SetVariable("HasSatelliteCodes", true);
		
		UpdateGoal("FindSatelliteCodes",    Objective.Status.Completed);
		RemoveGoalMarker(1);

		if(LocalStoryDictionary.instance.GetBool("HasDatabase"))
		{
			SpawnEnemies();
		}
		
		RadioMessageTrigger.PlayRadioMessage("GotSatelliteCodes");
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
		
		SaveManager.instance.SaveMissionData(false);
	}
	
	public void AddGoalRetrieveGhostFeed()
	{
		if(LocalStoryDictionary.instance.GetBool("HasGhostFeed") == false)
		{
			LocalStoryDictionary.instance.SetVariable("GoalGhostFeedActive", true);
			ObjectivesScript.AddGoal("RetrieveGhostFeed", 	LocalizationGUI.instance.GetLocalizedText("CyprusRetrieveGhostFeed" 	), 	Objective.Status.Active, 	Objective.Owner.Agent, 		true, 500, true);
			// Uses marker slot 4, which only OnPickedUpObject clears.
			AddObjectiveMarker(4, "RetrieveGhostFeed",					MiscUtils.GetFirstInteractableObjectByTag("GhostFeed").gameObject, 	MarkerHandler.ObjectiveType.Secondary);
		}
	}
	
	public void ApproachingMainExit(MissionObjectiveTrigger objectiveTrigger)
	{
		// If either item is still missing, nothing happens and the trigger is not removed. Once
		// both are held, marker 3 moves from the approach trigger placed by SpawnEnemies to the
		// level transition.
		if(LocalStoryDictionary.instance.GetBool("HasDatabase") && LocalStoryDictionary.instance.GetBool("HasSatelliteCodes"))
		{
			RadioMessageTrigger.PlayRadioMessage("ApproachingMainExit");
			RemoveGoalMarker(3);
			AddObjectiveMarker(3, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").gameObject, 			MarkerHandler.ObjectiveType.Primary);
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
		
			SaveManager.instance.SaveMissionData(false);
		}
	}
	
	public void TantalusAlpha(MissionObjectiveTrigger objectiveTrigger)
	{
		// Alpha spawns only in the escape branch, but the trigger is removed either way.
		if(LocalStoryDictionary.instance.GetBool("KBE_ESCAPE_ACTIVE"))
		{
			foreach (var spawner in AICoordinator.OnMissionEventSpawners())
			{
				if(spawner.gameObject.name.StartsWith("AISpawnerTantalus Alpha"))
				{
					spawner.Spawn();
					spawner.Init();
				}
			}			
		}
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}
	public void TantalusBravo(MissionObjectiveTrigger objectiveTrigger)
	{
		if(LocalStoryDictionary.instance.GetBool("KBE_ESCAPE_ACTIVE") && !LocalStoryDictionary.instance.GetBool("TantalusBravo_Done"))
		{
			// Clears waitingForConversation on the AIKnowledge of every conversation-bound AI
			// whose bind name starts with "TantalusBravo". The "TantalusBravo_Done" flag keeps
			// this to once per mission.
			var ais = UnityEngine.Object.FindObjectsOfType<AIConversationInfo>().Where(ai => ai.BindName.StartsWith("TantalusBravo")).Select(ai => ai.GetComponent<AIKnowledge>()).ToArray();
			foreach (var ai in ais)
				ai.waitingForConversation = false;
			LocalStoryDictionary.instance.SetVariable("TantalusBravo_Done", true);
		}
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}
	
	public void SubBayGoalUpdate()
	{
		// Completes the sub-bay goal and reuses marker slot 1 for the diversion goal, pointed at
		// the first water heater found.
		UpdateGoal("ReachSubBay", Objective.Status.Completed);
		RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("CreateDiversion",					LocalizationGUI.instance.GetLocalizedText("CyprusCreateDiversion"		), 	Objective.Status.Active, 	Objective.Owner.Agent, 		false, 5000, true);
		AddObjectiveMarker(1, "CreateDiversion", 					MiscUtils.GetFirstInteractableObjectByTag("Waterheater").gameObject, 				MarkerHandler.ObjectiveType.Primary);
	}
	
	public void WaterHeaterRigged(MissionObjectiveTrigger objectiveTrigger)
	{
		// Each rigged heater adds one to the counter. The goal switch needs exactly 3, so it runs
		// once; a fourth rigging would skip it.
		LocalStoryDictionary.instance.SetVariable("WaterheatersRigged", LocalStoryDictionary.instance.GetInt("WaterheatersRigged") + 1);
		
		if(LocalStoryDictionary.instance.GetInt("WaterheatersRigged") == 3)
		{
			LocalStoryDictionary.instance.SetVariable("TantalusDiverted", true);
			UpdateGoal("CreateDiversion", Objective.Status.Completed);
			RemoveGoalMarker(1);
			ObjectivesScript.AddGoal("ReachTheBoat",				LocalizationGUI.instance.GetLocalizedText("CyprusReachTheBoat"		), 	Objective.Status.Active, 	Objective.Owner.Agent, 		false, 5000, true);
			AddObjectiveMarker(1, "ReachTheBoat",					MiscUtils.GetFirstInteractableObjectByTag("TriggerExfil").gameObject, 				MarkerHandler.ObjectiveType.Primary);
			
			// Finds the waypoint controllers of the Alpha and Charlie AIs. Controller i gets the
			// path "WP StandDownTantalus " + (i + 1); with three controllers those are paths 1 to
			// 3. FindObjectsOfType gives no fixed order, so which AI gets which path can vary.
			var wpcs = UnityEngine.Object.FindObjectsOfType<AIConversationInfo>().Where(ai => ai.BindName.StartsWith("TantalusAlpha") || ai.BindName.StartsWith("TantalusCharlie")).Select(ai => ai.GetComponent<WaypointController>()).ToArray();
			Debug.LogError("Tantalus alpha and charlie waypoint controllers: " + wpcs.Length);
			for (int i = 0; i < wpcs.Length; i++)
				wpcs[i].SetNewPatrolPath(FindWaypoint("WP StandDownTantalus " + (i + 1)));

			// Reports an alarming noise at a fixed world position with a radius of 200.
			AICoordinator.instance.ReportNoise(new Vector3(-59, -23.5f, 52), 200, NoiseType.Alarming);
		}
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
	
	public void PathMarkerMunitionsStaircase(MissionObjectiveTrigger objectiveTrigger)
	{
		RemoveGoalMarker(1);
		AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("TriggerPathMarkerDockStaircase").gameObject, MarkerHandler.ObjectiveType.Primary);
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}
	
	public void PathMarkerDockStaircase(MissionObjectiveTrigger objectiveTrigger)
	{
		RemoveGoalMarker(1);
		AddObjectiveMarker(1, "Exfiltrate", MiscUtils.GetFirstInteractableObjectByTag("TriggerExfil").gameObject, MarkerHandler.ObjectiveType.Primary);
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}
	
	/// <summary>
	/// Outside the escape branch, reaching the exfil trigger completes Exfiltrate and exits. In the
	/// escape branch, the exit needs "TantalusDiverted", which only the third rigged water heater
	/// sets. Otherwise the trigger is removed with false and nothing else happens.
	/// </summary>
	public void Exfil(MissionObjectiveTrigger objectiveTrigger)
	{
		if(!LocalStoryDictionary.instance.GetBool("KBE_ESCAPE_ACTIVE"))
		{
			RemoveGoalMarker(1);
			UpdateGoal("Exfiltrate", Objective.Status.Completed);
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
			ExitLevel();
		}
		else if(LocalStoryDictionary.instance.GetBool("TantalusDiverted"))
		{
			RemoveGoalMarker(1);
			UpdateGoal("ReachTheBoat", Objective.Status.Completed);
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
			ExitLevel();
		}
		else
		{
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
		}
	}
	
	/// <summary>
	/// Reopens the downstairs doors and spawns every on-mission-event spawner without filtering by
	/// name, unlike the sub scene. The Exfiltrate text depends on whether the database download has
	/// already completed. The exit transition is enabled only in the completed case.
	/// </summary>
	private void SpawnEnemies()
	{
		foreach (var item in MiscUtils.GetInteractableObjectByTagName("DownstairsDoor"))
		{
			item.IsDeactivated = false;
		}
		
		foreach (var spawner in AICoordinator.OnMissionEventSpawners())
		{
			spawner.Spawn();
			spawner.Init();
		}

		if(MissionObjectiveManager.instance.IsObjectiveCompleted("DownloadKBEDatabase"))
		{
			ObjectivesScript.AddGoal("Exfiltrate", 		LocalizationGUI.instance.GetLocalizedText("CyprusExfiltrate"	), 	Objective.Status.Active, 	Objective.Owner.Agent, false, 3000, true);
			MiscUtils.GetFirstInteractableObjectByTag("LevelTransition").IsDeactivated = false;
		}
		else
		{	
			ObjectivesScript.AddGoal("Exfiltrate", 		LocalizationGUI.instance.GetLocalizedText("CyprusReachDepot"	), 	Objective.Status.Active, 	Objective.Owner.Agent, false, 3000, true);
		}
		
		// Marker slot 3 points at the approach trigger until ApproachingMainExit moves it to the
		// level transition.
		AddObjectiveMarker(3, "Exfiltrate", 			MiscUtils.GetFirstInteractableObjectByTag("TriggerApproachingMainExit").gameObject, 			MarkerHandler.ObjectiveType.Primary);
	}
	
	public override void ExitLevel ()
	{
		// Results are recorded only on the first completion: the achievement chosen by branch,
		// this mission's kills and footprint, and this mission's kills added to the global running
		// totals. Later exits skip all of it.
		if(GlobalStoryDictionary.instance.GetBool("Mission09_Done") == false)
		{
			if(LocalStoryDictionary.instance.GetBool("KBE_ESCAPE_ACTIVE"))
			{
				UnlockAchievement(SteamStatsAndAchievements.Achievement.Disavowed);
				UnlockAchievementClient(SteamStatsAndAchievements.Achievement.Disavowed);
			}
			else
			{
				UnlockAchievement(SteamStatsAndAchievements.Achievement.GoneHome);
				UnlockAchievementClient(SteamStatsAndAchievements.Achievement.GoneHome);
			}
			
			GlobalStoryDictionary.instance.SetVariable("Mission09_Done", 			true);
			GlobalStoryDictionary.instance.SetVariable("MissionKills_Cyprus", 		LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Cyprus", 	FootprintManager.instance.TotalFootprintValue);
			GlobalStoryDictionary.instance.SetVariable("HasGhostFeed", 		LocalStoryDictionary.instance.GetBool("HasGhostFeed"));
			GlobalStoryDictionary.instance.SetVariable("PlayerKills", 				GlobalStoryDictionary.instance.GetInt("PlayerKills") 		+ LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", 			GlobalStoryDictionary.instance.GetInt("PlayerFootprint") 	+ FootprintManager.instance.TotalFootprintValue);
			GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", 				GlobalStoryDictionary.instance.GetInt("KatyaPTSD") 			+ LocalStoryDictionary.instance.GetInt("MissionKills"));
		}
		
		// Integer percentage, truncated. Example: 3 of 8 intel gives 300 / 8 = 37. It is stored
		// only if higher than the best so far, and this check runs on every exit.
		int intelPercent = ((FootprintManager.instance.IntelObtained * 100) / InfoLevel.instance.CollectibleIntelCount);
		if(intelPercent > GlobalStoryDictionary.instance.GetInt("Mission09_Intel"))
			GlobalStoryDictionary.instance.SetVariable("Mission09_Intel", intelPercent);
		
		base.ExitLevel ();
	}
}
