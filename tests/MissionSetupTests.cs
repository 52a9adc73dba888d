using System;
using System.IO;
using System.Xml;
using Assets.Resources.Scripts.Internal.Playback;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>C: HQ, mission selection, loadout and loading.</summary>
public class MissionSetupTests : GameTest, IDisposable
{
	readonly ITestOutputHelper output;
	readonly StringWriter errors = new StringWriter();
	readonly TextWriter oldError;

	public MissionSetupTests(ITestOutputHelper output)
	{
		this.output = output;
		oldError = Console.Error;
		Console.SetError(errors);
		// The player made a profile in the lobby.
		ProfileManager.CreateNewCurrentProfile("Tester");
		SaveManager.SaveNewProfileData();
		GameInfo.isNetworkSetup = true;
		GameInfo.IsLoadingFromKBE = false;
		LADifficultySettings.ApplyNewPreset(DifficultyLevel.Custom);
		Popup.ClosePopup();
	}

	void IDisposable.Dispose()
	{
		Console.SetError(oldError);
		output.WriteLine(errors.ToString());
		base.Dispose();
	}

	string loaded;

	static GameObject Tagged(string name, string tag, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.tag = tag;
		return go;
	}

	static T Child<T>(GameObject parent, string name, params Type[] components) where T : Component
	{
		GameObject go = Inactive(name, components);
		go.transform.parent = parent.transform;
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// A solo game in the given level, its scene loaded and its agent in it (as the level's start
	// leaves it), with the objectives manager started on the level.
	void Level(string level)
	{
		PlayerLoop.SceneLoader = MissionScene;
		Application.LoadLevel(level);
		PlayerLoop.RunFrame();
		loaded = null;
		LobbyNetworkLogic.SetSinglePlayerInfo();
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		MissionFlowManager.gameHasStarted = false;
		if (PhotonNetwork.room == null)
		{
			PhotonNetwork.offlineMode = true;
			PhotonNetwork.CreateRoom(null);
		}
		Tagged("Katya", "Player", typeof(CharacterController), typeof(PlayerHealth), typeof(TakedownController)).SetActive(true);
		PlayerLoop.Run(1);
		MissionObjectiveManager.instance.InitObjectivesManager();
		PlayerLoop.Run(1);
	}

	// A prefab the game instantiates from Resources or from an inspector reference.
	static GameObject Prefab(string path, params Type[] components)
	{
		GameObject go = Inactive(path.Substring(path.LastIndexOf('/') + 1), components);
		PlayerLoop.RegisterAsset(path, go);
		go.SetActive(true);
		return go;
	}
	// The loading screen: its bar, whose change event tells the completion image, and its labels.
	static void LoadingScreenPrefab()
	{
		GameObject go = Inactive("LoadingScreen", typeof(LoadingScreenManager));
		go.tag = "LoadingScreen";
		var screen = go.GetComponent<LoadingScreenManager>();
		GameObject bar = Inactive("Slider", typeof(UISlider), typeof(LoadingCompletedImage));
		bar.transform.parent = go.transform;
		screen.slider = bar.GetComponent<UISlider>();
		bar.GetComponent<LoadingCompletedImage>().completedLoadingImage = Child<UISprite>(bar, "Completed", typeof(UISprite));
		screen.slider.onChange.Add(new EventDelegate(bar.GetComponent<LoadingCompletedImage>().ValueChange));
		bar.SetActive(true);
		screen.loadingLabel = Child<UILabel>(go, "Loading", typeof(UILabel));
		screen.hintLabel = Child<UILabel>(go, "Hint", typeof(UILabel));
		PlayerLoop.RegisterAsset("LoadingScreen/LoadingScreen", go);
		go.SetActive(true);
	}

	// The world marker of an objective.
	static void MarkerPrefab()
	{
		GameObject marker = Hud("ObjectiveMarker", typeof(PhotonView), typeof(MarkerHandler));
		PlayerLoop.RegisterAsset("ObjectiveMarker", marker);
		marker.SetActive(true);
		Prefab("CompassMarker", typeof(UISprite));
	}

	static void SaveStoryFlag(string flag)
	{
		GlobalStoryDictionary.instance.SetVariable(flag, true);
		SaveManager.instance.SaveProfileData();
	}

	// The HQ's mission selection screen: the list of missions, the game types, the difficulty
	// entries and the play-style ticks, inside the selection panel, and the loadout panel.
	MissionSelectionLoadoutHandler SelectionHud(params string[] missions)
	{
		GameObject root = Inactive("MissionSelectionLoadoutHandler", typeof(MissionSelectionLoadoutHandler));
		var handler = root.GetComponent<MissionSelectionLoadoutHandler>();
		handler.MissionSelectionPanel = Child<UIPanel>(root, "MissionSelectionPanel", typeof(UIPanel));
		handler.LoadoutSelectionPanel = Child<UIPanel>(root, "LoadoutSelectionPanel", typeof(UIPanel));
		handler.LoadoutBackButton = Child<Transform>(handler.LoadoutSelectionPanel.gameObject, "Back").gameObject;
		handler.KatyaModel = Child<Transform>(root, "KatyaModel").gameObject;
		handler.itemselectionManager = Child<ItemSelectionManager>(handler.LoadoutSelectionPanel.gameObject, "Items", typeof(ItemSelectionManager));
		handler.outfitUI = Child<OutfitUI>(handler.LoadoutSelectionPanel.gameObject, "Outfit", typeof(OutfitUI));
		GameObject carrier = Inactive("MissionInfoCarrier", typeof(MissionInfoCarrier));
		carrier.tag = "MissionInfoCarrier";
		PlayerLoop.RegisterAsset("Prefabs/MissionInfoCarrier", carrier);
		carrier.SetActive(true);
		handler.missioninfoCarrier = carrier.GetComponent<MissionInfoCarrier>();
		Child<WeaponsAddonManager>(handler.LoadoutSelectionPanel.gameObject, "Addons", typeof(WeaponsAddonManager));

		GameObject panel = handler.MissionSelectionPanel.gameObject;
		GameObject managerGo = Inactive("MissionSelectionManager", typeof(MissionSelectionManager));
		managerGo.transform.parent = panel.transform;
		var manager = managerGo.GetComponent<MissionSelectionManager>();
		manager.missionImage = Child<UISprite>(managerGo, "Image", typeof(UISprite));
		manager.missionName = Child<UILabel>(managerGo, "Name", typeof(UILabel));
		manager.missionLocation = Child<UILabel>(managerGo, "Location", typeof(UILabel));
		manager.missionTime = Child<UILabel>(managerGo, "Time", typeof(UILabel));
		manager.missionDescription = Child<UILabel>(managerGo, "Description", typeof(UILabel));
		foreach (string mission in missions)
		{
			MissionEntry entry = Entry<MissionEntryLevel>(managerGo, mission);
			entry.GetComponent<LevelSelector>().forceStory = mission == "Mission00_Mexico";
			if (manager.DefaultInitialEntry == null)
			{
				manager.DefaultInitialEntry = entry;
			}
		}
		manager.DefaultInitialGameType = Entry<MissionEntryGameType>(managerGo, "Looping");
		manager.DefaultInitialGameType.GetComponent<MissionEntryGameType>().MissionType = Objective.MissionType.Looping;
		manager.DefaultStoryGameType = Entry<MissionEntryGameType>(managerGo, "Story");
		manager.DefaultStoryGameType.GetComponent<MissionEntryGameType>().MissionType = Objective.MissionType.Story;
		Entry<MissionEntryGameType>(managerGo, "Exfiltrate").GetComponent<MissionEntryGameType>().MissionType = Objective.MissionType.Exfiltrate;

		var difficulty = Child<MissionSelectionDifficulty>(managerGo, "Difficulty", typeof(MissionSelectionDifficulty));
		difficulty.easyDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Easy");
		difficulty.normalDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Normal");
		difficulty.hardDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Hard");
		difficulty.insaneDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Insane");
		difficulty.easyDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "EasyTick", typeof(UISprite));
		difficulty.normalDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "NormalTick", typeof(UISprite));
		difficulty.hardDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "HardTick", typeof(UISprite));
		difficulty.insaneDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "InsaneTick", typeof(UISprite));
		var style = Child<MissionSelectionPlayerStyle>(managerGo, "PlayStyle", typeof(MissionSelectionPlayerStyle));
		style.styleVisualizationAssoc.Add(new PlayStyleCheckboxAssoc { Style = PlayStyle.Ghost, Checkbox = Child<UISprite>(style.gameObject, "GhostTick", typeof(UISprite)) });
		Set(manager, "difficultyController", difficulty);
		Set(manager, "playStyleUIScript", style);
		managerGo.SetActive(true);

		GameObject trigger = Inactive("MissionSelectionTrigger", typeof(BoxCollider), typeof(TriggerMissionSelectionHUD));
		trigger.GetComponent<BoxCollider>().isTrigger = true;
		trigger.transform.position = new Vector3(20f, 0f, 0f);
		trigger.SetActive(true);
		root.SetActive(true);
		PlayerLoop.Run(1);
		return handler;
	}

	static T Entry<T>(GameObject parent, string scene) where T : MissionEntry
	{
		GameObject go = Inactive(scene, typeof(UILabel), typeof(BoxCollider), typeof(NGUIButtonSoundLink), typeof(T));
		go.transform.parent = parent.transform;
		go.GetComponent<LevelSelector>().options = new[] { scene };
		go.GetComponent<MissionEntry>().background = Child<UISprite>(go, "Background", typeof(UISprite));
		go.SetActive(true);
		return go.GetComponent<T>();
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

	// The agent walks into the HQ's mission selection trigger.
	void WalkIntoSelectionTrigger()
	{
		GameObject agent = GameInfoHelper.GetMyAvatar();
		agent.GetComponent<CharacterController>().Move(new Vector3(20f, 0f, 0f));
		PlayerLoop.Run(3);
	}

	[Fact]
	public void J15_ChooseMissionTypeAndDifficulty_SelectsLevelAndPreset()
	{
		Level("KBEHQ");
		MissionSelectionLoadoutHandler handler = SelectionHud("Mission00_Mexico", "CM_Loft");
		WalkIntoSelectionTrigger();
		Assert.True(handler.IsEnabled);
		Assert.True(handler.MissionSelectionPanel.gameObject.activeSelf);

		Find("CM_Loft").SendMessage("OnClick");
		Find("Exfiltrate").SendMessage("OnClick");
		Find("Hard").SendMessage("OnClick");
		PlayerLoop.Run(1);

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
		Level("KBEHQ");
		SelectionHud("Mission00_Mexico", "Mission01_ConstructionSite");
		WalkIntoSelectionTrigger();
		Find("Mission01_ConstructionSite").SendMessage("OnClick");
		Assert.Equal(GameLevels.Mission00_Mexico, LevelTransition.instance.SelectedLevel);
		Assert.Equal(new Color(129f / 255f, 125f / 255f, 125f / 255f, 1f), Find("Mission01_ConstructionSite").GetComponent<UILabel>().color);

		// Back in the HQ after Mexico.
		SaveStoryFlag("Mission00_Done");
		Level("KBEHQ");
		SelectionHud("Mission00_Mexico", "Mission01_ConstructionSite");
		WalkIntoSelectionTrigger();
		Find("Mission01_ConstructionSite").SendMessage("OnClick");
		Assert.Equal(GameLevels.Mission01_ConstructionSite, LevelTransition.instance.SelectedLevel);
		Assert.Equal("COPENHAGEN", MissionSelectionManager.instance.missionName.text);
		Assert.Equal(LobbyCoopMenu.MissionType.STORYLINE, GameInfo.LobbyMissionType);
	}

	[Fact]
	public void J15_StoryOnlyMission_LocksTheGameTypeToStory()
	{
		Level("KBEHQ");
		SelectionHud("Mission00_Mexico", "CM_Loft");
		WalkIntoSelectionTrigger();
		MissionSelectionManager manager = MissionSelectionManager.instance;
		Assert.Equal(Objective.MissionType.Story, manager.CurrentSelectedEntryGameType.MissionType);
		Assert.False(Find("Exfiltrate").GetComponent<BoxCollider>().enabled);
		Find("Exfiltrate").SendMessage("OnClick");
		Assert.Equal(Objective.MissionType.Story, manager.CurrentSelectedEntryGameType.MissionType);

		Find("CM_Loft").SendMessage("OnClick");
		Assert.Equal(Objective.MissionType.Looping, manager.CurrentSelectedEntryGameType.MissionType);
		Assert.True(Find("Exfiltrate").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void J15_CustomDifficulty_IsDroppedOnlyAfterTheConfirmation()
	{
		Level("KBEHQ");
		PopupPrefab();
		GameOptions.instance.DifficultyOptions.PlayerHealth.Value = DifficultyLevel.Normal;
		GameOptions.instance.DifficultyOptions.EnemyHealth.Value = DifficultyLevel.Insane;
		LADifficultySettings.AppliedCustomSetting();
		SelectionHud("CM_Loft");
		WalkIntoSelectionTrigger();
		Assert.Equal("Custom (Normal)", Find("Normal").GetComponent<UILabel>().text);

		Find("Hard").SendMessage("OnClick");
		Assert.Equal(DifficultyLevel.Custom, LADifficultySettings.CurrentDifficultyPreset);
		Assert.True(Popup.IsDisplayingPopup);
		// The popup's first button.
		GameObject.FindGameObjectWithTag("PopupWindow").GetComponent<PopupController>().OKButtonPressed();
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
		Level("KBEHQ");
		MissionSelectionLoadoutHandler handler = SelectionHud("CM_Loft");
		Assert.Single(handler.MissionSelectionDataDictionary);
		Assert.Equal("Loft", handler.MissionSelectionDataDictionary[GameLevels.CM_Loft].Name);
	}

	// The loadout screen's start button; the mission it starts is built as it loads.
	GameObject StartButton()
	{
		LevelPrefabs();
		GameObject button = Active("StartMissionButton", typeof(BoxCollider), typeof(UIButton));
		button.GetComponent<UIButton>().onClick.Add(new EventDelegate(LobbyNetworkLogic.instance.StartGameFromLoadoutHUD));
		return button;
	}

	static T Item<T>(ItemSelectionManager items, string name) where T : ItemEntry
	{
		T item = Child<T>(items.gameObject, name, typeof(T));
		items.AddItem(item);
		return item;
	}

	[Fact]
	public void J16_PickLoadoutAndStart_CarriesTheGearIntoTheMission()
	{
		Level("KBEHQ");
		MissionSelectionLoadoutHandler handler = SelectionHud("Mission00_Mexico", "CM_Loft");
		GameObject loadoutButton = Active("LoadoutButton", typeof(BoxCollider), typeof(UIButton));
		loadoutButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(handler.ButtonLoadMenu_Click));
		GameObject start = StartButton();
		WalkIntoSelectionTrigger();
		Find("CM_Loft").SendMessage("OnClick");
		Find("Exfiltrate").SendMessage("OnClick");
		loadoutButton.SendMessage("OnClick");
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.MissionSelectionPanel.gameObject.activeSelf);
		Assert.True(handler.KatyaModel.activeSelf);

		Item<WeaponEntry>(handler.itemselectionManager, "Pistol").weaponType = WeaponType.RugerMKII;
		Item<AmmoEntry>(handler.itemselectionManager, "Ammo").ammoType = AmmunitionType.Ball;
		Item<GadgetEntry>(handler.itemselectionManager, "Flashbang").gadgetType = GadgetType.GrenadeFlashbang;
		handler.outfitUI.SelectedOutFit = AgentEnum.KatyaCovertOpsWarm;
		start.SendMessage("OnClick");
		Assert.False(handler.IsEnabled);
		Assert.True(GameInfo.IsLoadingFromKBE);
		Assert.Contains(Attachment.AttachmentTypes.Silencer, WeaponsAddonManager.instance.AttachmentsList);
		PlayerLoop.Run(6);

		// The mission spawns the agent in the carried outfit and takes the carried game type.
		Assert.Equal("CM_Loft", loaded);
		Assert.Equal("CM_Loft", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		Assert.StartsWith("Katya_CovertOps_Warm", GameInfoHelper.GetMyAvatar().name);
		Assert.Equal(Objective.MissionType.Exfiltrate, InfoLevel.instance.missionType);
		Assert.Null(GameObject.FindGameObjectWithTag("MissionInfoCarrier"));
	}

	[Fact]
	public void J16_Mexico_StartsWithoutTheLoadoutScreen()
	{
		Level("KBEHQ");
		MissionSelectionLoadoutHandler handler = SelectionHud("Mission00_Mexico", "CM_Loft");
		StartButton();
		WalkIntoSelectionTrigger();
		handler.ButtonLoadMenu_Click();
		Assert.False(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		PlayerLoop.Run(6);
		Assert.Equal("Mission00_Mexico", loaded);
		Assert.Equal(Objective.MissionType.Story, InfoLevel.instance.missionType);
	}

	[Fact]
	public void J16_LevelExitWithLoadout_ForcesTheLoadoutForItsLevel()
	{
		Level("Mission01_ConstructionSite");
		MissionSelectionLoadoutHandler handler = SelectionHud("Mission00_Mexico");
		GameObject start = StartButton();
		GameObject exit = Inactive("LevelExit", typeof(BoxCollider), typeof(LevelTransitionIObject));
		exit.GetComponent<LevelSelector>().options = new[] { "Mission01_Slotsholmen" };
		exit.GetComponent<LevelTransitionIObject>().LoadFromLoadoutSelection = true;
		exit.SetActive(true);
		exit.GetComponent<LevelTransitionIObject>().Action();
		Assert.True(handler.IsEnabled);
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.LoadoutBackButton.activeSelf);
		Assert.Equal(GameLevels.Mission01_Slotsholmen, LevelTransition.instance.SelectedLevel);

		// Back to the mission list is refused.
		handler.ButtonSelectMission_Click();
		Assert.True(handler.LoadoutSelectionPanel.gameObject.activeSelf);
		Assert.False(handler.MissionSelectionPanel.gameObject.activeSelf);

		start.SendMessage("OnClick");
		PlayerLoop.Run(6);
		Assert.Equal("Mission01_Slotsholmen", loaded);
		Assert.Equal(Objective.MissionType.Story, InfoLevel.instance.missionType);
	}

	static GameObject Hud(string name, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		foreach (Type type in components)
		{
			Wire(go.GetComponent(type), go.transform, 1);
		}
		return go;
	}

	// The agent as its outfit's prefab holds it.
	static void AgentPrefab(string outfit)
	{
		GameObject agent = Inactive("Katya_" + outfit, typeof(PhotonView), typeof(CharacterController), typeof(Animator), typeof(Joints),
			typeof(AgentInit), typeof(PlayerHealth), typeof(ArrestController), typeof(AgentPromptController), typeof(AgentAnimationController),
			typeof(AgentLocomotionController), typeof(AgentCoverController), typeof(AgentWeaponController), typeof(Inventory),
			typeof(ClimbController), typeof(TakedownController), typeof(GadgetController), typeof(FallingController), typeof(GetTacticalMapReferences));
		agent.GetComponent<GetTacticalMapReferences>().marker = Child<Transform>(agent, "MapMarker").gameObject;
		agent.tag = "Player";
		PlayerLoop.RegisterAsset("Characters/Player/Variations/Katya_" + outfit, agent);
		agent.SetActive(true);
	}

	// What a mission scene holds when it loads: the managers, the agent's spawner and camera, the
	// intro and the HUDs the start of the level uses.
	void MissionScene(string scene)
	{
		loaded = scene;
		Active("Localization", typeof(LocalizationNetworkViewIcons), typeof(LocalizationConversation), typeof(LocalizationKBE_Backend),
			typeof(LocalizationPrompts), typeof(LocalizationGUI), typeof(LocalizationTutorial), typeof(LocalizationManager));
		Tagged("GameConnectionManager", "GameConnectionManager", typeof(PhotonView), typeof(LobbyNetworkLogic), typeof(MissionFlowManager)).SetActive(true);
		Active("AudioManager", typeof(AudioManager), typeof(AudioBusManager));
		Active("LevelTransition", typeof(PhotonView), typeof(LevelTransition));
		Tagged("SaveManager", "SaveManager", typeof(SaveManager)).SetActive(true);
		Active("GameOptions", typeof(GameOptions), typeof(SetupDefaultKeys));
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		Tagged("InfoLevel", "InfoLevel", typeof(PhotonView), typeof(InfoLevel), typeof(CC_ChannelMixer), typeof(CC_Levels), typeof(Tonemapping), typeof(GlobalFog)).SetActive(true);
		Tagged("AIManager", "AIManager", typeof(PhotonView), typeof(AICoordinator)).SetActive(true);
		Tagged("Hacker", "Hacker", typeof(PhotonView), typeof(HackerController), typeof(HackersControls)).SetActive(true);
		Tagged("FootprintManager", "FootprintManager", typeof(FootprintManager)).SetActive(true);
		Tagged("AIDespawner", "AIDespawner").SetActive(true);
		Active("Managers", typeof(TrajectorySimulation), typeof(GameParametersReader));
		GameObject decals = Tagged("DecalManager", "DecalManager", typeof(BloodSplatterDecalManager));
		decals.GetComponent<BloodSplatterDecalManager>().bloodSplatterDecalsPrefab = Prefab("Decals", typeof(Edelweiss.DecalSystem.DS_Decals));
		decals.SetActive(true);
		// The developer cheats sit in every level; their key handling is not part of these jobs.
		Active("CheatManager", typeof(CheatManager)).GetComponent<CheatManager>().enabled = false;
		Hud("PromptManager", typeof(PromptManager)).SetActive(true);
		Active("ConversationHandler", typeof(PhotonView), typeof(ConversationHandler));
		GameObject conversationHud = Hud("ConversationHUD", typeof(ConversationHUDManager));
		GameObject wheel = conversationHud.GetComponent<ConversationHUDManager>().OptionsWheelGameobj;
		Wire(wheel.AddComponent<OptionsWheelController>(), wheel.transform, 1);
		conversationHud.SetActive(true);
		Active("MissionIntro", typeof(PhotonView), typeof(MissionIntro));
		Hud("ScreenEffects", typeof(FadeScreen), typeof(TypeOnScreen)).SetActive(true);
		Hud("CompassManager", typeof(CompassManager)).SetActive(true);
		Hud("Radar", typeof(AgentRadarManager)).SetActive(true);
		GameObject pcLogin = Hud("PCLoginHUD", typeof(PCLoginHUD));
		pcLogin.GetComponent<PCLoginHUD>().emailManager.inbox.AddComponent<UITable>();
		pcLogin.SetActive(true);
		Hud("LockPickingHUD", typeof(LockPickingHUD)).SetActive(true);
		Hud("KeyPadHUD", typeof(KeyPadNumHUDHandler)).SetActive(true);
		Hud("LevelTransitionPopup", typeof(LevelTransitionAgentPopup)).SetActive(true);
		Hud("ReadablePopUp", typeof(ReadableIObjectPopUp)).SetActive(true);
		GameObject hud = Hud("AgentHUD", typeof(HotbarManager), typeof(AgentHUDManager));
		hud.tag = "AgentHUDElements";
		Child<Camera>(hud, "HUDCamera", typeof(Camera));
		hud.SetActive(true);
		GameObject controls = Tagged("PlayerControls", "PlayerControls", typeof(PlayerControls));
		controls.GetComponent<PlayerControls>().playerPauseMenu = Inactive("PauseMenu");
		controls.SetActive(true);
		GameObject tools = Tagged("HackingTools", "HackingTools");
		Child<EmailClientReferences>(tools, "EmailClient", typeof(EmailClientReferences)).gameObject.SetActive(false);
		tools.SetActive(true);
		Active("HackerManagers", typeof(PhotonView), typeof(NetworkViewLogic), typeof(MissionControllerManager), typeof(CameraEnemyDetection));
		Hud("AgentChat", typeof(AgentTextChatManager)).SetActive(true);
		Tagged("NetworkViewCamera", "NetworkViewCamera", typeof(Camera)).SetActive(true);
		Tagged("ContextMenu", "ContextMenu", typeof(BoxCollider)).SetActive(true);
		Tagged("MissionControllerCamera", "MissionControllerCamera", typeof(Camera)).SetActive(true);
		Active("TacticalMapCamera", typeof(Camera), typeof(CameraFollow));
		GameObject layout = Inactive("NetworkViewLayout", typeof(PhotonView), typeof(NetworkViewLayout), typeof(SetZoomBounds));
		layout.GetComponent<NetworkViewLayout>().networkViewPanel = Child<UIPanel>(layout, "Panel", typeof(UIPanel));
		layout.SetActive(true);
		Hud("ObjectivesHUD", typeof(ObjectiveMessageScreen)).SetActive(true);
		GameObject messages = Inactive("PlayerMessageManager", typeof(PhotonView), typeof(PlayerMessageManager));
		messages.GetComponent<PlayerMessageManager>().messageTable = Child<UITable>(messages, "Table", typeof(UITable));
		messages.GetComponent<PlayerMessageManager>().simpleMessagePrefab = Prefab("SimpleMessage", typeof(UILabel));
		messages.SetActive(true);
		GameObject evaluation = Active("EvaluationHUD", typeof(PhotonView), typeof(MissionEvaluationManager));
		GameObject objectives = Inactive("MissionObjectiveManager", typeof(PhotonView), typeof(MissionObjectiveManager));
		objectives.GetComponent<MissionObjectiveManager>().missionEvaluationHUD = evaluation;
		objectives.SetActive(true);

		GameObject camera = Inactive("AgentCamera", typeof(Camera), typeof(OptionsCamera), typeof(AgentCameraController), typeof(ZoomController),
			typeof(ForwardXZ), typeof(CrossHair), typeof(DepthOfFieldController), typeof(SpyTagCaster));
		camera.tag = "AgentCamera";
		PlayerLoop.RegisterAsset("Prefabs/AgentCamera", camera);
		camera.SetActive(true);
		GameObject init = Tagged("MissionInit", "MissionInit", typeof(MissionInit));
		init.GetComponent<MissionInit>().agentCameraPrefab = camera;
		init.SetActive(true);
		if (scene == "KBEHQSub")
		{
			GeneratorIObject generator = Interactable<GeneratorIObject>("UPSGenerator");
			generator.particles = Child<ParticleSystem>(generator.gameObject, "Sparks", typeof(ParticleSystem));
			GameObject chatter = Inactive("ConversationTrigger KatyaFindServer", typeof(ConversationSceneTrigger));
			chatter.GetComponent<ConversationSceneTrigger>().XmlAsset = new TextAsset("<Conversation/>") { name = "KatyaFindServer" };
			chatter.SetActive(true);
			Trigger("GeneratorTrigger", "ActivateServerGenerator", new Vector3(10f, 0f, 0f));
			Trigger("WrenchTrigger", "PickupWrench", new Vector3(20f, 0f, 0f));
			Trigger("StairsUp", "ReturnToUpstairs", new Vector3(30f, 0f, 0f));
		}
		GameObject spawner = Tagged("AgentSpawner", "AgentOwnedSpawner", typeof(PhotonView), typeof(AgentSpawner));
		spawner.GetComponent<AgentSpawner>().agentEnum = AgentEnum.KatyaLowProfileWarm;
		spawner.SetActive(true);
	}

	[Fact]
	public void J19_LoadALevel_ShowsTheLoadingScreenAndStartsTheGame()
	{
		Level("KBEHQ");
		LevelPrefabs();
		LevelTransition.instance.SelectedLevel = GameLevels.KBEHQSub;
		LevelTransition.instance.LoadSelectedLevel();
		PlayerLoop.Run(3);
		Assert.Equal("KBEHQSub", loaded);
		Assert.NotNull(LoadingScreenManager.instance);
		Assert.Equal("LOADING", LoadingScreenManager.instance.loadingLabel.text);
		// One of the hints of this part of the story.
		string hint = LoadingScreenManager.instance.hintLabel.text;
		Assert.Contains(LocalizationGUI.instance.Localized_Data, entry => entry.Key.StartsWith("LoadingHint") && entry.Value.ToUpperInvariant() == hint);
		// The bar fills, the completion image fades in, then the intro types where and when.
		PlayerLoop.Run(180);
		Assert.True(LoadingScreenManager.instance == null);
		Assert.False(MissionFlowManager.gameHasStarted);
		PlayerLoop.Run(360);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal("Headquarters", InfoLevel.instance.missionLocation);
		Assert.Equal("12:00", InfoLevel.instance.missionTimeCVSFile);
		Assert.Equal(Objective.Status.Active, MissionObjectiveManager.instance.MissionObjectivesDict["FixTheServers"].status);
		Assert.True(File.Exists(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionStart)));
	}

	[Fact]
	public void J19_LevelTransition_StartsWithoutTheIntro()
	{
		Level("KBEHQ");
		LevelPrefabs();
		GameObject exit = Inactive("StairsDown", typeof(BoxCollider), typeof(LevelTransitionIObject));
		exit.GetComponent<LevelSelector>().options = new[] { "KBEHQSub" };
		exit.SetActive(true);
		exit.GetComponent<LevelTransitionIObject>().Action();
		PlayerLoop.Run(185);
		Assert.Equal("KBEHQSub", loaded);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal(SaveManager.GameLoading.NotLoading, MissionFlowManager.LoadingType);
		Assert.DoesNotContain("should have been resolved", errors.ToString());
	}

	// An interactable object, found by the level script through its own tag.
	static T Interactable<T>(string tag) where T : InteractableObject
	{
		GameObject go = Tagged(tag, "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(T));
		go.GetComponent<T>().tag = tag;
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	// A level script's trigger: walking into it runs the named function of the level's objectives.
	static MissionObjectiveTrigger Trigger(string name, string function, Vector3 position)
	{
		GameObject go = Inactive(name, typeof(MissionObjectiveTrigger));
		go.tag = "InteractableObject";
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<MissionScriptFunction>().function = new[] { function };
		go.transform.position = position;
		go.SetActive(true);
		return go.GetComponent<MissionObjectiveTrigger>();
	}

	static void WalkTo(float x)
	{
		GameObject agent = GameInfoHelper.GetMyAvatar();
		agent.GetComponent<CharacterController>().Move(new Vector3(x, 0f, 0f) - agent.transform.position);
		PlayerLoop.Run(5);
	}

	static Objective.Status Goal(string id)
	{
		return MissionObjectiveManager.instance.MissionObjectivesDict[id].status;
	}

	// The prefabs a level's load and start instantiate; the scenes loaded from here on are built.
	void LevelPrefabs()
	{
		LoadingScreenPrefab();
		AgentPrefab("LowProfile_Warm");
		AgentPrefab("CovertOps_Warm");
		Prefab("NetworkCommunication/LevelTransition", typeof(PhotonView), typeof(LevelTransition));
		Prefab("Items/Weapons/Gunprefab", typeof(PhotonView), typeof(Weapon));
		MarkerPrefab();
		PlayerLoop.SceneLoader = MissionScene;
	}

	// From the HQ to the level chosen, through its loading screen and intro, until it has started.
	void Play(string level)
	{
		Level("KBEHQ");
		LevelPrefabs();
		LevelTransition.instance.SelectNewLevel(level);
		LevelTransition.instance.LoadSelectedLevel();
		PlayerLoop.Run(550);
	}

	// From the HQ's stairs down to the basement, as the level's trigger runs it, until it has started.
	void StairsDown()
	{
		LevelPrefabs();
		MissionObjectiveTrigger stairs = Trigger("StairsDown", "TransportToSublevel", new Vector3(5f, 0f, 0f));
		MissionObjectiveManager.instance.TriggerFunction(stairs);
		PlayerLoop.Run(550);
	}

	[Fact]
	public void J18_StairsDown_OpenOnlyDuringTheServerTask()
	{
		Level("KBEHQ");
		MissionObjectiveTrigger stairs = Trigger("StairsDown", "TransportToSublevel", new Vector3(5f, 0f, 0f));
		MissionObjectiveManager.instance.TriggerFunction(stairs);
		PlayerLoop.Run(3);
		Assert.Null(loaded);

		LocalStoryDictionary.instance.SetVariable("FixTheServersActive", true);
		StairsDown();
		Assert.Equal("KBEHQSub", loaded);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal(Objective.Status.Active, Goal("FixTheServers"));
	}

	[Fact]
	public void J18_FixTheServers_TheGeneratorNeedsTheWrench()
	{
		Level("KBEHQ");
		LocalStoryDictionary.instance.SetVariable("FixTheServersActive", true);
		StairsDown();

		WalkTo(10f);
		Assert.Equal(Objective.Status.Active, Goal("FindWrench"));
		Assert.False(GlobalStoryDictionary.instance.GetBool("FixedHQServers"));
		WalkTo(30f);
		Assert.Equal("KBEHQSub", loaded);

		WalkTo(20f);
		Assert.Equal(Objective.Status.Completed, Goal("FindWrench"));
		WalkTo(10f);
		Assert.True(GlobalStoryDictionary.instance.GetBool("FixedHQServers"));
		Assert.Equal(Objective.Status.Completed, Goal("FixTheServers"));
		Assert.Equal(Objective.Status.Active, Goal("ReturnToSarah"));
		Assert.True(File.Exists(GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.MissionProgress)));

		WalkTo(30f);
		PlayerLoop.Run(3);
		Assert.Equal("KBEHQ", loaded);
	}

	[Fact]
	public void J18_BugThePhones_TheThirdMarksTheHqBugged()
	{
		Level("KBEHQ");
		var switches = new[] { "Josiah", "Sarah", "Radko" };
		foreach (string name in switches)
		{
			Interactable<BuggableCircuitBreakerIObject>("PhoneSwitch" + name).IsDeactivated = true;
		}
		MarkerPrefab();
		MissionObjectiveManager.instance.ExecuteScriptFunction("BeginBuggingSidemission");
		Assert.False(MiscUtils.GetFirstInteractableObjectByTag("PhoneSwitchSarah").IsDeactivated);
		Assert.Equal(Objective.Status.Active, Goal("BugPhoneSarah"));

		string hqSave = GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, GamePaths.SaveType.Headquarters);
		foreach (string name in switches)
		{
			Assert.False(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
			Assert.False(MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey("BugPhoneEnd"));
			MissionObjectiveManager.instance.TriggerFunction(Trigger("Phone" + name, "Phone" + name + "Bugged", Vector3.zero));
			Assert.Equal(Objective.Status.Completed, Goal("BugPhone" + name));
			Assert.True(File.Exists(hqSave));
		}
		Assert.True(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
		Assert.Equal(Objective.Status.Active, Goal("BugPhoneEnd"));
	}

	[Fact]
	public void J20_PressH_SwitchesBetweenAgentAndHacker()
	{
		Play("CM_Loft");
		Assert.True(MissionFlowManager.gameHasStarted);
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
	}

	// The HQ's briefing room: the base set-up spawns the briefing simulator with its projector.
	Light BriefingRoom()
	{
		Prefab("Base/BaseFlowManager", typeof(PhotonView), typeof(BaseFlowManager));
		GameObject simulator = Inactive("BriefingSimulator", typeof(PhotonView), typeof(Light), typeof(BriefingProjectorController));
		simulator.GetComponent<BriefingProjectorController>().projectorLight = simulator.GetComponent<Light>();
		PlayerLoop.RegisterAsset("BriefingSimulator", simulator);
		simulator.SetActive(true);
		Active("BaseInit", typeof(PhotonView), typeof(BaseInit));
		PlayerLoop.Run(2);
		return BriefingProjectorController.instance == null ? null : BriefingProjectorController.instance.projectorLight;
	}

	[Fact]
	public void J17_ProjectorSlideNode_ShowsTheSlideInTheBriefingRoom()
	{
		LobbyNetworkLogic.SetSinglePlayerInfo();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
		var slide = new Texture2D(4, 4);
		PlayerLoop.RegisterAsset("Textures/ProjectorCookies/London", slide);
		Light projector = BriefingRoom();
		Assert.NotNull(GameObject.Find("BaseFlowManager"));

		var script = new XmlDocument();
		// A briefing conversation's slide node (its type and parameter from Resources/Domain).
		script.LoadXml("<Node Id=\"n1\" Guid=\"84d805e1-4373-528a-b24d-8c3e00f3d568\"><Parameter guid=\"f9904587-7b98-5e2e-a2c5-6843dadd7300\" value=\"London\"/></Node>");
		var node = new CNode(script.DocumentElement);
		var logic = (CNodeLogic)Activator.CreateInstance(CGlobalData.Instance.GetNodeLogicTypeForNode(node));
		logic.Init(node, null);
		logic.Start(0f);
		Assert.True(logic.IsDone);
		Assert.Same(slide, projector.cookie);
	}

	[Fact]
	public void J17_CoopBriefingRoom_IsSetUpOnlyByTheFirstPlayer()
	{
		LobbyNetworkLogic.SetMultiplayerInfo();
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.ConnectUsingSettings("v1061");
		PlayerLoop.Run(3);
		PhotonNetwork.CreateRoom("coop");
		PlayerLoop.Run(3);
		Assert.NotNull(BriefingRoom());
		PlayerLoop.Reset();
		PlayerLoop.ClearAssets();

		PhotonNetwork.ConnectUsingSettings("v1061");
		PlayerLoop.Run(3);
		PhotonNetwork.CreateRoom("coop2");
		PlayerLoop.Run(3);
		PhotonHost.JoinRoom("Hacker");
		PlayerLoop.Run(3);
		Assert.Null(BriefingRoom());
	}

	[Fact]
	public void J20_PressH_InTheHq_KeepsTheAgentView()
	{
		Play("KBEHQ");
		Assert.True(MissionFlowManager.gameHasStarted);
		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.False(PlayerControls.instance.IsHackerViewActive);
	}
}
