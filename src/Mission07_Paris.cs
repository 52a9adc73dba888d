/*
 * Runs one mission's story: it sets up the level from a global branch flag and from whether a save
 * is being loaded, then moves a chain of objectives forward as conversation, trigger and modem
 * events call its public methods. Progress is kept as named flags in the local story dictionary.
 * Timer polls those flags to play a radio message and to autosave once, and the trigger handlers
 * check them to decide how to release their trigger. Marker slot 1 holds the current primary goal,
 * and slots 2 and 3 hold the two side checks. ExitLevel writes achievements and totals to the
 * global dictionary once, and keeps the best intel percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Mission07_Paris : ObjectivesStory
{
	/// <summary>
	/// Cached in StartLevel so that AddVanGoal can turn the pickup back on, so StartLevel has to
	/// run before AddVanGoal.
	/// </summary>
	private GameObject semtexPickup;

	public Mission07_Paris()
		: base()
	{
	}


	public override void StartLevel()
	{
		base.StartLevel();
		// This lookup runs on every start, fresh or loaded, so the field is always set before any
		// handler uses it.
		this.semtexPickup = MiscUtils.GetFirstInteractableObjectByTag("SemtexPickup").gameObject;
		// On a fresh start the flag is false, so the pickup begins inactive. When a save made
		// after AddVanGoal is loaded, the flag is true and the pickup is left active.
		if (!LocalStoryDictionary.instance.GetBool("SemtexObjectiveActive"))
		{
			this.semtexPickup.GetComponent<SemtexIObject>().SetActive(false);
		}
		// Spawns, side goals, the wardrobe lock and the insertion radio message happen only on a
		// fresh start, never when loading a save.
		if (!MissionFlowManager.IsLoadingFromSave)
		{
			if (GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE"))
			{
				// On the high-profile branch Grishin is despawned and only on-event spawners whose
				// bind name starts with SecurityGuard are used. The other branch uses the
				// Mercenary spawners instead. Each spawner is spawned before it is initialised.
				ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").Despawn();
				AISpawnerEnemy[] spawners = AICoordinator.OnMissionEventSpawners();
				for (int i = 0; i < spawners.Length; i++)
				{
					AISpawnerEnemy spawner = spawners[i];
					if (spawner.bindName.StartsWith("SecurityGuard"))
					{
						spawner.Spawn();
						spawner.Init();
					}
				}
			}
			else
			{
				AISpawnerEnemy[] spawners = AICoordinator.OnMissionEventSpawners();
				for (int j = 0; j < spawners.Length; j++)
				{
					AISpawnerEnemy spawner = spawners[j];
					if (spawner.bindName.StartsWith("Mercenary"))
					{
						spawner.Spawn();
						spawner.Init();
					}
				}
			}
			// The wardrobe stays locked until EnableWardrobe has run twice.
			MiscUtils.GetFirstInteractableObjectByTag("DevTempleWardrobe").IsDeactivated = true;
			// The two side goals use marker slots 2 and 3. The completion methods and the failure
			// paths remove markers by these same numbers.
			ObjectivesScript.AddGoal("CheckSurveillanceTeam", LocalizationGUI.instance.GetLocalizedText("ParisCheckSurveillanceTeam"), Objective.Status.Active, Objective.Owner.Agent, true, 2500, true);
			this.AddObjectiveMarker(2, "CheckSurveillanceTeam", ConversationBindNames.Instance.GetParticipantFromBindName("FelicienRicard").GameObject, MarkerHandler.ObjectiveType.Secondary);
			ObjectivesScript.AddGoal("CheckExtractionTeam", LocalizationGUI.instance.GetLocalizedText("ParisCheckExtractionTeam"), Objective.Status.Active, Objective.Owner.Agent, true, 2500, true);
			this.AddObjectiveMarker(3, "CheckExtractionTeam", ConversationBindNames.Instance.GetParticipantFromBindName("FredericBusson").GameObject, MarkerHandler.ObjectiveType.Secondary);
			RadioMessageTrigger.PlayRadioMessage("Insertion");
		}
		else
		{
			// On a load after the attack, the cameras are switched off again to match what
			// TantalusAttack did before the save.
			if (LocalStoryDictionary.instance.GetBool("TantalusAttacked"))
			{
				List<InteractableObject> securityCams = MiscUtils.GetInteractableObjectByType(typeof(SecurityCamInteractable));
				for (int k = 0; k < securityCams.Count; k++)
				{
					(securityCams[k] as SecurityCamInteractable).SetCanDetectPlayer(false);
				}
			}
		}
		// Alarm wiring and the admin flag are redone on every start, loaded or not, because this
		// branch sits outside the save check.
		if (GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE"))
		{
			GameObject reinforcementsObject = GameObject.Find("AISpawnerFrenchPolice Reinforcements");
			AISpawnerEnemy reinforcementSpawner = reinforcementsObject.GetComponent<AISpawnerEnemy>();
			List<InteractableObject> alarms = MiscUtils.GetInteractableObjectByType(typeof(AlarmInteractable));
			for (int l = 0; l < alarms.Count; l++)
			{
				(alarms[l] as AlarmInteractable).reinforcementSpawner = reinforcementSpawner;
			}
			InfoLevel.instance.DisableAdmin = true;
		}
	}


	public override void Timer()
	{
		base.Timer();
		// Fires only once both side checks are flagged and while SupportTeamsChecked_Played is
		// still false.
		if (!LocalStoryDictionary.instance.GetBool("SupportTeamsChecked_Played") && LocalStoryDictionary.instance.GetBool("CheckedSurveillanceTeam") && LocalStoryDictionary.instance.GetBool("CheckedExtractionTeam"))
		{
			RadioMessageTrigger.PlayRadioMessage("SupportTeamsChecked");
		}
		if (LocalStoryDictionary.instance.GetBool("TantalusAttack_Played") && !LocalStoryDictionary.instance.GetBool("AutosavedAfterAttack"))
		{
			// The flag is set before saving, so the saved data already carries it and a reload
			// won't autosave a second time.
			LocalStoryDictionary.instance.SetVariable("AutosavedAfterAttack", true);
			SaveManager.instance.SaveMissionData(false);
		}
	}


	public override void ModemConnectedEvent(string nodeTag)
	{
		// Only on the high-profile branch does the first modem connection to PC_Boss start the
		// attack conversation. The flag blocks any repeat.
		if (nodeTag == "PC_Boss" && !LocalStoryDictionary.instance.GetBool("ConnectedToGrishinLaptop") && GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE"))
		{
			LocalStoryDictionary.instance.SetVariable("ConnectedToGrishinLaptop", true);
			GameObject.Find("ConversationTrigger TantalusAttack").GetComponent<ConversationSceneTrigger>().TriggerConversation();
		}
	}


	public override void OnAIDied(GameObject sender)
	{
		base.OnAIDied(sender);
		// Killing Grishin ends the run through the mission-done screen with reason KilledVIP.
		// DelayedReloadGame is subscribed first, so it runs when that screen finishes.
		if (sender.GetComponent<AIConversationInfo>().BindName == "Grishin")
		{
			MissionDoneScreenManager.instance.ScreenHasFinished += new MissionDoneScreenManager.ScreenHasFinishedHandler(this.DelayedReloadGame);
			MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KilledVIP);
		}
	}


	public void CheckedSurveillanceTeam()
	{
		// Sets one of the two flags that Timer needs for the support-teams radio message.
		LocalStoryDictionary.instance.SetVariable("CheckedSurveillanceTeam", true);
		this.UpdateGoal("CheckSurveillanceTeam", Objective.Status.Completed);
		this.RemoveGoalMarker(2);
	}


	public void CheckedExtractionTeam()
	{
		LocalStoryDictionary.instance.SetVariable("CheckedExtractionTeam", true);
		this.UpdateGoal("CheckExtractionTeam", Objective.Status.Completed);
		this.RemoveGoalMarker(3);
	}


	public void AddMainGoal()
	{
		// The flag guard means repeat calls do nothing, so the goal, the marker and the save
		// happen only once.
		if (!LocalStoryDictionary.instance.GetBool("MainGoalAdded"))
		{
			LocalStoryDictionary.instance.SetVariable("MainGoalAdded", true);
			ObjectivesScript.AddGoal("FindGrishinsSafehouse", LocalizationGUI.instance.GetLocalizedText("ParisFindGrishinsSafehouse"), Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);
			// The marker points at the PC_Boss object, the same tag that ModemConnectedEvent and
			// SafehouseDesk use.
			this.AddObjectiveMarker(1, "FindGrishinsSafehouse", MiscUtils.GetFirstInteractableObjectByTag("PC_Boss").gameObject, MarkerHandler.ObjectiveType.Primary);
			SaveManager.instance.SaveMissionData(false);
		}
	}


	public void AddGoalConfrontGrishin()
	{
		// Swaps FindGrishinsSafehouse for ConfrontGrishin in marker slot 1, which now tracks
		// Grishin's own GameObject.
		this.UpdateGoal("FindGrishinsSafehouse", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("ConfrontGrishin", LocalizationGUI.instance.GetLocalizedText("ParisConfrontGrishin"), Objective.Status.Active, Objective.Owner.Agent, false, 10000, true);
		this.AddObjectiveMarker(1, "ConfrontGrishin", ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").GameObject, MarkerHandler.ObjectiveType.Primary);
	}


	public void CompleteGoalConfrontGrishin()
	{
		this.UpdateGoal("ConfrontGrishin", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		// Any side check not yet done is marked failed before the level exits.
		if (!LocalStoryDictionary.instance.GetBool("CheckedSurveillanceTeam"))
		{
			this.UpdateGoal("CheckSurveillanceTeam", Objective.Status.Failed);
			this.RemoveGoalMarker(2);
		}
		if (!LocalStoryDictionary.instance.GetBool("CheckedExtractionTeam"))
		{
			this.UpdateGoal("CheckExtractionTeam", Objective.Status.Failed);
			this.RemoveGoalMarker(3);
		}
		this.ExitLevel();
	}


	public void SafehouseDesk(MissionObjectiveTrigger objectiveTrigger)
	{
		// Only the high-profile branch changes goals here, moving from finding the safehouse to
		// connecting to the PC. In both branches the trigger is released with true.
		if (GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE"))
		{
			RadioMessageTrigger.PlayRadioMessage("SafehouseDesk");
			this.UpdateGoal("FindGrishinsSafehouse", Objective.Status.Completed);
			this.RemoveGoalMarker(1);
			ObjectivesScript.AddGoal("ConnectToGrishinsPC", LocalizationGUI.instance.GetLocalizedText("ParisConnectToGrishinsPC"), Objective.Status.Active, Objective.Owner.Agent, false, 3000, true);
			this.AddObjectiveMarker(1, "ConnectToGrishinsPC", MiscUtils.GetFirstInteractableObjectByTag("PC_Boss").gameObject, MarkerHandler.ObjectiveType.Primary);
		}
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}


	public void TantalusAttack()
	{
		// The extraction team is moved to its death waypoints before the kill pass below, so the
		// bodies fall there.
		this.TeleportCharacterToWaypoint("FredericBusson", "WP Dead_Extraction_Team 90", false, true);
		this.TeleportCharacterToWaypoint("MercenaryFrench01", "WP Dead_Extraction_Team 91", false, true);
		this.TeleportCharacterToWaypoint("MercenaryFrench02", "WP Dead_Extraction_Team 92", false, true);
		this.TeleportCharacterToWaypoint("MercenaryFrench03", "WP Dead_Extraction_Team 93", false, true);
		AIHealth[] healths = UnityEngine.Object.FindObjectsOfType<AIHealth>();
		foreach (AIHealth health in healths)
		{
			// Only conscious agents are killed. Anyone already down is skipped, so they don't get
			// a second steampipe kill or ragdoll.
			if (health.IsConscious())
			{
				string bindName = health.gameObject.GetComponent<AIConversationInfo>().BindName;
				if (bindName == "FelicienRicard" || bindName == "GhislaineMelanson" || bindName == "FredericBusson" || bindName == "MercenaryFrench01" || bindName == "MercenaryFrench02" || bindName == "MercenaryFrench03" || bindName.StartsWith("SecurityGuard"))
				{
					health.KilledFromMissionScript(IncapacitationType.Steampipe);
					health.ActivateRagdoll();
					// Each body is added to the coordinator's investigatedDeadBodies list, and its
					// floor zone is reassigned when it has a FloorZoneActor.
					AICoordinator.instance.investigatedDeadBodies.Add(health.gameObject);
					FloorZoneActor floorZoneActor = health.gameObject.GetComponent<FloorZoneActor>();
					if (floorZoneActor)
					{
						floorZoneActor.AssignClosestZone();
					}
				}
			}
		}
		List<InteractableObject> securityCams = MiscUtils.GetInteractableObjectByType(typeof(SecurityCamInteractable));
		for (int j = 0; j < securityCams.Count; j++)
		{
			(securityCams[j] as SecurityCamInteractable).SetCanDetectPlayer(false);
		}
		DoorSecurity doorSecurity = MiscUtils.GetFirstInteractableObjectByTag("SewerEntranceDoor").GetComponent<DoorSecurity>();
		// Only the DoorSecurity component is null-checked, not the tagged object it comes from.
		if (doorSecurity != null)
		{
			doorSecurity.SwitchDoorSecurityState();
			doorSecurity.TriggerAction(false);
		}
		AISpawnerEnemy[] spawners = AICoordinator.OnMissionEventSpawners();
		for (int k = 0; k < spawners.Length; k++)
		{
			AISpawnerEnemy spawner = spawners[k];
			if (spawner.bindName == "Tantalus")
			{
				spawner.Spawn();
				spawner.Init();
			}
		}
		// This flag makes StartLevel switch the cameras off again on a load, and it lets the
		// escape-path handlers move the Regroup marker.
		LocalStoryDictionary.instance.SetVariable("TantalusAttacked", true);
		if (!LocalStoryDictionary.instance.GetBool("CheckedSurveillanceTeam"))
		{
			this.UpdateGoal("CheckSurveillanceTeam", Objective.Status.Failed);
			this.RemoveGoalMarker(2);
		}
		if (!LocalStoryDictionary.instance.GetBool("CheckedExtractionTeam"))
		{
			this.UpdateGoal("CheckExtractionTeam", Objective.Status.Failed);
			this.RemoveGoalMarker(3);
		}
		// The attack ends the PC goal and starts Regroup, whose marker leads first to
		// TriggerEscapePathMarker01.
		this.UpdateGoal("ConnectToGrishinsPC", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("Regroup", LocalizationGUI.instance.GetLocalizedText("ParisRegroup"), Objective.Status.Active, Objective.Owner.Agent, false, 3000, true);
		this.AddObjectiveMarker(1, "Regroup", MiscUtils.GetFirstInteractableObjectByTag("TriggerEscapePathMarker01").gameObject, MarkerHandler.ObjectiveType.Primary);
	}


	public void EscapePathMarker01(MissionObjectiveTrigger objectiveTrigger)
	{
		// The marker moves on only after the attack and before the semtex goal exists. Then it
		// goes from marker 01 to marker 02 and on to the Alnevan conversation trigger. The trigger
		// is released with true when the marker moves and with false otherwise.
		if (LocalStoryDictionary.instance.GetBool("TantalusAttacked") && !LocalStoryDictionary.instance.GetBool("SemtexObjectiveActive"))
		{
			this.RemoveGoalMarker(1);
			this.AddObjectiveMarker(1, "Regroup", MiscUtils.GetFirstInteractableObjectByTag("TriggerEscapePathMarker02").gameObject, MarkerHandler.ObjectiveType.Primary);
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
		}
		else
		{
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
		}
	}


	public void EscapePathMarker02(MissionObjectiveTrigger objectiveTrigger)
	{
		// Same rule as EscapePathMarker01: this step moves the Regroup marker to the Alnevan
		// conversation trigger.
		if (LocalStoryDictionary.instance.GetBool("TantalusAttacked") && !LocalStoryDictionary.instance.GetBool("SemtexObjectiveActive"))
		{
			this.RemoveGoalMarker(1);
			this.AddObjectiveMarker(1, "Regroup", GameObject.Find("ConversationTrigger Alnevan"), MarkerHandler.ObjectiveType.Primary);
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
		}
		else
		{
			MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
		}
	}


	public void KatyaTakeCover()
	{
		// Only the master client sends its own avatar into cover.
		if (PhotonNetwork.isMasterClient)
		{
			GameInfoHelper.GetMyAvatar().GetComponent<AgentCoverController>().EnterCover();
		}
	}


	public void AddVanGoal()
	{
		// The semtex flag is set along with the pickup. That stops the escape-path handlers from
		// moving the marker, and it keeps the pickup active when a save is loaded.
		this.semtexPickup.GetComponent<SemtexIObject>().SetActive(true);
		LocalStoryDictionary.instance.SetVariable("SemtexObjectiveActive", true);
		this.UpdateGoal("Regroup", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("RetrieveExplosives", LocalizationGUI.instance.GetLocalizedText("ParisRetrieveExplosives"), Objective.Status.Active, Objective.Owner.Agent, false, 2000, true);
		this.AddObjectiveMarker(1, "RetrieveExplosives", MiscUtils.GetFirstInteractableObjectByTag("SemtexPickup").gameObject, MarkerHandler.ObjectiveType.Primary);
		SaveManager.instance.SaveMissionData(false);
	}


	public void ExplosivesRetrieved(MissionObjectiveTrigger objectiveTrigger)
	{
		// ExfilAvailable is set before the Escape goal points at the EndMission conversation
		// trigger, and the mission is then saved.
		LocalStoryDictionary.instance.SetVariable("ExfilAvailable", true);
		this.UpdateGoal("RetrieveExplosives", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		ObjectivesScript.AddGoal("Escape", LocalizationGUI.instance.GetLocalizedText("ParisEscape"), Objective.Status.Active, Objective.Owner.Agent, false, 2000, true);
		this.AddObjectiveMarker(1, "Escape", GameObject.Find("ConversationTrigger EndMission"), MarkerHandler.ObjectiveType.Primary);
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
		SaveManager.instance.SaveMissionData(false);
	}


	public void VanBlowUp()
	{
		// Finds the first HackerVanDestroyable in the scene and calls its destroy method.
		UnityEngine.Object.FindObjectOfType<HackerVanDestroyable>().BlowThatFuckerUp();
	}


	public void KatyaExitStageLeft()
	{
		// Sends the local avatar along the navmesh to the cutscene waypoint. There is no
		// master-client check, unlike KatyaTakeCover.
		GameInfoHelper.GetMyAvatar().GetComponent<AgentLocomotionController>().NavmeshMoveTo(this.FindWaypoint("WP EscapeCutsceneDestinationKatya 1").transform.position);
	}


	public void EndMission()
	{
		this.UpdateGoal("Escape", Objective.Status.Completed);
		this.RemoveGoalMarker(1);
		this.ExitLevel();
	}


	public void EnableWardrobe(MissionObjectiveTrigger objectiveTrigger)
	{
		// Needs two calls. The first only sets WardrobePrimed, and the second unlocks the wardrobe
		// that StartLevel locked. Both calls release the trigger with false.
		if (LocalStoryDictionary.instance.GetBool("WardrobePrimed"))
		{
			InteractableObject wardrobe = MiscUtils.GetFirstInteractableObjectByTag("DevTempleWardrobe");
			wardrobe.IsDeactivated = false;
		}
		else
		{
			LocalStoryDictionary.instance.SetVariable("WardrobePrimed", true);
		}
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}


	public override void ExitLevel()
	{
		// Guarded by Mission07_Done, so a second exit doesn't grant achievements again or add
		// kills and footprint to the totals twice.
		if (!GlobalStoryDictionary.instance.GetBool("Mission07_Done"))
		{
			if (GlobalStoryDictionary.instance.GetBool("BRANCH_HIGH_PROFILE"))
			{
				base.UnlockAchievement(SteamStatsAndAchievements.Achievement.Disavowed);
				this.UnlockAchievementClient(SteamStatsAndAchievements.Achievement.Disavowed);
			}
			else
			{
				base.UnlockAchievement(SteamStatsAndAchievements.Achievement.SafeHouse);
				this.UnlockAchievementClient(SteamStatsAndAchievements.Achievement.SafeHouse);
			}
			GlobalStoryDictionary.instance.SetVariable("Mission07_Done", true);
			GlobalStoryDictionary.instance.SetVariable("MissionKills_Paris", LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Paris", FootprintManager.instance.TotalFootprintValue);
			// Totals add up across missions. For example, PlayerKills 10 with MissionKills 3
			// becomes 13, and KatyaPTSD rises by the same 3.
			GlobalStoryDictionary.instance.SetVariable("PlayerKills", GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
			GlobalStoryDictionary.instance.SetVariable("PlayerFootprint", GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);
			GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
		}
		// Integer arithmetic truncates the result, so 7 of 9 intel gives 700 / 9 = 77.
		int intelPercent = FootprintManager.instance.IntelObtained * 100 / InfoLevel.instance.CollectibleIntelCount;
		// Only a higher percentage replaces the stored one, so Mission07_Intel keeps the best run.
		if (intelPercent > GlobalStoryDictionary.instance.GetInt("Mission07_Intel"))
		{
			GlobalStoryDictionary.instance.SetVariable("Mission07_Intel", intelPercent);
		}
		base.ExitLevel();
	}
}
