using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>B: lobby, solo and co-op games, roles and disconnects, level sync, text chat.</summary>
public class LobbyTests : GameTest
{
	readonly List<string> loaded = new List<string>();

	public LobbyTests()
	{
		RecordLoads();
	}

	// The start's scene loader, the scenes it loads noted; Mexico gets its level content.
	void RecordLoads()
	{
		PlayerLoop.SceneLoader = scene =>
		{
			loaded.Add(scene);
			Program.LoadScene(scene);
			if (scene == "Mission00_Mexico")
			{
				Mexico();
			}
		};
	}

	static MainMenuLobbyManager Menu
	{
		get { return UnityEngine.Object.FindObjectOfType<MainMenuLobbyManager>(); }
	}

	static LobbyCoopMenu Coop
	{
		get { return LobbyCoopMenu.instance; }
	}

	static PopupController ShownPopup()
	{
		return GameObject.FindGameObjectWithTag("PopupWindow").GetComponent<PopupController>();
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
		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");
	}

	// A save of the current profile, as the game writes it (only the level matters here).
	static void SaveMission(GamePaths.SaveType type, string level)
	{
		MissionSaveData data = new MissionSaveData();
		data.gameLevel = level;
		IoUtil.SerializeToBinaryFile(data, GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, type));
	}

	// Co-op from the main menu: connected, in the lobby, the co-op panel shown.
	static void Online()
	{
		GameObject.Find("CoopButton").SendMessage("OnClick");
		PlayerLoop.Run(2);
	}

	// Another client's co-op room as the lobby lists it once its host is in the game.
	static Room HostRoom(string name, string gameType, string missionType, int maxPlayers = 2)
	{
		RoomOptions options = new RoomOptions();
		options.maxPlayers = maxPlayers;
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
		Coop.transform.Find("HostButton").SendMessage("OnClick");
		PlayerLoop.Run(2);
	}

	// A client from the main menu: joins the public headquarters room and is given the hacker's slot
	// by its host; the host's networked level-transition object arrives, as Photon instantiates it.
	Room JoinAsHacker()
	{
		Room room = HostRoom("Headquarters", "PUBLIC", "HEADQUARTERS");
		Lobby();
		Online();
		Coop.MissionTypeDropdown.SelectItem(2);
		Coop.transform.Find("JoinButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MCOne", PhotonNetwork.player.ID.ToString() } });
		UnityEngine.Object.Instantiate(Resources.Load("NetworkCommunication/LevelTransition"));
		PlayerLoop.Run(1);
		return room;
	}

	// A level exit to the given scene in the running level.
	static LevelTransitionIObject Exit(string level)
	{
		GameObject exit = new GameObject("Exit");
		exit.SetActive(false);
		exit.AddComponent<LevelTransitionIObject>().GetComponent<LevelSelector>().options = new[] { level };
		exit.SetActive(true);
		PlayerLoop.Run(1);
		return exit.GetComponent<LevelTransitionIObject>();
	}

	// The first level of the story as its scene holds what its script looks up when it starts: its
	// inspector objectives, the two policemen, the warehouse door, a floor.
	static void Mexico()
	{
		MissionObjectiveManager objectives = UnityEngine.Object.FindObjectOfType<MissionObjectiveManager>();
		foreach (string id in new[] { Mission00_Mexico.GUID_Agent_Gadgets, Mission00_Mexico.GUID_Agent_SwitchHackerSecDoor, Mission00_Mexico.GUID_Both_Cellar,
			Mission00_Mexico.GUID_Hacker_Cameras, Mission00_Mexico.GUID_Hacker_Console, Mission00_Mexico.GUID_Hacker_MinMax, Mission00_Mexico.GUID_Hacker_NetworkView,
			Mission00_Mexico.GUID_Hacker_SwitchAgentInitial })
		{
			objectives.listObjectives.Add(new Objective { idObjective = id, status = Objective.Status.Active, missionType = Objective.MissionType.Story });
		}
		GameObject door = new GameObject("SouthernWarehouseDoor", typeof(PhotonView), typeof(BoxCollider), typeof(DoorSecurity));
		door.tag = "InteractableObject";
		door.GetComponent<DoorSecurity>().tag = "SouthernWarehouseDoor";
		door.GetComponent<DoorSecurity>().enabled = false;
		foreach (string police in new[] { "PoliceMexican01", "PoliceMexican02" })
		{
			GameObject guard = new GameObject(police, typeof(AISensorsEnemy));
			guard.GetComponent<AISensorsEnemy>().enabled = false;
			ConversationBindNames.RegisterBindName(police, guard.transform);
		}
		GameObject floor = new GameObject("Floor", typeof(BoxCollider));
		floor.GetComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
	}

	// ---- J9: play solo ----

	[Fact]
	public void J09_PlaySolo_FromTheLogoToARunningMexico_ThenContinueItsSaveInANewRun()
	{
		Application.LoadLevel("StartLogo");
		RunUntil(() => Application.loadedLevelName == "Lobby");
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "StartLogo", "Lobby" }, loaded);
		// First start: the new-profile popup asks for a name.
		NewProfilePopupManager newProfile = UnityEngine.Object.FindObjectOfType<NewProfilePopupManager>();
		newProfile.GetComponentInChildren<UIInput>().value = "Katya";
		PlayerLoop.RunFrame();
		newProfile.popupControlller.buttonOK.GetComponent<PopupButtons>().OK_Button.SendMessage("OnClick");
		Assert.Equal("Katya", ProfileManager.CurrentProfile.Name);

		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");
		GameObject.Find("SoloButton").SendMessage("OnClick");
		PlayerLoop.RunFrame();
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		PlayerLoop.Run(10);
		Assert.Equal(new[] { "StartLogo", "Lobby", "IntroCinematic", "Mission00_Mexico" }, loaded);
		loaded.Clear();
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal("Mission00_Mexico", Application.loadedLevelName);
		Assert.NotNull(GameInfoHelper.GetMyAvatar());
		Assert.Null(GameObject.FindGameObjectWithTag("LoadingScreen"));
		// A story level: its story goals are kept.
		Assert.True(MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey(Mission00_Mexico.GUID_Both_Cellar));
		NoExceptions();

		// A new run: the menu offers to continue the mission from its save.
		NewRun();
		RecordLoads();
		Application.LoadLevel("StartLogo");
		RunUntil(() => Application.loadedLevelName == "Lobby");
		PlayerLoop.Run(2);
		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");
		GameObject.Find("SoloButton").SendMessage("OnClick");
		PopupController popup = ShownPopup();
		Assert.Contains("[68ace1]MEXICO[-]", popup.UiLabel.text);
		popup.buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.SendMessage("OnClick");
		RunUntil(() => MissionFlowManager.gameHasStarted);
		PlayerLoop.Run(10);
		Assert.Equal("Mission00_Mexico", Application.loadedLevelName);
		Assert.NotNull(GameInfoHelper.GetMyAvatar());
		Assert.Null(GameObject.FindGameObjectWithTag("LoadingScreen"));
		NoExceptions();
	}

	[Fact]
	public void J09_SavedMission_CancelInThePopupLoadsHeadquarters()
	{
		Lobby("Mission00_Done");
		SaveMission(GamePaths.SaveType.MissionProgress, "Mission02_London");
		GameObject.Find("SoloButton").SendMessage("OnClick");
		PopupController popup = ShownPopup();
		// The mission's name from the mission selection table, in the highlight colour.
		Assert.Contains("[68ace1]LONDON[-]", popup.UiLabel.text);
		Assert.False(PhotonNetwork.inRoom);
		popup.buttonOK_Cancel.GetComponent<PopupButtons>().Cancel_Button.SendMessage("OnClick");
		PlayerLoop.Run(2);
		Assert.Equal("KBEHQ", Application.loadedLevelName);
		Assert.Equal(SaveManager.GameLoading.NotLoading, MissionFlowManager.LoadingType);
	}

	// ---- J10: host a co-op game ----

	[Fact]
	public void J10_HostPrivateCoopGame_MakesHiddenTwoPlayerRoomOfTheTypedNameAndLoadsHeadquarters()
	{
		Lobby("Mission00_Done");
		GameObject.Find("CoopButton").SendMessage("OnClick");
		Assert.True(Popup.IsDisplayingPopup);
		PlayerLoop.Run(2);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.False(Popup.IsDisplayingPopup);
		Assert.True(Coop.gameObject.activeInHierarchy);
		Assert.False(Menu.MainMenuHUD.activeSelf);
		Coop.GameTypeDropdown.SelectItem(1);
		// The game's name, typed into the panel's name field, taken as the field loses the focus.
		GameObject roomName = Coop.GetComponentInChildren<SetLobbyName>().gameObject;
		roomName.SendMessage("OnSelect", true);
		roomName.GetComponent<UIInput>().value = "Katya's game";
		roomName.SendMessage("OnSelect", false);
		Coop.transform.Find("HostButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Room room = PhotonNetwork.room;
		Assert.NotNull(room);
		Assert.Equal("Katya's game", room.name);
		Assert.False(room.visible);
		Assert.Equal(2, room.maxPlayers);
		Assert.Equal("Coop", room.customProperties["Mode"]);
		Assert.Equal("PRIVATE", room.customProperties[LobbyNetworkLogic.GAMETYPE]);
		Assert.Equal(PhotonNetwork.player.ID.ToString(), room.customProperties["AgentOne"]);
		Assert.Equal(GameMode.MultiCoop, GameInfo.gameMode);
		Assert.Equal(GameRoleID.AgentOne, GameInfo.gameRoleID);
		Assert.True(GameInfo.isServer);
		PlayerLoop.RunFrame();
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
		Coop.MissionTypeDropdown.SelectItem(2);
		Coop.transform.Find("JoinButton").SendMessage("OnClick");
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
		Coop.MissionTypeDropdown.SelectItem(0);
		Coop.transform.Find("JoinButton").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.False(PhotonNetwork.inRoom);
		PopupController popup = ShownPopup();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["NO_GAMES_FOUND_FOR_TYPE"], popup.UiLabel.text);
		popup.transform.Find("ButtonOK/OK").SendMessage("OnClick");
		Assert.False(Popup.IsDisplayingPopup);
	}

	[Fact]
	public void J11_PickRoomFromList_JoinsItAsHacker_AFullRoomShowsWhyAndLeavesNoLoadingScreen()
	{
		Lobby();
		SetRoomTuples list = SetRoomTuples.instance;
		Online();
		Assert.True(list.warning.activeSelf);
		Assert.False(list.joinGameButton.activeSelf);
		// A room that fills up before the join gets there.
		HostRoom("Full", "PUBLIC", "HEADQUARTERS", 1);
		PlayerLoop.Run(1);
		Assert.False(list.warning.activeSelf);
		list.grid.transform.GetChild(0).gameObject.SendMessage("OnClick");
		list.joinGameButton.SendMessage("OnClick");
		PlayerLoop.Run(2);
		Assert.False(PhotonNetwork.inRoom);
		Assert.True(Popup.IsDisplayingPopup);
		Assert.Null(GameObject.FindGameObjectWithTag("LoadingScreen"));
		ShownPopup().transform.Find("ButtonOK/OK").SendMessage("OnClick");

		Room room = HostRoom("Headquarters", "PUBLIC", "HEADQUARTERS");
		PlayerLoop.Run(1);
		Assert.Equal(2, list.grid.transform.childCount);
		foreach (Transform row in list.grid.transform)
		{
			if (row.GetComponent<SetAvailableGameTuple>().gameName.text == "Headquarters")
			{
				row.gameObject.SendMessage("OnClick");
			}
		}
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
		popup.transform.Find("ButtonOK/OK").SendMessage("OnClick");
		PlayerLoop.Run(1);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	[Fact]
	public void J12_HostLeaves_HackerIsToldAndGoesBackToTheMenu()
	{
		Room room = JoinAsHacker();
		LevelTransition.instance.SendMessage("SendMCToNewLevel", "KBEHQ");
		PlayerLoop.Run(2);
		PhotonHost.LeaveRoom(PhotonNetwork.masterClient);
		PlayerLoop.Run(1);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.False(room.customProperties.ContainsKey("AgentOne"));
		PopupController popup = ShownPopup();
		Assert.Equal(LocalizationGUI.instance.Localized_Data["ServerDisconnected"], popup.UiLabel.text);
		popup.transform.Find("ButtonOK/OK").SendMessage("OnClick");
		Assert.False(PhotonNetwork.connected);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		PlayerLoop.Run(1);
		Assert.Equal("Lobby", Application.loadedLevelName);
	}

	// ---- J13: both players on the same level ----

	[Theory]
	[InlineData("Mission02_London", "STORYLINE")]
	[InlineData("CM_Loft", "CHALLENGE")]
	public void J13_HostLoadsLevel_RecordsItAndItsTypeInTheRoomAndLoadsIt(string level, string missionType)
	{
		HostInHeadquarters();
		PhotonHost.JoinRoom("Hacker");
		PlayerLoop.Run(1);
		LevelTransition.instance.SelectNewLevel(level);
		LevelTransition.instance.LoadSelectedLevel();
		Room room = PhotonNetwork.room;
		Assert.Equal(level, room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		Assert.Equal(missionType, room.customProperties[LobbyNetworkLogic.MISSIONTYPE]);
		Assert.NotNull(GameObject.FindGameObjectWithTag("LoadingScreen"));
		PlayerLoop.Run(2);
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void J13_HostSendsHackerToLevel_HackerHoldsMessagesUntilItIsThere()
	{
		JoinAsHacker();
		LevelTransition.instance.SendMessage("SendMCToNewLevel", "KBEHQ");
		Assert.False(PhotonNetwork.isMessageQueueRunning);
		PlayerLoop.Run(2);
		Assert.Equal("KBEHQ", Application.loadedLevelName);
		Assert.True(PhotonNetwork.isMessageQueueRunning);
		// The host restarts the level, by an RPC on its level-transition object of that level.
		UnityEngine.Object.Instantiate(Resources.Load("NetworkCommunication/LevelTransition"));
		LevelTransition.instance.SendMessage("MCRestartLevel");
		PlayerLoop.Run(2);
		Assert.Equal(new[] { "Lobby", "KBEHQ", "KBEHQ" }, loaded);
	}

	[Fact]
	public void J13_AgentAtExit_LeavesOnlyWhenTheHackerAccepts_AloneItPausesThenLeavesWithoutAsking()
	{
		HostInHeadquarters();
		PhotonPlayer hacker = PhotonHost.JoinRoom("Hacker");
		LevelTransitionAgentPopup popup = LevelTransitionAgentPopup.instance;
		LevelTransitionIObject door = Exit("Mission02_London");
		door.TriggerAction();
		Assert.True(popup.IsVisible);
		popup.buttonAccept.SendMessage("OnClick");
		Assert.True(popup.label_waitingHacker.gameObject.activeSelf);
		// The hacker's answer, by RPC: no.
		LevelTransition.instance.SendMessage("AnswerLevelTransitionToAgent_RPC", false);
		Assert.False(popup.IsVisible);
		Assert.NotEqual("Mission02_London", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);

		// Alone in the room: the popup pauses the game, and leaving needs no answer.
		PhotonHost.LeaveRoom(hacker);
		PlayerLoop.Run(1);
		door.TriggerAction();
		Assert.Equal(0f, Time.timeScale);
		popup.buttonAccept.SendMessage("OnClick");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(SaveManager.GameLoading.LevelTransition, MissionFlowManager.LoadingType);
		Assert.Equal("Mission02_London", PhotonNetwork.room.customProperties[LobbyNetworkLogic.MASTER_SCENENAME]);
		PlayerLoop.Run(2);
		Assert.Equal("Mission02_London", Application.loadedLevelName);
	}

	// ---- J14: text chat ----

	// A co-op game under way in headquarters, hosted here as the agent, the hacker in the room and
	// loaded.
	void CoopGame()
	{
		HostInHeadquarters();
		PhotonHost.JoinRoom("Partner");
		PlayerLoop.Run(1);
		MissionFlowManager.instance.SendMessage("HackerHasLoaded");
		RunUntil(() => MissionFlowManager.gameHasStarted);
	}

	static string ConsoleText
	{
		get { return GameObject.FindGameObjectWithTag("consoleLabel").GetComponent<UILabel>().text; }
	}

	[Fact]
	public void J14_AgentTypesLine_ShowsInBothChatsAndTheWindowHidesLater()
	{
		CoopGame();
		PhotonNetwork.playerName = "Katya";
		AgentTextChatManager agentChat = AgentTextChatManager.instance;
		// What T does (PlayerControls.Update), then typing and Enter.
		agentChat.EnableChat();
		Assert.True(GameInfo.IsChatOpened);
		agentChat.InputControl.value = "Door is open";
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.Run(2);
		string line = "[007DE6]Katya: [-][A4EAFB]Door is open[-]";
		Assert.Equal(line, agentChat.UiTextList.textLabel.text);
		Assert.EndsWith(line, ConsoleText);
		Assert.False(GameInfo.IsChatOpened);
		Assert.False(agentChat.InputControl.gameObject.activeSelf);
		Assert.True(agentChat.gameObject.activeSelf);
		PlayerLoop.Run(620);
		Assert.False(agentChat.gameObject.activeSelf);

		// The hacker's line arrives by its RPC: it shows in the console and opens the agent's window.
		TextChatMessageManager.instance.photonView.RPC("ProcessChatMessage_RPC", PhotonTargets.All, "On my way\n", "Partner", "MC");
		Assert.EndsWith("[37C4BD]Partner: [-][A4EAFB]On my way[-]", ConsoleText);
		Assert.True(agentChat.gameObject.activeSelf);
	}

	[Fact]
	public void J14_HackerSubmitsCommandOrNothing_SendsNoLineAndClosesTheChat()
	{
		// The hacker's game: joined, sent to headquarters by the host, the host there already.
		JoinAsHacker();
		LevelTransition.instance.SendMessage("SendMCToNewLevel", "KBEHQ");
		PlayerLoop.Run(2);
		MissionFlowManager.instance.SendMessage("SpyHasLoaded");
		RunUntil(() => MissionFlowManager.gameHasStarted);
		HackerTextChatManager hackerChat = HackerTextChatManager.instance;
		string before = ConsoleText;
		foreach (string typed in new[] { "/god", "" })
		{
			hackerChat.EnableChat();
			hackerChat.InputControl.value = typed;
			PlayerLoop.PressKey(KeyCode.Return);
			PlayerLoop.Run(1);
			Assert.False(hackerChat.IsEnabled);
			Assert.False(hackerChat.gameObject.activeSelf);
		}
		Assert.Equal(before, ConsoleText);
	}
}
