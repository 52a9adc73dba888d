using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>B: lobby, solo and co-op games, roles and disconnects, level sync, text chat.</summary>
public class LobbyTests : GameTest
{
	readonly List<string> loaded = new List<string>();
	MainMenuLobbyManager menu;
	LobbyCoopMenu coop;
	TextChatMessageManager textChat;
	AgentTextChatManager agentChat;
	HackerTextChatManager hackerChat;
	UILabel consoleText;

	public LobbyTests()
	{
		// Set up once before: LobbyNetworkLogic.Start's own setup is for a scene started directly.
		GameInfo.isNetworkSetup = true;
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.gameRoleID = GameRoleID.AgentOne;
		GameInfo.isServer = false;
		GameInfo.isClient = false;
		GameInfo.LobbyGameType = LobbyCoopMenu.GameType.PUBLIC;
		GameInfo.LobbyMissionType = LobbyCoopMenu.MissionType.STORYLINE;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		MissionFlowManager.gameHasStarted = false;
		PopupPrefab();
		PlayerLoop.SceneLoader = LoadScene;
	}

	// ---- the scenes ----

	// The managers of every scene, and the menus of the lobby.
	void LoadScene(string scene)
	{
		loaded.Add(scene);
		List<GameObject> objects = new List<GameObject>();
		GameObject connection = Inactive("GameConnectionManager", typeof(PhotonView), typeof(LobbyNetworkLogic), typeof(MissionFlowManager));
		connection.tag = "GameConnectionManager";
		objects.Add(connection);
		objects.Add(Inactive("LevelTransition", typeof(LevelTransition)));
		objects.Add(LocalizationObject());
		if (scene == "Lobby")
		{
			objects.AddRange(LobbyMenus());
		}
		else if (scene != "IntroCinematic")
		{
			objects.AddRange(MissionManagers());
		}
		foreach (GameObject go in objects)
		{
			go.SetActive(true);
		}
	}

	IEnumerable<GameObject> LobbyMenus()
	{
		GameObject hud = Inactive("menu_LobbyHUD");
		GameObject lobby = Inactive("MultiplayerLobby", typeof(LobbyCoopMenu));
		coop = lobby.GetComponent<LobbyCoopMenu>();
		coop.MainMenuHUD = hud;
		coop.GameTypeDropdown = Dropdown(lobby, "GameType", "PUBLIC", "PRIVATE");
		coop.MissionTypeDropdown = Dropdown(lobby, "MissionType", "STORYLINE", "CHALLENGE", "HEADQUARTERS");
		GameObject main = Inactive("MainMenu", typeof(MainMenuLobbyManager));
		menu = main.GetComponent<MainMenuLobbyManager>();
		menu.MainMenuHUD = hud;
		menu.MultiplayerLobby = lobby;
		menu.MultiplayerTestHUD = Inactive("MultiplayerTestHUD");
		menu.MissionSelectionLoadoutManager = Inactive("MissionSelectionLoadoutManager");
		menu.ProfileDropdownList = Dropdown(hud, "Profiles");
		menu.ProfileDropdownList.translateItems = false;
		// The new-profile popup stays hidden while a profile exists.
		GameObject newProfile = Under(hud, "NewProfilePopup", typeof(NewProfilePopupManager));
		newProfile.SetActive(false);
		menu.newProfilePopup = newProfile.GetComponent<NewProfilePopupManager>();
		return new[] { hud, lobby, main, menu.MultiplayerTestHUD, menu.MissionSelectionLoadoutManager };
	}

	// The managers of a mission scene that the co-op callbacks reach.
	static IEnumerable<GameObject> MissionManagers()
	{
		GameObject hud = Inactive("AgentHUD");
		hud.tag = "AgentHUDElements";
		Under(hud, "HUDCamera", typeof(Camera));
		GameObject controls = Inactive("PlayerControls", typeof(PlayerControls));
		controls.tag = "PlayerControls";
		// Its per-frame input is the field jobs'; here it only hands out its events.
		controls.GetComponent<PlayerControls>().enabled = false;
		GameObject info = Inactive("InfoLevel", typeof(InfoLevel));
		info.tag = "InfoLevel";
		GameObject hacker = Inactive("Hacker", typeof(PhotonView), typeof(HackerController), typeof(UnlockProgressionManager));
		hacker.tag = "Hacker";
		GameObject prompts = Inactive("PromptManager", typeof(PromptManager));
		prompts.GetComponent<PromptManager>().promptLabel = Under(prompts, "Prompt", typeof(UILabel)).GetComponent<UILabel>();
		GameObject messages = Inactive("PlayerMessages", typeof(PhotonView), typeof(PlayerMessageManager));
		PlayerMessageManager messageManager = messages.GetComponent<PlayerMessageManager>();
		messageManager.messageTable = Under(messages, "Table", typeof(UITable)).GetComponent<UITable>();
		messageManager.simpleMessagePrefab = Inactive("Message");
		Under(messageManager.simpleMessagePrefab, "Text", typeof(UILabel));
		PlayerLoop.RegisterAsset("Message", messageManager.simpleMessagePrefab);
		messageManager.simpleMessagePrefab.SetActive(true);
		return new[] { hud, controls, info, hacker, prompts, messages, Inactive("SaveManager", typeof(SaveManager)),
			Inactive("ConversationHandler", typeof(PhotonView), typeof(ConversationHandler)) };
	}

	static DropdownList Dropdown(GameObject parent, string name, params string[] items)
	{
		GameObject go = Under(parent, name, typeof(UISprite), typeof(DropdownList));
		DropdownList dropdown = go.GetComponent<DropdownList>();
		dropdown.DefaultLabel = Under(go, "Label", typeof(UILabel)).GetComponent<UILabel>();
		dropdown.ArrowSprite = Under(go, "Arrow", typeof(UISprite)).GetComponent<UISprite>();
		dropdown.DropdownListItems = new List<string>(items);
		return dropdown;
	}
	// The loading screen prefab LoadingScreenManager.LoadingBarValue instantiates.
	static void LoadingScreenPrefab()
	{
		GameObject go = Inactive("LoadingScreen", typeof(LoadingScreenManager));
		go.tag = "LoadingScreen";
		LoadingScreenManager screen = go.GetComponent<LoadingScreenManager>();
		screen.slider = Under(go, "Slider", typeof(UISlider)).GetComponent<UISlider>();
		screen.loadingLabel = Under(go, "Loading", typeof(UILabel)).GetComponent<UILabel>();
		screen.hintLabel = Under(go, "Hint", typeof(UILabel)).GetComponent<UILabel>();
		PlayerLoop.RegisterAsset("LoadingScreen/LoadingScreen", go);
		go.SetActive(true);
	}

	static PopupController ShownPopup()
	{
		return UnityEngine.Object.FindObjectOfType<PopupController>();
	}

	// A profile with its save, the story flags given, then the lobby scene.
	void Lobby(params string[] doneFlags)
	{
		ProfileManager.CreateNewCurrentProfile("Katya");
		SaveManager.SaveNewProfileData();
		if (doneFlags.Length > 0)
		{
			Dictionary<string, object> flags = new Dictionary<string, object>();
			foreach (string flag in doneFlags)
			{
				flags[flag] = true;
			}
			SaveManager.OverrideGlobalDictionary(ProfileManager.CurrentProfile.Number, GlobalStoryDictionary.SerializeGlobalDictionary(flags));
		}
		Application.LoadLevel("Lobby");
		PlayerLoop.Run(2);
	}

	// A save of the current profile, as the game writes it (only the level matters here).
	static void SaveMission(GamePaths.SaveType type, string level)
	{
		MissionSaveData data = new MissionSaveData();
		data.gameLevel = level;
		IoUtil.SerializeToBinaryFile(data, GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, type));
	}

	// Co-op from the main menu: connected, in the lobby, the co-op panel shown.
	void Online()
	{
		menu.StartCoopGame();
		PlayerLoop.Run(2);
	}

	// Another client's co-op room as the lobby lists it once its host is in the game.
	static Room HostRoom(string name, string gameType, string missionType)
	{
		RoomOptions options = new RoomOptions();
		options.maxPlayers = 2;
		options.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "Mode", "Coop" }, { "AgentOne", "1" },
			{ LobbyNetworkLogic.GAMETYPE, gameType }, { LobbyNetworkLogic.MISSIONTYPE, missionType } };
		options.customRoomPropertiesForLobby = new[] { LobbyNetworkLogic.MISSIONTYPE, LobbyNetworkLogic.GAMETYPE };
		return PhotonHost.CreateRoom(name, options, "Host");
	}

	// The host from the main menu: a co-op room, then headquarters (the tutorial done).
	void HostInHeadquarters()
	{
		Lobby("Mission00_Done");
		Online();
		coop.OnHostClicked();
		PlayerLoop.Run(1);
	}

	// A client from the main menu: joins the public headquarters room and is given the hacker's slot by its host.
	Room JoinAsHacker()
	{
		Room room = HostRoom("Headquarters", "PUBLIC", "HEADQUARTERS");
		Lobby();
		Online();
		coop.MissionTypeDropdown.SelectItem(2);
		coop.OnJoinClicked();
		PlayerLoop.Run(1);
		room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MCOne", PhotonNetwork.player.ID.ToString() } });
		PlayerLoop.Run(1);
		return room;
	}

	// The room list of the lobby: a row per listed room, and the join button.
	static SetRoomTuples RoomList()
	{
		GameObject row = Inactive("GameTuple", typeof(UIToggle), typeof(UIDragScrollView), typeof(SetAvailableGameTuple), typeof(SelectGameTuple));
		SetAvailableGameTuple tuple = row.GetComponent<SetAvailableGameTuple>();
		tuple.gameName = Under(row, "Name", typeof(UILabel)).GetComponent<UILabel>();
		tuple.noOfPlayers = Under(row, "Players", typeof(UILabel)).GetComponent<UILabel>();
		tuple.maxNumberOfPlayer = Under(row, "MaxPlayers", typeof(UILabel)).GetComponent<UILabel>();
		tuple.lockIcon = Under(row, "Lock", typeof(UISprite)).GetComponent<UISprite>();
		PlayerLoop.RegisterAsset("GameTuple", row);
		row.SetActive(true);
		GameObject go = Inactive("RoomList", typeof(UIScrollView), typeof(SetRoomTuples));
		SetRoomTuples list = go.GetComponent<SetRoomTuples>();
		list.tuplePrefab = row;
		list.grid = Under(go, "Grid", typeof(UIGrid));
		list.warning = Under(go, "NoGames");
		list.joinGameButton = Under(go, "Join", typeof(JoinRoom));
		go.SetActive(true);
		return list;
	}

	// The agent's popup at a level exit (hidden until an exit asks).
	static LevelTransitionAgentPopup AgentLeavePopup()
	{
		GameObject go = Inactive("LevelTransitionPopup", typeof(LevelTransitionAgentPopup));
		LevelTransitionAgentPopup popup = go.GetComponent<LevelTransitionAgentPopup>();
		popup.label_WishLeave = Under(go, "WishLeave", typeof(UILabel)).GetComponent<UILabel>();
		popup.label_waitingHacker = Under(go, "WaitingHacker", typeof(UILabel)).GetComponent<UILabel>();
		popup.buttonAccept = Under(go, "Accept", typeof(UIButton), typeof(LevelTransitionPopUpBtn));
		popup.buttonCancel = Under(go, "Cancel", typeof(UIButton), typeof(LevelTransitionPopUpBtn));
		popup.buttonCancel.GetComponent<LevelTransitionPopUpBtn>().functionality = LevelTransitionPopUpBtn.ButtonFunctionality.Cancel;
		go.SetActive(true);
		return popup;
	}

	// A level exit to the given scene, and the agent's popup it opens.
	static LevelTransitionIObject Exit(string level)
	{
		GameObject exit = Inactive("Exit", typeof(LevelTransitionIObject));
		exit.GetComponent<LevelSelector>().options = new[] { level };
		exit.SetActive(true);
		PlayerLoop.Run(1);
		return exit.GetComponent<LevelTransitionIObject>();
	}

	// A co-op game under way, the partner in the room, and the chat: the agent's window and input, the
	// hacker's input that writes into the console.
	void ChatGame(GameRole role)
	{
		PhotonNetwork.ConnectUsingSettings(GameInfo.GameVersion.ToString());
		PlayerLoop.Run(1);
		PhotonNetwork.playerName = "Katya";
		PhotonNetwork.CreateRoom("Game", null, TypedLobby.Default);
		PlayerLoop.Run(1);
		PhotonHost.JoinRoom("Partner");
		GameInfo.gameMode = GameMode.MultiCoop;
		GameInfo.gameRole = role;
		MissionFlowManager.gameHasStarted = true;
		GameObject console = Inactive("Console", typeof(PhotonView), typeof(ConsoleWindow));
		console.tag = "Console";
		ConsoleWindow window = console.GetComponent<ConsoleWindow>();
		window.fileSystem = new TextAsset("<FileSystem><Documents/></FileSystem>");
		window.usernames = new[] { "admin" };
		window.passwords = new[] { "admin" };
		window.suspiciousMeter = new Material((Shader)null);
		window.ConsoleTextLabel = Under(console, "Text", typeof(UILabel)).GetComponent<UILabel>();
		window.scrollbarConsole = Under(console, "Scrollbar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		GameObject lines = Inactive("ConsoleLines", typeof(UITextList));
		consoleText = Under(lines, "Label", typeof(UILabel)).GetComponent<UILabel>();
		consoleText.tag = "consoleLabel";
		lines.SetActive(true);
		console.SetActive(true);
		textChat = Active("TextChat", typeof(PhotonView), typeof(TextChatMessageManager)).GetComponent<TextChatMessageManager>();
		GameObject agent = Inactive("AgentChat", typeof(AgentTextChatManager));
		agentChat = agent.GetComponent<AgentTextChatManager>();
		agentChat.UiTextList = Under(agent, "Lines", typeof(UITextList)).GetComponent<UITextList>();
		agentChat.UiTextList.textLabel = Under(agentChat.UiTextList.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		agentChat.InputControl = ChatInput(agent);
		agentChat.EntryLabel = agentChat.InputControl.label;
		agent.SetActive(true);
		GameObject hacker = Inactive("HackerChat", typeof(HackerTextChatManager));
		hackerChat = hacker.GetComponent<HackerTextChatManager>();
		hackerChat.InputControl = ChatInput(hacker);
		hackerChat.EntryLabel = hackerChat.InputControl.label;
		hacker.SetActive(true);
		PlayerLoop.Run(1);
	}

	static UIInput ChatInput(GameObject chat)
	{
		UIInput input = Under(chat, "Input", typeof(UIInput)).GetComponent<UIInput>();
		input.label = Under(input.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		return input;
	}

	// ---- J9: play solo ----

	[Fact]
	public void J09_StartSoloGame_WithoutSave_GoesOfflineAndLoadsIntroCinematic()
	{
		Lobby();
		menu.StartSoloGame();
		PlayerLoop.Run(1);
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
		Assert.Equal(GameMode.Single, GameInfo.gameMode);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.True(GameInfo.isServer);
		Assert.Equal("IntroCinematic", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true, "Mission02_London", SaveManager.GameLoading.MissionProgressData)]
	[InlineData(false, "KBEHQ", SaveManager.GameLoading.NotLoading)]
	public void J09_SavedMission_PopupLoadsTheMissionOrHeadquarters(bool continueMission, string level, SaveManager.GameLoading loading)
	{
		Lobby("Mission00_Done");
		SaveMission(GamePaths.SaveType.MissionProgress, "Mission02_London");
		menu.StartSoloGame();
		PopupController popup = ShownPopup();
		// The mission's name from the mission selection table, in the highlight colour.
		Assert.Contains("[68ace1]LONDON[-]", popup.UiLabel.text);
		Assert.False(PhotonNetwork.inRoom);
		if (continueMission)
		{
			popup.OKButtonPressed();
		}
		else
		{
			popup.CancelButtonPressed();
		}
		PlayerLoop.Run(1);
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Equal(loading, MissionFlowManager.LoadingType);
	}

	// ---- J10: host a co-op game ----

	[Fact]
	public void J10_HostPrivateCoopGame_MakesHiddenTwoPlayerRoomAndLoadsHeadquarters()
	{
		Lobby("Mission00_Done");
		menu.StartCoopGame();
		Assert.True(Popup.IsDisplayingPopup);
		PlayerLoop.Run(2);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.False(Popup.IsDisplayingPopup);
		Assert.True(coop.gameObject.activeInHierarchy);
		Assert.False(menu.MainMenuHUD.activeSelf);
		coop.GameTypeDropdown.SelectItem(1);
		coop.OnHostClicked();
		PlayerLoop.Run(1);
		Room room = PhotonNetwork.room;
		Assert.NotNull(room);
		Assert.False(room.visible);
		Assert.Equal(2, room.maxPlayers);
		Assert.Equal("Coop", room.customProperties["Mode"]);
		Assert.Equal("PRIVATE", room.customProperties[LobbyNetworkLogic.GAMETYPE]);
		Assert.Equal(PhotonNetwork.player.ID.ToString(), room.customProperties["AgentOne"]);
		Assert.Equal(GameMode.MultiCoop, GameInfo.gameMode);
		Assert.Equal(GameRoleID.AgentOne, GameInfo.gameRoleID);
		Assert.True(GameInfo.isServer);
		Assert.Equal("KBEHQ", Application.loadedLevelName);
	}

	// ---- J11: join a co-op game ----

	[Fact]
	public void J11_JoinClicked_JoinsPublicRoomOfTheTypeAsHacker()
	{
		HostRoom("Private", "PRIVATE", "HEADQUARTERS");
		HostRoom("Story", "PUBLIC", "STORYLINE");
		Room room = HostRoom("Headquarters", "PUBLIC", "HEADQUARTERS");
		Lobby();
		Online();
		coop.MissionTypeDropdown.SelectItem(2);
		coop.OnJoinClicked();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["JOINING_GAME"], ShownPopup().UiLabel.text);
		PlayerLoop.Run(1);
		Assert.Same(room, PhotonNetwork.room);
		Assert.False(Popup.IsDisplayingPopup);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		// The host, master of the room, gives the newcomer the hacker's slot.
		room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MCOne", PhotonNetwork.player.ID.ToString() } });
		PlayerLoop.Run(1);
		Assert.Equal(GameRoleID.MCOne, GameInfo.gameRoleID);
		Assert.Equal(GameMode.MultiCoop, GameInfo.gameMode);
		Assert.False(GameInfo.isServer);
		Assert.True(GameInfo.isClient);
	}

	[Fact]
	public void J11_NoOpenPublicRoomOfTheType_ShowsNoGamesFound()
	{
		HostRoom("Private", "PRIVATE", "STORYLINE");
		HostRoom("Challenge", "PUBLIC", "CHALLENGE");
		Lobby();
		Online();
		coop.MissionTypeDropdown.SelectItem(0);
		coop.OnJoinClicked();
		PlayerLoop.Run(1);
		Assert.False(PhotonNetwork.inRoom);
		PopupController popup = ShownPopup();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["NO_GAMES_FOUND_FOR_TYPE"], popup.UiLabel.text);
		popup.OKButtonPressed();
		Assert.False(Popup.IsDisplayingPopup);
	}

	[Fact]
	public void J11_PickRoomFromList_JoinsItAsHacker()
	{
		LoadingScreenPrefab();
		Lobby();
		SetRoomTuples list = RoomList();
		Online();
		Assert.True(list.warning.activeSelf);
		Assert.False(list.joinGameButton.activeSelf);
		Room room = HostRoom("Headquarters", "PUBLIC", "HEADQUARTERS");
		PlayerLoop.Run(1);
		Assert.False(list.warning.activeSelf);
		Assert.Equal(1, list.grid.transform.childCount);
		Assert.True(list.joinGameButton.activeSelf);
		GameObject row = list.grid.transform.GetChild(0).gameObject;
		Assert.Equal("Headquarters", row.GetComponent<SetAvailableGameTuple>().gameName.text);
		row.SendMessage("OnClick");
		list.joinGameButton.SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.Same(room, PhotonNetwork.room);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
	}

	// ---- J12: roles and disconnects ----

	[Fact]
	public void J12_HackerJoinsAndLeaves_HostFillsAndFreesTheHackerSlot()
	{
		HostInHeadquarters();
		PhotonPlayer hacker = PhotonHost.JoinRoom("Hacker");
		PlayerLoop.Run(1);
		Room room = PhotonNetwork.room;
		Assert.Equal(hacker.ID.ToString(), room.customProperties["MCOne"]);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.Equal(GameRoleID.AgentOne, GameInfo.gameRoleID);
		PhotonHost.LeaveRoom(hacker);
		PlayerLoop.Run(1);
		Assert.False(room.customProperties.ContainsKey("MCOne"));
		Assert.Equal(PhotonNetwork.player.ID.ToString(), room.customProperties["AgentOne"]);
		Assert.False(Popup.IsDisplayingPopup);
		// The connection to the server drops: the host is told, and its button leads to the menu.
		PhotonNetwork.Disconnect();
		PlayerLoop.Run(1);
		PopupController popup = ShownPopup();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["DisconnectedFromPhoton"], popup.UiLabel.text);
		popup.OKButtonPressed();
		PlayerLoop.Run(1);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	[Fact]
	public void J12_HostLeaves_HackerIsToldAndGoesBackToTheMenu()
	{
		Room room = JoinAsHacker();
		LevelTransition.instance.SendMessage("SendMCToNewLevel", "KBEHQ");
		PlayerLoop.Run(1);
		PhotonHost.LeaveRoom(PhotonNetwork.masterClient);
		PlayerLoop.Run(1);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.False(room.customProperties.ContainsKey("AgentOne"));
		PopupController popup = ShownPopup();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["ServerDisconnected"], popup.UiLabel.text);
		popup.OKButtonPressed();
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		PlayerLoop.Run(1);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	// ---- J13: both players on the same level ----

	[Theory]
	[InlineData("Mission02_London", "STORYLINE")]
	[InlineData("CM_Loft", "CHALLENGE")]
	[InlineData("HotelSafehouse", "HEADQUARTERS")]
	public void J13_HostLoadsLevel_RecordsItAndItsTypeInTheRoomAndLoadsIt(string level, string missionType)
	{
		LoadingScreenPrefab();
		HostInHeadquarters();
		PhotonHost.JoinRoom("Hacker");
		PlayerLoop.Run(1);
		LevelTransition.instance.SelectNewLevel(level);
		LevelTransition.instance.LoadSelectedLevel();
		Room room = PhotonNetwork.room;
		Assert.Equal(level, room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		Assert.Equal(missionType, room.customProperties[LobbyNetworkLogic.MISSIONTYPE]);
		Assert.NotNull(GameObject.FindGameObjectWithTag("LoadingScreen"));
		PlayerLoop.Run(1);
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void J13_HostSendsHackerToLevel_HackerHoldsMessagesUntilItIsThere()
	{
		JoinAsHacker();
		LevelTransition.instance.SendMessage("SendMCToNewLevel", "KBEHQ");
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		PlayerLoop.Run(1);
		Assert.Equal("KBEHQ", Application.loadedLevelName);
		Assert.True(PhotonNetwork.isMessageQueueRunning);
		// The host restarts the level.
		LevelTransition.instance.SendMessage("MCRestartLevel");
		PlayerLoop.Run(1);
		Assert.Equal(new[] { "Lobby", "KBEHQ", "KBEHQ" }, loaded);
	}

	[Fact]
	public void J13_AgentAtExit_LeavesOnlyWhenTheHackerAccepts()
	{
		LoadingScreenPrefab();
		HostInHeadquarters();
		PhotonHost.JoinRoom("Hacker");
		LevelTransitionAgentPopup popup = AgentLeavePopup();
		LevelTransitionIObject door = Exit("Mission02_London");
		door.TriggerAction();
		Assert.True(popup.IsVisible);
		popup.buttonAccept.SendMessage("OnClick");
		Assert.True(popup.label_waitingHacker.gameObject.activeSelf);
		// The hacker's answer, by RPC: first no, then yes.
		LevelTransition.instance.SendMessage("AnswerLevelTransitionToAgent_RPC", false);
		Assert.False(popup.IsVisible);
		Assert.NotEqual("Mission02_London", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		door.TriggerAction();
		popup.buttonAccept.SendMessage("OnClick");
		LevelTransition.instance.SendMessage("AnswerLevelTransitionToAgent_RPC", true);
		Assert.Equal(SaveManager.GameLoading.LevelTransition, MissionFlowManager.LoadingType);
		Assert.Equal("Mission02_London", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		PlayerLoop.Run(1);
		Assert.Equal("Mission02_London", Application.loadedLevelName);
	}

	[Fact]
	public void J13_AgentAloneInCoopAtExit_PausesThenLeavesWithoutAsking()
	{
		LoadingScreenPrefab();
		HostInHeadquarters();
		LevelTransitionAgentPopup popup = AgentLeavePopup();
		LevelTransitionIObject door = Exit("Mission02_London");
		door.TriggerAction();
		Assert.Equal(0f, Time.timeScale);
		popup.buttonAccept.SendMessage("OnClick");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(SaveManager.GameLoading.LevelTransition, MissionFlowManager.LoadingType);
		PlayerLoop.Run(1);
		Assert.Equal("Mission02_London", Application.loadedLevelName);
	}

	// ---- J14: text chat ----

	[Fact]
	public void J14_AgentTypesLine_ShowsInBothChatsAndTheWindowHidesLater()
	{
		ChatGame(GameRole.Agent);
		// What T does (PlayerControls.Update), then typing and Enter.
		agentChat.EnableChat();
		Assert.True(GameInfo.IsChatOpened);
		agentChat.InputControl.value = "Door is open";
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
		string line = "[007DE6]Katya: [-][A4EAFB]Door is open[-]";
		Assert.Equal(line, agentChat.UiTextList.textLabel.text);
		Assert.EndsWith(line, consoleText.text);
		Assert.False(GameInfo.IsChatOpened);
		Assert.False(agentChat.InputControl.gameObject.activeSelf);
		Assert.True(agentChat.gameObject.activeSelf);
		PlayerLoop.Run(600);
		Assert.False(agentChat.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(GameRole.Agent, "MC", "[37C4BD]", true)]
	[InlineData(GameRole.MC, "Agent", "[007DE6]", false)]
	public void J14_PartnerLineArrives_ShowsInTheConsoleAndOpensOnlyTheAgentsWindow(GameRole role, string sender, string color, bool agentWindowOpens)
	{
		ChatGame(role);
		// The partner's line, as its RPC runs here.
		textChat.photonView.RPC("ProcessChatMessage_RPC", PhotonTargets.All, "On my way\n", "Partner", sender);
		Assert.EndsWith(color + "Partner: [-][A4EAFB]On my way[-]", consoleText.text);
		Assert.Equal(agentWindowOpens, agentChat.gameObject.activeSelf);
	}

	[Fact]
	public void J14_HackerSubmitsCommandOrNothing_SendsNoLineAndClosesTheChat()
	{
		ChatGame(GameRole.MC);
		string before = consoleText.text;
		foreach (string typed in new[] { "/god", "" })
		{
			hackerChat.EnableChat();
			hackerChat.InputControl.value = typed;
			PlayerLoop.PressKey(KeyCode.Return);
			PlayerLoop.Run(1);
			Assert.False(hackerChat.IsEnabled);
			Assert.False(hackerChat.gameObject.activeSelf);
		}
		Assert.Equal(before, consoleText.text);
	}
}
