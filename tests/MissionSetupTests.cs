using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>C: HQ, mission selection, loadout and loading.</summary>
public class MissionSetupTests : LevelTest
{
	static readonly string[] People = { "Josiah", "Sarah", "Radko", "Alnevan", "Grishin" };
	static readonly string[] Phones = { "Josiah", "Sarah", "Radko" };
	internal static readonly Vector3 selectionPoint = new Vector3(20f, 0f, -20f);

	// ---- the HQ's level content ----

	/// <summary>
	/// The HQ as its script finds it on the first visit: the post-it on the basement door, the
	/// phone switches and the triggers of their goals, the debriefing's trigger and mark, the
	/// people and their conversation triggers, the stairs to the basement and the trigger of the
	/// mission selection screen.
	/// </summary>
	internal static void Hq()
	{
		Floor();
		Interactable<ReadableIObjectManager>("SubBayDoorPostIt", new Vector3(-20f, 0f, -20f)).textFile = new TextAsset("4711");
		for (int i = 0; i < Phones.Length; i++)
		{
			var position = new Vector3(-10f * (i + 1), 0f, 30f);
			BuggableCircuitBreakerIObject phoneSwitch = Interactable<BuggableCircuitBreakerIObject>("PhoneSwitch" + Phones[i], position);
			phoneSwitch.lid = Program.Child<Transform>(phoneSwitch.gameObject, "Lid").gameObject;
			phoneSwitch.eventTag = "Phone" + Phones[i];
			Trigger("Phone" + Phones[i], "Phone" + Phones[i] + "Bugged", position + new Vector3(0f, 20f, 0f));
		}
		ConversationSceneTrigger debriefing = ConversationTrigger("Debriefing M01", "Debriefing", new Vector3(0f, 0f, -30f));
		debriefing.PlayerPositionGameObject = new GameObject("DebriefingMark", typeof(MeshRenderer));
		for (int i = 0; i < People.Length; i++)
		{
			var position = new Vector3(20f * (i + 1), 0f, 20f);
			Person(People[i], position);
			if (i < 4)
			{
				ConversationTrigger(People[i], People[i], position);
			}
		}
		Trigger("StairsDown", "TransportToSublevel", new Vector3(-30f, 0f, 0f));
		SelectionTrigger();
	}

	/// <summary>A person of the HQ, bound by name as her spawner binds her, with the rig her head tracking uses and her hidden marks on the hacker's map.</summary>
	static void Person(string bindName, Vector3 position)
	{
		var go = new GameObject(bindName, typeof(PhotonView), typeof(CharacterController), typeof(NavMeshAgent), typeof(Joints), typeof(InitJoints), typeof(AIHealth),
			typeof(HeadLookController), typeof(ConversationHeadtracking), typeof(AIConversationInfo), typeof(MissionCtrlElements));
		go.tag = "AI";
		MissionCtrlElements mapIcons = go.GetComponent<MissionCtrlElements>();
		mapIcons.markers = Program.Child<Transform>(go, "Markers").gameObject;
		mapIcons.markers.SetActive(false);
		go.GetComponent<CharacterController>().center = new Vector3(0f, 0.9f, 0f);
		go.GetComponent<CharacterController>().height = 1.8f;
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		Program.Child<Transform>(go, "skin_jt_m_spine01").localPosition = Vector3.up;
		Program.Child<Transform>(go, "skin_jt_m_spine06").localPosition = new Vector3(0f, 1.6f, 0f);
		Program.Child<MeshRenderer>(Program.Child<Transform>(go, "MissionCtrlElements").gameObject, "CamDetectionRenderer");
		go.GetComponent<AIConversationInfo>().BindName = bindName;
		go.GetComponent<AIConversationInfo>().ConversationParticipant = ConversationBindNames.RegisterBindName(bindName, go.transform);
		if (bindName == "Grishin")
		{
			// A guard of his own, whom the first visit sends away: his senses and knowledge stand still.
			AISensors senses = go.AddComponent<AISensorsCivilian>();
			senses.enabled = false;
			senses.detectometer = new Detectometer(go.transform, false);
			go.AddComponent<AIKnowledge>().enabled = false;
			mapIcons.enabled = false;
			mapIcons.missionCtrlTagMarker = Program.Child<Transform>(go, "TagMarker").gameObject;
		}
	}

	/// <summary>A conversation of the HQ's first visit, played when the agent asks for it in its trigger.</summary>
	static ConversationSceneTrigger ConversationTrigger(string name, string conversation, Vector3 position)
	{
		var go = new GameObject("ConversationTrigger " + name, typeof(BoxCollider), typeof(ConversationSceneTrigger));
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		go.transform.position = position;
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(8f, 4f, 8f);
		go.GetComponent<ConversationSceneTrigger>().XmlAsset = Resources.Load<TextAsset>("Conversations/HQMission01/" + conversation);
		return go.GetComponent<ConversationSceneTrigger>();
	}

	/// <summary>The trigger in the HQ that opens its mission selection screen.</summary>
	static void SelectionTrigger()
	{
		var trigger = new GameObject("MissionSelectionTrigger", typeof(BoxCollider), typeof(TriggerMissionSelectionHUD));
		trigger.GetComponent<BoxCollider>().isTrigger = true;
		trigger.GetComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
		trigger.transform.position = selectionPoint;
	}

	/// <summary>
	/// The HQ as its script finds it on the visit after Warsaw, when Sarah has the server task: the
	/// first visit's content, Daniel, this visit's debriefing and its mark, the spot outside the
	/// server room and the basement's door with its keypad.
	/// </summary>
	static void HqAfterWarsaw()
	{
		Hq();
		Person("Daniel", new Vector3(120f, 0f, 20f));
		ConversationTrigger("Debriefing M05", "Debriefing", new Vector3(0f, 0f, -30f)).PlayerPositionGameObject = new GameObject("DebriefingMarkM05", typeof(MeshRenderer));
		var subExit = new GameObject("WP KBEHQSubExit 1", typeof(Waypoint));
		subExit.tag = "Waypoint";
		subExit.transform.position = new Vector3(-25f, 0f, 5f);
		Interactable<DoorSecurity>("SubBayDoor", new Vector3(-30f, 0f, 5f)).securityKeyPad = Interactable<SecurityKeyPad>("SubBayDoorKeypad", new Vector3(-29f, 1f, 5f));
	}

	/// <summary>A solo game in the HQ after Warsaw (the profile's story as Warsaw left it), its debriefing played.</summary>
	void InHqAfterWarsaw()
	{
		bool story = false;
		Solo("KBEHQ", () =>
		{
			HqAfterWarsaw();
			if (!story)
			{
				StoryVariables("Mission02_Done", true, "Mission03_Done", true);
				story = true;
			}
		});
		RunUntil(() => LocalStoryDictionary.instance.GetBool("Debriefing_Played"));
		Assert.Equal(InfoLevel.DialogueName.HQMission05, InfoLevel.instance.dialogueFolder);
	}

	/// <summary>A solo game in the HQ, its debriefing played.</summary>
	internal static void InHq()
	{
		Solo("KBEHQ", Hq);
		RunUntil(() => LocalStoryDictionary.instance.GetBool("Debriefing_Played"));
		Assert.True(LocalStoryDictionary.instance.GetBool("Debriefing_Played"));
	}

	static GameObject Find(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.name == name)
			{
				return t.gameObject;
			}
		}
		return null;
	}

	internal static void Click(string name)
	{
		Find(name).SendMessage("OnClick");
		PlayerLoop.Run(1);
	}

	static Objective.Status Goal(string id)
	{
		return MissionObjectiveManager.instance.MissionObjectivesDict[id].status;
	}

	// ---- mission selection and loadout ----

	[Fact]
	public void J15_ChooseMissionTypeAndDifficulty_SelectsLevelAndPreset()
	{
		InHq();
		WalkTo(selectionPoint);
		MissionSelectionLoadoutHandler handler = MissionSelectionLoadoutHandler.instance;
		Assert.True(handler.IsEnabled);
		Assert.True(handler.MissionSelectionPanel.gameObject.activeSelf);

		Click("CM_Loft");
		Click("Exfiltrate");
		Click("Hard");
		Assert.Equal(GameLevels.CM_Loft, LevelTransition.instance.SelectedLevel);
		Assert.Equal(LobbyCoopMenu.MissionType.CHALLENGE, GameInfo.LobbyMissionType);
		Assert.Equal("LOFT", MissionSelectionManager.instance.missionName.text);
		Assert.Equal(Objective.MissionType.Exfiltrate, MissionSelectionManager.instance.CurrentSelectedEntryGameType.MissionType);
		Assert.Equal(DifficultyLevel.Hard, LADifficultySettings.CurrentDifficultyPreset);
		Assert.Equal(DifficultyLevel.Hard, GameOptions.instance.DifficultyOptions.EnemyAwareness.Value);
	}

	[Fact]
	public void J15_LockedMission_OpensOnceThePreviousOneIsDone()
	{
		InHq();
		WalkTo(selectionPoint);
		Click("Mission01_ConstructionSite");
		Assert.Equal(GameLevels.Mission00_Mexico, LevelTransition.instance.SelectedLevel);
		Assert.Equal(new Color(129f / 255f, 125f / 255f, 125f / 255f, 1f), Find("Mission01_ConstructionSite").GetComponent<UILabel>().color);

		// Back in the HQ after Mexico, as its end marks it done.
		GlobalStoryDictionary.instance.SetVariable("Mission00_Done", true);
		SaveManager.instance.SaveProfileData();
		LevelTransition.instance.LoadHq();
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		WalkTo(selectionPoint);
		Click("Mission01_ConstructionSite");
		Assert.Equal(GameLevels.Mission01_ConstructionSite, LevelTransition.instance.SelectedLevel);
		Assert.Equal("COPENHAGEN", MissionSelectionManager.instance.missionName.text);
		Assert.Equal(LobbyCoopMenu.MissionType.STORYLINE, GameInfo.LobbyMissionType);
	}

	[Fact]
	public void J15_NextStoryMission_IsChosenFromTheList()
	{
		InHqAfterWarsaw();
		WalkTo(selectionPoint);
		Click("Mission03_VatkovMansion");
		Assert.Equal(GameLevels.Mission03_VatkovMansion, LevelTransition.instance.SelectedLevel);
		Assert.Equal("WARSAW", MissionSelectionManager.instance.missionName.text);
		Click("Mission05_CeruleanOffices");
		Assert.Equal("CALIFORNIA", MissionSelectionManager.instance.missionName.text);
		Click("Mission07_Paris");
		Assert.Equal(GameLevels.Mission05_CeruleanOffices, LevelTransition.instance.SelectedLevel);
	}

	[Fact]
	public void J15_StoryOnlyMission_LocksTheGameTypeToStory()
	{
		InHq();
		WalkTo(selectionPoint);
		MissionSelectionManager manager = MissionSelectionManager.instance;
		Assert.Equal(Objective.MissionType.Story, manager.CurrentSelectedEntryGameType.MissionType);
		Assert.False(Find("Exfiltrate").GetComponent<BoxCollider>().enabled);
		Click("Exfiltrate");
		Assert.Equal(Objective.MissionType.Story, manager.CurrentSelectedEntryGameType.MissionType);

		Click("CM_Loft");
		Assert.Equal(Objective.MissionType.Looping, manager.CurrentSelectedEntryGameType.MissionType);
		Assert.True(Find("Exfiltrate").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void J15_CustomDifficulty_IsDroppedOnlyAfterTheConfirmation()
	{
		InHq();
		// The options menu's own difficulty settings.
		GameOptions.instance.DifficultyOptions.PlayerHealth.Value = DifficultyLevel.Normal;
		GameOptions.instance.DifficultyOptions.EnemyHealth.Value = DifficultyLevel.Insane;
		LADifficultySettings.AppliedCustomSetting();
		WalkTo(selectionPoint);
		Assert.Equal("Custom (Normal)", Find("Normal").GetComponent<UILabel>().text);

		Click("Hard");
		Assert.Equal(DifficultyLevel.Custom, LADifficultySettings.CurrentDifficultyPreset);
		Assert.True(Popup.IsDisplayingPopup);
		GameObject.FindGameObjectWithTag("PopupWindow").GetComponent<PopupController>().buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.SendMessage("OnClick");
		Assert.Equal(DifficultyLevel.Hard, LADifficultySettings.CurrentDifficultyPreset);
		Assert.Equal(DifficultyLevel.Hard, GameOptions.instance.DifficultyOptions.PlayerHealth.Value);
		Assert.Equal("Normal (Normal)", Find("Normal").GetComponent<UILabel>().text);
	}

	[Fact]
	public void J15_BadRowsInTheMissionTable_AreSkipped()
	{
		PlayerLoop.RegisterAsset("MissionSelectionData", new TextAsset("GameLevelsName;Name;Category;Outfits;Intel;Location;Date;Time;Description\n"
			+ "CM_Loft;Loft;Challenge;KatyaParty;0;Loft;1996;02:00;Up high.\n"
			+ "CM_Nowhere;Nowhere;Challenge;KatyaParty;0;-;-;-;-\n"
			+ "CM_Corporate;Corporate;Challenge;KatyaInABox;0;-;-;-;-\n"
			+ "CM_Interpol;Interpol;Challenge\n"
			+ "CM_Loft;Loft again;Challenge;KatyaParty;0;-;-;-;-\n"));
		InHq();
		MissionSelectionLoadoutHandler handler = MissionSelectionLoadoutHandler.instance;
		Assert.Single(handler.MissionSelectionDataDictionary);
		Assert.Equal("Loft", handler.MissionSelectionDataDictionary[GameLevels.CM_Loft].Name);
	}

	// The player clicks the loadout's entry of that name.
	static void Pick(ItemSelectionManager items, string name)
	{
		items.transform.Find(name).SendMessage("OnClick");
	}

	[Fact]
	public void J16_PickLoadoutAndStart_CarriesTheGearIntoTheMission()
	{
		InHq();
		MissionSelectionLoadoutHandler handler = MissionSelectionLoadoutHandler.instance;
		WalkTo(selectionPoint);
		Click("CM_Loft");
		Click("Exfiltrate");
		Click("LoadoutButton");
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.MissionSelectionPanel.gameObject.activeSelf);
		Assert.True(handler.KatyaModel.activeSelf);

		Pick(handler.itemselectionManager, "RugerMKII");
		Pick(handler.itemselectionManager, "Ball");
		Pick(handler.itemselectionManager, "GrenadeFlashbang");
		// A second click drops a chosen entry; the map offers its outfits, of which the player picks one.
		Pick(handler.itemselectionManager, "GrenadeSmoke");
		Pick(handler.itemselectionManager, "GrenadeSmoke");
		Assert.False(handler.outfitUI.transform.Find("KatyaParty").gameObject.activeSelf);
		Click("KatyaLowProfileWarm");
		// Back to the list and into the same mission's loadout again keeps the picked outfit.
		handler.LoadoutBackButton.SendMessage("OnClick");
		Click("LoadoutButton");
		Find("StartMissionButton").SendMessage("OnClick");
		Assert.False(handler.IsEnabled);
		Assert.True(GameInfo.IsLoadingFromKBE);
		Assert.Contains(Attachment.AttachmentTypes.Silencer, WeaponsAddonManager.instance.AttachmentsList);

		// The mission spawns the agent in the carried outfit and takes the carried game type.
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("CM_Loft", Application.loadedLevelName);
		Assert.Equal("CM_Loft", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		Assert.StartsWith("Katya_LowProfile_Warm", Agent.name);
		Assert.Equal(AmmunitionType.Ball, Agent.GetComponent<Inventory>().holster.GetComponent<Weapon>().currentMagazine.ammoType);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		Assert.Equal(0, Inventory.instance.GetAmountGadget(GadgetType.GrenadeSmoke));
		Assert.Equal(Objective.MissionType.Exfiltrate, InfoLevel.instance.missionType);
		Assert.Null(GameObject.FindGameObjectWithTag("MissionInfoCarrier"));
	}

	[Fact]
	public void J16_Mexico_StartsWithoutTheLoadoutScreen()
	{
		InHq();
		MissionSelectionLoadoutHandler handler = MissionSelectionLoadoutHandler.instance;
		WalkTo(selectionPoint);
		Click("LoadoutButton");
		Assert.False(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("Mission00_Mexico", Application.loadedLevelName);
		Assert.StartsWith("Katya_LowProfile_Warm", Agent.name);
		Assert.Equal(Objective.MissionType.Story, InfoLevel.instance.missionType);
	}

	[Fact]
	public void J16_LevelExitWithLoadout_ForcesTheLoadoutForItsLevel()
	{
		LevelTransitionIObject exit = null;
		Solo("Mission01_ConstructionSite", () =>
		{
			Floor();
			exit = Interactable<LevelTransitionIObject>("LevelExit", new Vector3(10f, 0f, 0f));
			exit.GetComponent<LevelSelector>().options = new[] { "Mission01_Slotsholmen" };
			exit.LoadFromLoadoutSelection = true;
		});
		MissionSelectionLoadoutHandler handler = MissionSelectionLoadoutHandler.instance;
		exit.Action();
		Assert.True(handler.IsEnabled);
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.LoadoutBackButton.activeSelf);
		Assert.Equal(GameLevels.Mission01_Slotsholmen, LevelTransition.instance.SelectedLevel);

		// Back to the mission list is refused.
		handler.ButtonSelectMission_Click();
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.MissionSelectionPanel.gameObject.activeSelf);

		Click("StartMissionButton");
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("Mission01_Slotsholmen", Application.loadedLevelName);
		Assert.Equal(Objective.MissionType.Story, InfoLevel.instance.missionType);
	}

	// ---- loading a level ----

	/// <summary>The basement under the HQ: the generator, Katya's line about it, the wrench and the stairs up.</summary>
	internal static void Basement()
	{
		Floor();
		GeneratorIObject generator = Interactable<GeneratorIObject>("UPSGenerator", new Vector3(10f, 0f, 0f));
		generator.particles = Program.Child<ParticleSystem>(generator.gameObject, "Sparks");
		new GameObject("ConversationTrigger KatyaFindServer", typeof(ConversationSceneTrigger)).GetComponent<ConversationSceneTrigger>().XmlAsset = new TextAsset("<Conversation/>") { name = "KatyaFindServer" };
		Trigger("GeneratorTrigger", "ActivateServerGenerator", new Vector3(10f, 0f, 0f));
		Trigger("WrenchTrigger", "PickupWrench", new Vector3(20f, 0f, 0f));
		Trigger("StairsUp", "ReturnToUpstairs", new Vector3(30f, 0f, 0f));
	}

	[Fact]
	public void J19_LoadALevel_ShowsTheLoadingScreenAndStartsTheGame()
	{
		InHq();
		Content("KBEHQSub", Basement);
		LevelTransition.instance.SelectedLevel = GameLevels.KBEHQSub;
		LevelTransition.instance.LoadSelectedLevel();
		PlayerLoop.Run(3);
		Assert.Equal("KBEHQSub", Application.loadedLevelName);
		Assert.NotNull(LoadingScreenManager.instance);
		Assert.Equal("LOADING", LoadingScreenManager.instance.loadingLabel.text);
		// One of the hints of this part of the story.
		string hint = LoadingScreenManager.instance.hintLabel.text;
		Assert.Contains(LocalizationGUI.instance.Localized_Data, entry => entry.Key.StartsWith("LoadingHint") && entry.Value.ToUpperInvariant() == hint);
		// The bar fills, the completion image fades in, then the intro types where and when.
		RunUntil(() => LoadingScreenManager.instance == null);
		Assert.False(MissionFlowManager.gameHasStarted);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("Headquarters", InfoLevel.instance.missionLocation);
		Assert.Equal("12:00", InfoLevel.instance.missionTimeCVSFile);
		Assert.Equal(Objective.Status.Active, Goal("FixTheServers"));
		PlayerLoop.Run(2);
		Assert.True(File.Exists(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart)));
	}

	[Fact]
	public void J19_LevelTransition_StartsWithoutTheIntro()
	{
		LevelTransitionIObject exit = null;
		Solo("KBEHQ", () =>
		{
			Hq();
			exit = Interactable<LevelTransitionIObject>("StairsToBasement", new Vector3(-30f, 0f, 10f));
			exit.GetComponent<LevelSelector>().options = new[] { "KBEHQSub" };
		});
		RunUntil(() => LocalStoryDictionary.instance.GetBool("Debriefing_Played"));
		Content("KBEHQSub", Basement);
		exit.Action();
		PlayerLoop.Run(3);
		Assert.Equal("KBEHQSub", Application.loadedLevelName);
		RunUntil(() => LoadingScreenManager.instance == null);
		PlayerLoop.Run(2);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal(SaveManager.GameLoading.NotLoading, MissionFlowManager.LoadingType);
		Assert.DoesNotContain("should have been resolved", errors.ToString());
	}

	// ---- the HQ's side tasks and people ----

	/// <summary>The agent walks up to one of the HQ's people, looks at him and asks (E); the conversation plays to its end.</summary>
	static void TalkTo(string person)
	{
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0);
		Agent.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		WalkTo(new Vector3(20f * (Array.IndexOf(People, person) + 1), 0f, 18.5f), 10);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.NotEmpty(ConversationHandler.instance.AllPlaybackContexts);
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0);
	}

	[Fact]
	public void J18_StairsDown_OpenOnlyDuringTheServerTask()
	{
		InHqAfterWarsaw();
		Content("KBEHQSub", Basement);
		WalkTo(new Vector3(-30f, 0f, 0f));
		Assert.Equal("KBEHQ", Application.loadedLevelName);
		WalkTo(Vector3.zero);

		// Sarah gives the task.
		TalkTo("Sarah");
		Assert.Equal(Objective.Status.Active, Goal("FixTheServers"));
		Assert.True(Find("SubBayDoorPostIt").activeSelf);
		WalkTo(new Vector3(-30f, 0f, 0f));
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("KBEHQSub", Application.loadedLevelName);
		Assert.Equal(Objective.Status.Active, Goal("FixTheServers"));
	}

	[Fact]
	public void J18_FixTheServers_TheGeneratorNeedsTheWrench()
	{
		InHqAfterWarsaw();
		Content("KBEHQSub", Basement);
		TalkTo("Sarah");
		WalkTo(new Vector3(-30f, 0f, 0f));
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);

		WalkTo(new Vector3(10f, 0f, 0f));
		Assert.Equal(Objective.Status.Active, Goal("FindWrench"));
		Assert.False(GlobalStoryDictionary.instance.GetBool("FixedHQServers"));
		WalkTo(new Vector3(30f, 0f, 0f));
		Assert.Equal("KBEHQSub", Application.loadedLevelName);

		WalkTo(new Vector3(20f, 0f, 0f));
		Assert.Equal(Objective.Status.Completed, Goal("FindWrench"));
		WalkTo(new Vector3(10f, 0f, 0f));
		Assert.True(GlobalStoryDictionary.instance.GetBool("FixedHQServers"));
		Assert.Equal(Objective.Status.Completed, Goal("FixTheServers"));
		Assert.Equal(Objective.Status.Active, Goal("ReturnToSarah"));
		Assert.True(File.Exists(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress)));

		WalkTo(new Vector3(30f, 0f, 0f));
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("KBEHQ", Application.loadedLevelName);

		// Back to Sarah, who ends the task.
		TalkTo("Sarah");
		Assert.Equal(Objective.Status.Completed, Goal("ReturnToSarah"));
	}

	/// <summary>Alnevan's side task: he gives it, and the agent bugs the three phone switches, one by one.</summary>
	internal static void BugThePhones()
	{
		TalkTo("Alnevan");
		Assert.False(MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchSarah").IsDeactivated);
		Assert.Equal(Objective.Status.Active, Goal("BugPhoneSarah"));
		string hqSave = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Headquarters);
		foreach (string name in Phones)
		{
			Assert.False(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
			Assert.False(MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey("BugPhoneEnd"));
			MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitch" + name).TriggerAction();
			PlayerLoop.Run(2);
			Assert.Equal(Objective.Status.Completed, Goal("BugPhone" + name));
			Assert.True(File.Exists(hqSave));
		}
	}

	[Fact]
	public void J18_BugThePhones_TheThirdMarksTheHqBugged()
	{
		InHq();
		BugThePhones();
		Assert.Equal(3, LocalStoryDictionary.instance.GetInt("HQBugsPlaced"));
		Assert.True(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
		Assert.Equal(Objective.Status.Active, Goal("BugPhoneEnd"));

		// The agent reports to Alnevan.
		TalkTo("Alnevan");
		Assert.Equal(Objective.Status.Completed, Goal("BugPhoneEnd"));
	}

	[Fact]
	public void J18_HqLoadedFromItsSave_CountsTheBuggedPhonesOnce()
	{
		InHq();
		BugThePhones();

		// A challenge map from the mission selection, then Abort in its pause menu: the HQ from its save.
		WalkTo(selectionPoint);
		Click("CM_Loft");
		Click("LoadoutButton");
		Click("StartMissionButton");
		// The map has started once its start is saved.
		RunUntil(() => File.Exists(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart)));
		Assert.Equal("CM_Loft", Application.loadedLevelName);
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Click("Abort");
		GameObject.FindGameObjectWithTag("PopupWindow").GetComponent<PopupController>().buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.SendMessage("OnClick");
		Assert.Equal(SaveManager.GameLoading.Headquarters, MissionFlowManager.LoadingType);
		// The HQ has started once the start has put the loading type back.
		RunUntil(() => Application.loadedLevelName == "KBEHQ" && MissionFlowManager.LoadingType == SaveManager.GameLoading.NotLoading);
		PlayerLoop.Run(30);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal(3, LocalStoryDictionary.instance.GetInt("HQBugsPlaced"));
		Assert.True(((BuggableCircuitBreakerIObject)MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchRadko")).HasBeenBugged);
		Assert.Equal(Objective.Status.Active, Goal("BugPhoneEnd"));
		Assert.DoesNotContain("has already been added", errors.ToString());
	}

	[Fact]
	public void J18_TalkToJosiah_PlaysHisConversationAndCompletesTheGoal()
	{
		InHq();
		Assert.Equal("(Katya) Speak to Josiah", MissionObjectiveManager.instance.GetObjectiveByID("SpeakToJosiah").name);
		Assert.Equal(Objective.Status.Active, Goal("SpeakToJosiah"));

		// The agent walks up to Josiah, looks at him and asks.
		Agent.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		WalkTo(new Vector3(20f, 0f, 18.5f), 10);
		Assert.True(PromptManager.instance.IsCurrentPromptSender(GameObject.Find("Josiah")));
		PlayerLoop.PressKey(KeyCode.E);
		// The key is taken at the trigger's next fixed step; the line shows as it starts.
		RunUntil(() => ConversationHUDManager.instance.overheadElements.subtitleLabel.text != "", 10);
		Assert.Equal("Good to have you with us. Sarah and Radko will get you settled.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Josiah", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);
		RunUntil(() => LocalStoryDictionary.instance.GetBool("Josiah_Played"), 1000);
		PlayerLoop.Run(60);
		Assert.True(LocalStoryDictionary.instance.GetBool("Josiah_Played"));
		Assert.Equal(Objective.Status.Completed, Goal("SpeakToJosiah"));
		Assert.DoesNotContain("not found", errors.ToString());
	}

	// ---- the hacker's view, the briefing room ----

	[Fact]
	public void J20_PressH_SwitchesBetweenAgentAndHacker()
	{
		Solo("CM_Loft", Floor);
		bool? switched = null;
		PlayerControls.instance.HackerSideSwitched += active => switched = active;
		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		Assert.True(PlayerControls.instance.IsHackerViewActive);
		Assert.True(switched);
		Assert.False(AgentCameraController.instance.camera.enabled);
		Assert.Equal(1, PlayerControls.instance.SwitchSpyToHackerCount);

		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.False(switched);
		Assert.True(AgentCameraController.instance.camera.enabled);
		NoExceptions();
	}

	[Fact]
	public void J20_PressH_InTheHq_KeepsTheAgentView()
	{
		InHq();
		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.False(PlayerControls.instance.IsHackerViewActive);
	}

	[Fact]
	public void J17_HqBriefing_ChangesTheSlidesWithItsLines_PlayAndStopRunTheMovie()
	{
		// The HQ after Mexico: its script puts the agent on the debriefing's mark, in its trigger, and begins it.
		Solo("KBEHQ", () =>
		{
			Hq();
			GameObject.Find("DebriefingMark").transform.position = GameObject.Find("ConversationTrigger Debriefing M01").transform.position;
		});
		Light projector = BriefingProjectorController.instance.projectorLight;
		UILabel subtitle = ConversationHUDManager.instance.overheadElements.subtitleLabel;
		var shown = new List<string>();
		RunUntil(() =>
		{
			shown.Add(subtitle.text + " | " + (projector.cookie == null ? "" : projector.cookie.name));
			return LocalStoryDictionary.instance.GetBool("Debriefing_Played");
		});
		// Each line with the slide its node put up (the slides' art is not here: the engine's blank
		// placeholder for their path).
		Assert.Contains("Welcome to headquarters. Talk to the team, then pick your next job. | Mexico", shown);
		Assert.Contains("Mexico was only the start. These are the people we go after next. | Targets", shown);
		Assert.Same(Resources.Load("Textures/ProjectorCookies/Targets"), projector.cookie);

		// The briefing screen's Play runs the movie in the HQ screen's place; Stop ends it.
		MovieTexture movie = (MovieTexture)GameObject.Find("BriefingPlay").guiTexture.texture;
		GameObject.Find("BriefingMovieManager/Play").SendMessage("OnClick");
		Assert.True(BriefingMovieManager.instance.IsPlaying);
		Assert.True(movie.isPlaying);
		Assert.Null(GameObject.Find("HQScreen"));
		GameObject.Find("BriefingMovieManager/Stop").SendMessage("OnClick");
		Assert.False(BriefingMovieManager.instance.IsPlaying);
		Assert.False(movie.isPlaying);
		Assert.DoesNotContain("BriefingPlay", errors.ToString());
		Assert.DoesNotContain("HQ not found", errors.ToString());
	}

	[Fact]
	public void J17_CoopBriefingRoom_IsSetUpOnlyByTheFirstPlayer()
	{
		HostCoop(Hq);
		Assert.Equal(GameMode.MultiCoop, GameInfo.gameMode);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.NotNull(GameObject.Find("BaseFlowManager"));
		Assert.NotNull(BriefingProjectorController.instance);
		PlayerLoop.Reset();
		PlayerLoop.ClearAssets();
		Program.RegisterPrefabs();

		// The hacker who joins him: the briefing room is the host's.
		JoinCoop("KBEHQ", Floor);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		Assert.Null(GameObject.Find("BaseFlowManager"));
		Assert.True(BriefingProjectorController.instance == null);
	}
}
