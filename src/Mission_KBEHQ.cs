/*
 * Stages a headquarters hub level and its sub-level from story flags, then drives the goals and
 * side missions played there. On start it picks a post-mission state by checking finished-mission
 * flags from newest to oldest. For that state it places characters, moves the player to a
 * debriefing spot, and starts or skips a conversation. It then adds talk goals with numbered
 * markers, and Timer completes those goals later once the matching conversations have played. The
 * public callbacks serve two side missions, phone bugging and server repair. Progress for both is
 * shared through the local and global story dictionaries, and each step saves mission data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One story script serves both the hub and its sub-level. StartLevel chooses the branch by
/// comparing the current level name, and any other level name only gets the base setup.
/// </summary>
public class Mission_KBEHQ : ObjectivesStory
{
	// sidemission post-it note
	private GameObject postitSubBayDoorCode;

    private BriefingProjectorController briefingProjectorController;

	/// <summary>
	/// Only the non-client side stages the level. The hub branch takes exactly one mission state:
	/// with both Mission03_Done and Mission05_Done set, only the Mission05 branch runs, because the
	/// checks run newest first and stop at the first true flag.
	/// </summary>
	public override void StartLevel()
	{
        // Returning here also skips base.StartLevel, so on clients neither this staging nor the
        // base setup runs from this method.
        if (GameInfo.isClient)
        {
            return;
        }

		// KBEHQ //////////////////////////////////////////////////////////////////
		if ( GameInfo.GetLevelName() == "KBEHQ" )
		{
			// Both levels turn off the equipment hotbar and the tag caster on the agent camera
			// before any story staging.
			AgentHUDManager.instance.DisableEquipmentHotbar();
			GameInfoHelper.GetAgentCamera().GetComponent<SpyTagCaster>().SetCasterActive(false);

			// sidemissions
		    if (!LocalStoryDictionary.instance.GetBool("FixTheServersActive"))
			{
				// When the server side mission is already active, this lookup is skipped and the
				// note stays as it is in the scene; the field then stays unassigned for this load.
				postitSubBayDoorCode = MiscUtils.GetFirstInteractableObjectByTag("SubBayDoorPostIt").gameObject;
				postitSubBayDoorCode.SetActive(false);
			}

			// turn off phone tapping switches
			if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
			{
				// Only a fresh start or a level transition turns the three switches off here. Any
				// other kind of save load leaves them in whatever state the load produced.
				// BeginBuggingSidemission turns them back on.
				MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchJosiah").IsDeactivated = true;
				MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchSarah").IsDeactivated = true;
				MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchRadko").IsDeactivated = true;
			}

			// Each mission branch first sets the dialogue folder, then splits three ways. A fresh
			// start or transition gets full staging. A save reload whose debriefing has neither
			// played nor been skipped only restarts the conversation. Any other reload only places
			// one character at an idle waypoint.
			if ( GlobalStoryDictionary.instance.GetBool("Mission07_Done") )  // Mission 07
			{
				// The folder chosen here also decides below which text the Daniel goal gets, or
				// whether it is added at all.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission09;

                // The same test guards every staging block in this method. IsLoadingFromSave alone
                // would also block level transitions, so transitions are let through explicitly
                // and get the same staging as a fresh start.
                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    TeleportCharacterToWaypoint("Josiah", "WP InterrogationJosiah 1", false, true);
                    TeleportCharacterToWaypoint("Grishin", "WP InterrogationGrishin 1", false, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", false, true);
                    TeleportCharacterToWaypoint("Alnevan", "WP AlnevanDepotStaircase 1", false, true);
                    TeleportCharacterToWaypoint("Daniel", "WP DanielLeaning 1", false, true);
                    // All doors with this tag are deactivated for this state, however many there
                    // are. The loop does nothing if the tag matches none.
                    List<InteractableObject> depotDoors = MiscUtils.GetInteractableObjectByTagName("DepotDoors");
                    for (int i = 0; i < depotDoors.Count; i++)
                    {
                        depotDoors[i].IsDeactivated = true;
                    }
                    List<InteractableObject> interrogationRoomDoors = MiscUtils.GetInteractableObjectByTagName("InterrogationRoomDoor");
                    for (int i = 0; i < interrogationRoomDoors.Count; i++)
                    {
                        interrogationRoomDoors[i].IsDeactivated = true;
                    }
                    // The scene must contain an object with this exact name that has a
                    // ConversationSceneTrigger. GameObject.Find returns null when nothing matches,
                    // and the chained GetComponent call would then throw.
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M09").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    // The avatar is placed on the trigger's player marker, copying both position
                    // and rotation, before the conversation starts, so the scene opens from that
                    // spot.
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    // When the debriefing is skipped, the intro fade runs instead of the
                    // conversation. Exactly one of the two starts the visible part of the level.
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if (!LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                {
                    // On this reload path the player is not repositioned. Only the conversation is
                    // restarted, because the Debriefing_Played flag is still false.
                    GameObject.Find("ConversationTrigger Debriefing M09").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    // Reached on a reload after the debriefing has played, or whenever debriefings
                    // are skipped.
                    TeleportCharacterToWaypoint("Alnevan", "WP AlnevanDepotStaircase 1", false, true);
                }
			}

			else if ( GlobalStoryDictionary.instance.GetBool("Mission05_Done") )  // Mission 05
			{
				// Same three-way split as the other branches, with this state's own waypoints and
				// debriefing trigger.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission07;

                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    // player footprint influences story branch
                    if (GlobalStoryDictionary.instance.GetInt("PlayerFootprint") >= 1500)
                    {
                        // This is a one-way switch: a footprint of 1500 sets the branch flag,
                        // while 1499 leaves it untouched. Nothing here ever sets it back to false.
                        GlobalStoryDictionary.instance.SetVariable("BRANCH_HIGH_PROFILE", true);
                    }

                    TeleportCharacterToWaypoint("Alnevan", "WP JosiahsOfficeAlnevan 1", false, true);
                    TeleportCharacterToWaypoint("Josiah", "WP JosiahDeskStanding 1", false, true);
                    TeleportCharacterToWaypoint("Sarah", "WP JosiahsOfficeSarah 1", false, true);
                    TeleportCharacterToWaypoint("Daniel", "WP DanielCouch 1", true, true);
                    TeleportCharacterToWaypoint("Radko", "WP RadkoCrate 1", true, true);
                    TeleportCharacterToWaypoint("Reinhardt", "WP Reinhardt Lean 1", true, true);
                    TeleportCharacterToWaypoint("DamienFowler", "WP DamienFowler Workstation 1", true, true);
                    TeleportCharacterToWaypoint("LindaDostal", "WP LindaDostal 1", true, true);
                    TeleportCharacterToWaypoint("ManuelChavez", "WP Murderboard 1", true, true);
                    TeleportCharacterToWaypoint("NadeszhdaKatina", "WP NadeszhdaKatina 1", true, true);
                    TeleportCharacterToWaypoint("OlegZaretsky", "WP OlegZaretsky Workstation 1", true, true);
                    TeleportCharacterToWaypoint("PaulStevens", "WP PaulStevens Workstation 1", true, true);
                    TeleportCharacterToWaypoint("VladimirPopovich", "WP RecRoomCouchRight 1", true, true);
                    TeleportCharacterToWaypoint("YelenaIvanova", "WP DepotShelves 1", true, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", true, true);
                    // The trigger name selects this state's debriefing. The following avatar
                    // placement and skip check repeat the pattern used in every branch.
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M07").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if (!LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                {
                    GameObject.Find("ConversationTrigger Debriefing M07").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP AlnevanStanding 1", true, true);
                }
			}

			else if ( GlobalStoryDictionary.instance.GetBool("Mission03_Done") )  // Mission 03
			{
				// Besides the usual staging, this state also recovers a save made after the server
				// repair finished in the sub-level.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission05;

                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP JosiahsOfficeAlnevan 1", false, true);
                    TeleportCharacterToWaypoint("Josiah", "WP JosiahDeskStanding 1", false, true);
                    TeleportCharacterToWaypoint("Sarah", "WP JosiahsOfficeSarah 1", false, true);
                    TeleportCharacterToWaypoint("Daniel", "WP JosiahsOfficeDaniel 1", true, true);
                    TeleportCharacterToWaypoint("Radko", "WP RadkoDesk 1", true, true);
                    TeleportCharacterToWaypoint("Reinhardt", "WP Reinhardt Lean 1", true, true);
                    TeleportCharacterToWaypoint("DamienFowler", "WP RecRoomCouchLeft 1", true, true);
                    TeleportCharacterToWaypoint("LindaDostal", "WP LindaDostal 1", true, true);
                    TeleportCharacterToWaypoint("ManuelChavez", "WP DepotShelves 1", true, true);
                    TeleportCharacterToWaypoint("NadeszhdaKatina", "WP NadeszhdaKatina 1", true, true);
                    TeleportCharacterToWaypoint("OlegZaretsky", "WP OlegZaretsky Workstation 1", true, true);
                    TeleportCharacterToWaypoint("PaulStevens", "WP RecRoomCouchRight 1", true, true);
                    TeleportCharacterToWaypoint("VladimirPopovich", "WP VladimirPopovich 1", true, true);
                    TeleportCharacterToWaypoint("YelenaIvanova", "WP CommCentreRailingLean 1", true, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", true, true);
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M05").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if (!LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                {
                    GameObject.Find("ConversationTrigger Debriefing M05").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan 1", true, true);
                }

				// reloading a post-Katya's cell game
				if ( MissionFlowManager.IsLoadingFromSave && GlobalStoryDictionary.instance.GetBool("FixedHQServers") && !LocalStoryDictionary.instance.GetBool("GotObjectiveReturnToSarah") )
				{
					// This recovery runs for any save reload in this state once the servers are
					// fixed but the return goal has not been given. Setting the flag first, and
					// saving at the end, keeps it from running again on later reloads.
					LocalStoryDictionary.instance.SetVariable("GotObjectiveReturnToSarah", true);
	
					// update Fix the Servers goal to completed
					UpdateGoal("FixTheServers", Objective.Status.Completed);
					
					// show the Return to Sarah goal
					ObjectivesScript.AddGoal("ReturnToSarah", LocalizationGUI.instance.GetLocalizedText("HQReturnToSarah"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
					// Marker id 10 is the same id the server side mission uses.
					// ActivateServerGenerator and CompleteServerSidemission remove it by that
					// number.
					AddObjectiveMarker(10, "ReturnToSarah", ConversationBindNames.Instance.GetParticipantFromBindName("Sarah").GameObject, MarkerHandler.ObjectiveType.Secondary);
					
					// move player outside the server room
					GameObject avatar = GameInfoHelper.GetMyAvatar();
					// The player is put at the sub-level exit waypoint. Both position and rotation
					// are read from the same waypoint name.
					avatar.transform.position = FindWaypoint("WP KBEHQSubExit 1").transform.position;
					avatar.transform.rotation = FindWaypoint("WP KBEHQSubExit 1").transform.rotation;
					
					// enable Katya Cell Game exit
					OpenSubBayDoors();
					
					// This save stores the recovery flag and the new goal, so the next load
					// follows the normal path.
					SaveManager.instance.SaveMissionData(false);
				}
			}

			else if ( GlobalStoryDictionary.instance.GetBool("Mission02_Done") )  // Mission 2
			{
				// In this state one character is despawned instead of teleported, so that
				// character is absent during the debriefing.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission03;

                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP JosiahsOfficeAlnevan 1", false, true);
                    TeleportCharacterToWaypoint("Josiah", "WP JosiahDeskStanding 1", false, true);
                    TeleportCharacterToWaypoint("Sarah", "WP JosiahsOfficeSarah 1", false, true);
                    TeleportCharacterToWaypoint("Daniel", "WP RecRoomCouchRight 1", true, true);
                    TeleportCharacterToWaypoint("Radko", "WP RadkoTools 1", true, true);
                    TeleportCharacterToWaypoint("Reinhardt", "WP RecRoomCoffeeB 1", true, true);
                    TeleportCharacterToWaypoint("DamienFowler", "WP DamienFowler Workstation 1", true, true);
                    TeleportCharacterToWaypoint("LindaDostal", "WP LindaDostal 1", true, true);
                    TeleportCharacterToWaypoint("ManuelChavez", "WP Murderboard 1", true, true);
                    TeleportCharacterToWaypoint("NadeszhdaKatina", "WP NadeszhdaKatina 1", true, true);
                    TeleportCharacterToWaypoint("OlegZaretsky", "WP OlegZaretsky Workstation 1", true, true);
                    TeleportCharacterToWaypoint("PaulStevens", "WP PaulStevens Workstation 1", true, true);
                    // Vladimir Popovich despawns
                    ConversationBindNames.Instance.GetParticipantFromBindName("VladimirPopovich").Despawn();
                    TeleportCharacterToWaypoint("YelenaIvanova", "WP RecRoomCoffeeA 1", true, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", true, true);
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M03").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if (!LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                {
                    GameObject.Find("ConversationTrigger Debriefing M03").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan 1", true, true);
                }
			}

			else if ( GlobalStoryDictionary.instance.GetBool("Mission01_Done") )  // Mission 1
			{
				// This branch runs when only the first mission is done; it keeps the usual
				// three-way split.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission02;
				
                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP JosiahsOfficeAlnevan 1", false, true);
                    TeleportCharacterToWaypoint("Josiah", "WP JosiahDeskStanding 1", false, true);
                    TeleportCharacterToWaypoint("Sarah", "WP JosiahsOfficeSarah 1", false, true);
                    TeleportCharacterToWaypoint("Daniel", "WP DanielLeaning 1", true, true);
                    TeleportCharacterToWaypoint("Radko", "WP RadkoCrate 1", true, true);
                    TeleportCharacterToWaypoint("Reinhardt", "WP Reinhardt Lean 1", true, true);
                    TeleportCharacterToWaypoint("DamienFowler", "WP DamienFowler Workstation 1", true, true);
                    TeleportCharacterToWaypoint("LindaDostal", "WP LindaDostal 1", true, true);
                    TeleportCharacterToWaypoint("ManuelChavez", "WP RecRoomCouchRight 1", true, true);
                    TeleportCharacterToWaypoint("NadeszhdaKatina", "WP NadeszhdaKatina 1", true, true);
                    TeleportCharacterToWaypoint("OlegZaretsky", "WP OlegZaretsky Workstation 1", true, true);
                    TeleportCharacterToWaypoint("PaulStevens", "WP PaulStevens Workstation 1", true, true);
                    TeleportCharacterToWaypoint("VladimirPopovich", "WP RecRoomCouchLeft 1", true, true);
                    TeleportCharacterToWaypoint("YelenaIvanova", "WP DepotShelves 1", true, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", true, true);
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M02").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if ( !LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing") )
                {
                    GameObject.Find("ConversationTrigger Debriefing M02").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan 1", true, true);
				}
			}
			
			else // Mission 00
			{
				// This is the fallback when no finished-mission flag is set. Fewer characters are
				// placed here, and the debriefing trigger used is the M01 one.
				InfoLevel.instance.dialogueFolder = InfoLevel.DialogueName.HQMission01;

                if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP AlnevanSecurity 1", false, true);
                    TeleportCharacterToWaypoint("Sarah", "WP SarahMurderboard 1", true, true);
                    TeleportCharacterToWaypoint("Radko", "WP RadkoDesk 1", true, true);
                    TeleportCharacterToWaypoint("Reinhardt", "WP Reinhardt Initial 1", false, true);
                    TeleportCharacterToWaypoint("DamienFowler", "WP CommCentrePondWatcher 1", true, true);
                    TeleportCharacterToWaypoint("LindaDostal", "WP LindaDostal 1", true, true);
                    TeleportCharacterToWaypoint("ManuelChavez", "WP RecRoomCouchRight 1", true, true);
                    TeleportCharacterToWaypoint("NadeszhdaKatina", "WP NadeszhdaKatina 1", true, true);
                    TeleportCharacterToWaypoint("OlegZaretsky", "WP RecRoomCouchLeft 1", true, true);
                    TeleportCharacterToWaypoint("PaulStevens", "WP CommCentreRailingLean 1", true, true);
                    TeleportCharacterToWaypoint("VladimirPopovich", "WP VladimirPopovich 1", true, true);
                    TeleportCharacterToWaypoint("YelenaIvanova", "WP DepotShelves 1", true, true);
                    TeleportCharacterToWaypoint("YuliaVolkova", "WP YuliaVolkova Workstation 1", true, true);
                    ConversationSceneTrigger convoTrigger = GameObject.Find("ConversationTrigger Debriefing M01").GetComponent<ConversationSceneTrigger>();
                    GameObject avatar = GameInfoHelper.GetMyAvatar();
                    avatar.transform.position = convoTrigger.PlayerPositionGameObject.transform.position;
                    avatar.transform.rotation = convoTrigger.PlayerPositionGameObject.transform.rotation;
                    if (!GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                    {
                        convoTrigger.TriggerConversation();
                    }
                    else
                    {
                        MissionIntro.instance.FadeIn();
                    }
                }
                else if (!LocalStoryDictionary.instance.GetBool("Debriefing_Played") && !GlobalStoryDictionary.instance.GetBool("SkipDebriefing"))
                {
                    GameObject.Find("ConversationTrigger Debriefing M01").GetComponent<ConversationSceneTrigger>().TriggerConversation();
                }
                else
                {
                    TeleportCharacterToWaypoint("Alnevan", "WP Alnevan 1", true, true);
                }
			}


			// only show objectives for conversations if player hasn't just gone through a mission cutscene
			if ( !GlobalStoryDictionary.instance.GetBool("Mission07_Done") )
			{
				// No talk goals are added in the post-Mission07 state, and a save reload adds none
				// here in any state. Only fresh starts and transitions reach the goal setup.
				if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
				{
                    // despawn Grishin if not post-Mission 7
					DespawnGrishin();

					// objectives
					ObjectivesScript.AddGoal("StartNextMission", LocalizationGUI.instance.GetLocalizedText("HQStartNextMission"),Objective.Status.Active, Objective.Owner.Both, false, 0, true);
					// Marker ids 1 to 6 given here must match the ids Timer removes.
					// FindObjectOfType returns null when no TriggerMissionSelectionHUD exists in
					// the scene, and the .gameObject access would then throw.
					AddObjectiveMarker(1, "StartNextMission", UnityEngine.Object.FindObjectOfType<TriggerMissionSelectionHUD>().gameObject, MarkerHandler.ObjectiveType.Primary);	
			
					ObjectivesScript.AddGoal("SpeakToJosiah", LocalizationGUI.instance.GetLocalizedText("HQSpeakToJosiah"),Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
					AddObjectiveMarker(2, "SpeakToJosiah", ConversationBindNames.Instance.GetParticipantFromBindName("Josiah").GameObject, MarkerHandler.ObjectiveType.Secondary);
                    ObjectivesScript.AddGoal("SpeakToSarah", LocalizationGUI.instance.GetLocalizedText("HQSpeakToSarah"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
                    AddObjectiveMarker(3, "SpeakToSarah", ConversationBindNames.Instance.GetParticipantFromBindName("Sarah").GameObject, MarkerHandler.ObjectiveType.Secondary);
                    ObjectivesScript.AddGoal("SpeakToRadko", LocalizationGUI.instance.GetLocalizedText("HQSpeakToRadko"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
                    AddObjectiveMarker(4, "SpeakToRadko", ConversationBindNames.Instance.GetParticipantFromBindName("Radko").GameObject, MarkerHandler.ObjectiveType.Secondary);

                    // The HQMission01 folder never gets a Daniel goal. HQMission03 gets its
                    // own rec-room text. Every other folder gets the standard text. The
                    // SpeakToDaniel id stays the same, so Timer completes either version.
                    if (InfoLevel.instance.dialogueFolder != InfoLevel.DialogueName.HQMission01 &&
                        InfoLevel.instance.dialogueFolder != InfoLevel.DialogueName.HQMission03 )
                    {
					    // Goal id and marker id 5 are shared with the branch below; only the
					    // localized text key differs.
					    ObjectivesScript.AddGoal("SpeakToDaniel", LocalizationGUI.instance.GetLocalizedText("HQSpeakToDaniel"),Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
					    AddObjectiveMarker(5, "SpeakToDaniel", ConversationBindNames.Instance.GetParticipantFromBindName("Daniel").GameObject, MarkerHandler.ObjectiveType.Secondary);
                    }
                    else if (InfoLevel.instance.dialogueFolder == InfoLevel.DialogueName.HQMission03)
                    {
                        ObjectivesScript.AddGoal("SpeakToDaniel", LocalizationGUI.instance.GetLocalizedText("HQSpeakToDanielRecRoom"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
                        AddObjectiveMarker(5, "SpeakToDaniel", ConversationBindNames.Instance.GetParticipantFromBindName("Daniel").GameObject, MarkerHandler.ObjectiveType.Secondary);
                    }
					// This goal and marker are added in every state that reaches this block,
					// whatever the dialogue folder.
					ObjectivesScript.AddGoal("SpeakToAlnevan", LocalizationGUI.instance.GetLocalizedText("HQSpeakToAlnevan"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
					AddObjectiveMarker(6, "SpeakToAlnevan", ConversationBindNames.Instance.GetParticipantFromBindName("Alnevan").GameObject, MarkerHandler.ObjectiveType.Secondary);
				}
			}
		}
		
		
		// KBEHQSub //////////////////////////////////////////////////////////////////
		else if ( GameInfo.GetLevelName() == "KBEHQSub" )
		{
			// The sub-level repeats the hotbar and tag-caster shutdown from the hub branch.
			AgentHUDManager.instance.DisableEquipmentHotbar();
			GameInfoHelper.GetAgentCamera().GetComponent<SpyTagCaster>().SetCasterActive(false);

			// what to do if starting the level NOT from a save file?
			if (!MissionFlowManager.IsLoadingFromSave)
			{
				// Only a start that is not a save load adds the repair goal and points marker 10
				// at the generator. The intro fade is also only started on this path, since this
				// level has no debriefing.
				ObjectivesScript.AddGoal("FixTheServers", LocalizationGUI.instance.GetLocalizedText("HQFixTheServers"), Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
				AddObjectiveMarker(10, "FixTheServers", MiscUtils.GetFirstInteractableObjectByTag("UPSGenerator").gameObject, MarkerHandler.ObjectiveType.Secondary);

                MissionIntro.instance.FadeIn();
            }
        }
		
		// The base setup runs after all staging, for both levels and for any other level name on
		// the non-client side.
		base.StartLevel();
	}
	
	/// <summary>
	/// On clients this only asks the objective manager about Alnevan's teleport. The server does
	/// nothing here.
	/// </summary>
	public override void StartLevelOnServerAndClient()
	{
		if (GameInfo.isClient)
		{
			MissionObjectiveManager.instance.IsAlnevanTeleportedAfterParis();
		}
	}
	
	/// <summary>
	/// Moves whatever object GetPlayerGameObject returns to the depot entrance waypoint, copying
	/// both position and rotation. FindWaypoint must find that name.
	/// </summary>
	public void TeleportAlnevanAfterParis()
	{
		GameObject player = GameInfoHelper.GetPlayerGameObject();
		Waypoint wp = FindWaypoint("WP AlnevanDepotEntrance 1");
		player.transform.position = wp.transform.position;
		player.transform.rotation = wp.transform.rotation;
	}

    /// <summary>
    /// Each block below fires once, on the first call where its played flag is true and its guard
    /// flag is still false. Setting the guard stops later calls from repeating it. Several
    /// conversations that finish before one call each complete in that call, and each triggers its
    /// own save.
    /// </summary>
    public override void Timer()
    {
        // auto save after debriefing
        if (!LocalStoryDictionary.instance.GetBool("AutosavedAfterDebriefing") && LocalStoryDictionary.instance.GetBool("Debriefing_Played")) //after debriefing cutscene
        {
            // The guard is set before saving, so the saved data already records that this autosave
            // happened and a reload does not autosave again.
            LocalStoryDictionary.instance.SetVariable("AutosavedAfterDebriefing", true);
            SaveManager.instance.SaveMissionData(false);
        }

        // Josiah
        if (!LocalStoryDictionary.instance.GetBool("JosiahGoalCompleted") && LocalStoryDictionary.instance.GetBool("Josiah_Played"))
        {
            // Marker ids must match those given in StartLevel: Josiah 2, Sarah 3, Radko 4, Daniel
            // 5, Alnevan 6.
            UpdateGoal("SpeakToJosiah", Objective.Status.Completed);
            RemoveGoalMarker(2);
            LocalStoryDictionary.instance.SetVariable("JosiahGoalCompleted", true);
            // A save follows every completed talk goal, so a reload keeps the goal state and guard
            // flags.
            SaveManager.instance.SaveMissionData(false);
        }

        // Sarah
        if (!LocalStoryDictionary.instance.GetBool("SarahGoalCompleted") && LocalStoryDictionary.instance.GetBool("Sarah_Played"))
        {
            UpdateGoal("SpeakToSarah", Objective.Status.Completed);
			RemoveGoalMarker(3);
			LocalStoryDictionary.instance.SetVariable("SarahGoalCompleted", true);
            SaveManager.instance.SaveMissionData(false);
        }
		
		// Radko
        if (!LocalStoryDictionary.instance.GetBool("RadkoGoalCompleted") && LocalStoryDictionary.instance.GetBool("Radko_Played"))
        {
            UpdateGoal("SpeakToRadko", Objective.Status.Completed);
			RemoveGoalMarker(4);
			LocalStoryDictionary.instance.SetVariable("RadkoGoalCompleted", true);
            SaveManager.instance.SaveMissionData(false);
        }
		
		// Daniel
        if (!LocalStoryDictionary.instance.GetBool("DanielGoalCompleted") && LocalStoryDictionary.instance.GetBool("Daniel_Played"))
        {
            UpdateGoal("SpeakToDaniel", Objective.Status.Completed);
			RemoveGoalMarker(5);
			LocalStoryDictionary.instance.SetVariable("DanielGoalCompleted", true);
            SaveManager.instance.SaveMissionData(false);
        }
		
		// Alnevan
        if (!LocalStoryDictionary.instance.GetBool("AlnevanGoalCompleted") && LocalStoryDictionary.instance.GetBool("Alnevan_Played"))
        {
            UpdateGoal("SpeakToAlnevan", Objective.Status.Completed);
			RemoveGoalMarker(6);
			LocalStoryDictionary.instance.SetVariable("AlnevanGoalCompleted", true);
            SaveManager.instance.SaveMissionData(false);
        }
		
		// The base timer logic runs after the goal checks on every call.
		base.Timer();
	}
	
	
	/// <summary>
	/// The sub-level loads only while the server side mission is active and the servers are not yet
	/// fixed; profile data is saved before the transition. The trigger's function is removed on
	/// every call, whether or not the level loads.
	/// </summary>
	public void TransportToSublevel(MissionObjectiveTrigger objectiveTrigger)
	{
		if (LocalStoryDictionary.instance.GetBool("FixTheServersActive") && !GlobalStoryDictionary.instance.GetBool("FixedHQServers"))
		{
			SaveManager.instance.SaveProfileData();
            LevelTransition.instance.SelectedLevel = GameLevels.KBEHQSub;
            LevelTransition.instance.LoadSelectedLevel();
        }

        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
	
	/// <summary>
	/// Returning upstairs needs the servers fixed. LoadHq(true) then loads the hub, where
	/// StartLevel's Mission03 recovery handles the reloaded state. The trigger's function is
	/// removed either way.
	/// </summary>
	public void ReturnToUpstairs(MissionObjectiveTrigger objectiveTrigger)
	{
		if (GlobalStoryDictionary.instance.GetBool("FixedHQServers"))
		{
			SaveManager.instance.SaveProfileData();
		  	LevelTransition.instance.LoadHq(true);
		}
			
        MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
	
	/// <summary>
	/// These four methods shift the shared integer under this key by 5 or 10. The value is read,
	/// changed and written back without any bounds, so 0 decreased by 10 becomes -10.
	/// </summary>
	public void KatyaPTSDIncreaseSmall()
	{
		GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + 5);
	}
	
	public void KatyaPTSDIncreaseLarge()
	{
		GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + 10);
	}
	
	public void KatyaPTSDDecreaseSmall()
	{
		GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") - 5);
	}
	
	public void KatyaPTSDDecreaseLarge()
	{
		GlobalStoryDictionary.instance.SetVariable("KatyaPTSD", GlobalStoryDictionary.instance.GetInt("KatyaPTSD") - 10);
	}
	
	/// <summary>
	/// Despawns the conversation participant with this bind name. StartLevel calls it for every
	/// state except post-Mission07 on a fresh start or transition.
	/// </summary>
	public void DespawnGrishin()
	{
		ConversationBindNames.Instance.GetParticipantFromBindName("Grishin").Despawn();
	}
	
 	public void OpenSubBayDoors()
 	{
        // The object tagged SubBayDoor must be a DoorSecurity, because the as cast gives null for
        // any other type. Its keypad is then unlocked directly, with no code entry.
        InteractableObject iObject = MiscUtils.GetFirstInteractableObjectByTag("SubBayDoor");
 		(iObject as DoorSecurity).securityKeyPad.UnlockSecurityDoor();
 	}
	
	
	// sidemission - bug phone switches
	public void BeginBuggingSidemission()
	{	
		// Adds the three phone goals and then re-enables the switches that StartLevel turned off,
		// so they can be used from this point on.
		ObjectivesScript.AddGoal("BugPhoneJosiah", LocalizationGUI.instance.GetLocalizedText("HQBugPhoneJosiah") , Objective.Status.Active, Objective.Owner.Agent, true, 0, false);
		ObjectivesScript.AddGoal("BugPhoneSarah", LocalizationGUI.instance.GetLocalizedText("HQBugPhoneSarah") , Objective.Status.Active, Objective.Owner.Agent, true, 0, false);
		ObjectivesScript.AddGoal("BugPhoneRadko", LocalizationGUI.instance.GetLocalizedText("HQBugPhoneRadko") , Objective.Status.Active, Objective.Owner.Agent, true, 0, false);

		// turn on phone tapping switches
		MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchJosiah").IsDeactivated = false;
		MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchSarah").IsDeactivated = false;
		MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchRadko").IsDeactivated = false;
	}

	/// <summary>
	/// The three phone handlers share one pattern: complete their own goal, count one placed bug,
	/// then remove their trigger so that phone counts only once through this path.
	/// </summary>
	public void PhoneJosiahBugged(MissionObjectiveTrigger objectiveTrigger)
	{
		UpdateGoal("BugPhoneJosiah", Objective.Status.Completed);
		CheckCompletionBugPhoneSwitches();
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
	
	public void PhoneSarahBugged(MissionObjectiveTrigger objectiveTrigger)
	{
		UpdateGoal("BugPhoneSarah", Objective.Status.Completed);
		CheckCompletionBugPhoneSwitches();
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}

	public void PhoneRadkoBugged(MissionObjectiveTrigger objectiveTrigger)
	{
		UpdateGoal("BugPhoneRadko", Objective.Status.Completed);
		CheckCompletionBugPhoneSwitches();
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
		
	/// <summary>
	/// Completes the final bugging goal, which CheckCompletionBugPhoneSwitches adds after the third
	/// bug.
	/// </summary>
	public void CompleteBuggingSidemission()
	{
		UpdateGoal("BugPhoneEnd", Objective.Status.Completed);
	}
	
	
	// sidemission - disable UPS and get wrench 
	public void BeginServerSidemission()
	{	
		// The active flag set next is what later StartLevel runs read to decide whether to hide
		// the note, and TransportToSublevel needs it before allowing the move to the sub-level.
		ObjectivesScript.AddGoal("FixTheServers", LocalizationGUI.instance.GetLocalizedText("HQFixTheServers") , Objective.Status.Active, Objective.Owner.Agent, true, 0, true);
		LocalStoryDictionary.instance.SetVariable("FixTheServersActive", true);	// marks that the sidemission has begun
		
		// show the note on the door
		postitSubBayDoorCode.SetActive(true);
	}
	
	// trigger the UPS generator
	public void ActivateServerGenerator(MissionObjectiveTrigger objectiveTrigger)
	{
		// There are three outcomes. With the wrench, the servers are fixed. Without it and before
		// the first prompt, the player is prompted once. Without it after the prompt, only the
		// trigger's function is removed. The callback is removed in all three cases.
		if (LocalStoryDictionary.instance.GetBool("HasWrench"))
		{
			// mark the HQ servers as fixed
			GlobalStoryDictionary.instance.SetVariable("FixedHQServers", true);
			
			// turn on the UPS power
			GeneratorIObject gio = (GeneratorIObject)MiscUtils.GetFirstInteractableObjectByTag("UPSGenerator");
			
			// safety check in case the generator is missing
			if (gio != null)
			{
				// The generator is switched on and its trigger is deactivated, so it cannot be
				// used again after the repair.
				gio.TurnOn();
                gio.IsDeactivated = true; //deactivate trigger
			}
			
			// update Fix the Servers goal to completed
			UpdateGoal("FixTheServers", Objective.Status.Completed);
			
			// show the Return to Sarah goal
			RemoveGoalMarker(10);
			// The repair goal's marker 10 is removed first, and the return goal is then added
			// without a marker on this path.
			ObjectivesScript.AddGoal("ReturnToSarah", LocalizationGUI.instance.GetLocalizedText("HQReturnToSarah"), Objective.Status.Active, Objective.Owner.Agent, true, 0, false);
			
			SaveManager.instance.SaveMissionData(false);
		}
		// prompt the player to look for a wrench
		else if (!LocalStoryDictionary.instance.GetBool("GotWrenchGoal"))
		{
			// This overload replaces the repair goal's text rather than its status, changing what
			// the player is told to do.
			UpdateGoal("FixTheServers", LocalizationGUI.instance.GetLocalizedText("HQFixUPS"));
			ObjectivesScript.AddGoal("FindWrench", LocalizationGUI.instance.GetLocalizedText("HQFindWrench"), Objective.Status.Active, Objective.Owner.Agent, true, 0, false);

			// This flag limits the prompt, the extra goal and the conversation to one run.
			// PickupWrench also reads it to decide whether a FindWrench goal exists to complete.
			LocalStoryDictionary.instance.SetVariable("GotWrenchGoal", true);
				
			// play the Katya chatter
			GameObject.Find("ConversationTrigger KatyaFindServer").GetComponent<ConversationSceneTrigger>().TriggerConversation();			
				
			SaveManager.instance.SaveMissionData(false);
		}
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, false);
	}
	
	
	// player picks up the wrench
	public void PickupWrench(MissionObjectiveTrigger objectiveTrigger)
	{
		// HasWrench is set no matter when the pickup happens. If it comes before the generator is
		// tried, the FindWrench goal was never added, nothing is completed here, and the next
		// generator use goes straight to the repair.
		LocalStoryDictionary.instance.SetVariable("HasWrench", true);

		// was this before disabing the power generator?
		if (LocalStoryDictionary.instance.GetBool("GotWrenchGoal"))
		{
			UpdateGoal("FindWrench", Objective.Status.Completed);
		}
		
		MissionObjectiveManager.instance.RemoveTriggeredFunction(objectiveTrigger, true);
	}
	
	public void CompleteServerSidemission()
	{
		// Clears marker 10 and completes the return goal, ending the server side mission.
		RemoveGoalMarker(10);
		UpdateGoal("ReturnToSarah", Objective.Status.Completed);
	}
	
	// check if all three phones are bugged, then activate the final bugging goal
	private void CheckCompletionBugPhoneSwitches()
	{
		// Each call adds one to the stored count. With a start of 0, calls take it to 1, 2, then
		// 3, and only the third passes the greater-than-2 test. That call sets the global bugged
		// flag and adds the end goal.
		LocalStoryDictionary.instance.SetVariable("HQBugsPlaced", LocalStoryDictionary.instance.GetInt("HQBugsPlaced") + 1);
		
		if (LocalStoryDictionary.instance.GetInt("HQBugsPlaced") > 2)
		{
			GlobalStoryDictionary.instance.SetVariable("BuggedHQ", true);
			ObjectivesScript.AddGoal("BugPhoneEnd", LocalizationGUI.instance.GetLocalizedText("HQBugPhoneEnd") , Objective.Status.Active, Objective.Owner.Agent, true, 0, false);
		}
		
		// Saves on every call, not just on completion, so each placed bug persists across reloads.
		SaveManager.instance.SaveMissionData(false);
	}

    /// <summary>
    /// Adds nothing to the base exit behaviour.
    /// </summary>
    public override void ExitLevel()
    {
        base.ExitLevel();
    }

    /// <summary>
    /// Checks the same finished-mission flags in the same newest-first order as StartLevel, so the
    /// shown date matches the staged state. The final else covers the case where no flag is set.
    /// </summary>
    public override void MissionDateOverride()
    {
        if (GlobalStoryDictionary.instance.GetBool("Mission07_Done"))
        {
            InfoLevel.instance.missionDate = "1997/01/01";
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission05_Done"))
        {
            InfoLevel.instance.missionDate = "1996/11/11";
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission03_Done"))
        {
            InfoLevel.instance.missionDate = "1996/10/08";
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission02_Done"))
        {
            InfoLevel.instance.missionDate = "1996/10/01";
        }
        else if (GlobalStoryDictionary.instance.GetBool("Mission01_Done"))
        {
            InfoLevel.instance.missionDate = "1996/09/19";
        }
        else
        {
            InfoLevel.instance.missionDate = "1996/09/16";
        }
    }
}
