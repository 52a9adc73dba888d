using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes' plain content, as authored in the editor: the objects the managers' inspector fields
/// point at, built only as far as the scripts look them up (by field, tag, name or GetComponent),
/// and the prefabs the game instantiates from StartLogo to a running mission. No geometry or art.
/// </summary>
public static partial class Program
{
	// ---- the lobby ----

	static void LobbyContent(List<GameObject> scene)
	{
		GameObject hud = Root(scene, "menu_LobbyHUD");
		Get<EarlyAccessInfo>(scene).menu_LobbyHUD = hud;
		MainMenuLobbyManager menu = Get<MainMenuLobbyManager>(scene);
		menu.MainMenuHUD = hud;
		menu.MultiplayerTestHUD = Root(scene, "MultiplayerTestHUD");
		menu.MissionSelectionLoadoutManager = Root(scene, "MissionSelectionLoadoutManager");
		// Profile names are not translated.
		menu.ProfileDropdownList = Dropdown(hud, "ProfileDropdown");
		menu.ProfileDropdownList.translateItems = false;
		menu.deleteProfileButton = Root(scene, "DeleteProfileButton", typeof(DeleteProfileButton)).GetComponent<DeleteProfileButton>();
		// The new-profile popup: a popup window with the name's input field; shown by the menu.
		GameObject newProfile = Root(scene, "NewProfilePopup", typeof(PopupController), typeof(NewProfilePopupManager));
		newProfile.SetActive(false);
		NewProfilePopupManager popup = newProfile.GetComponent<NewProfilePopupManager>();
		popup.popupControlller = PopupWindow(newProfile);
		UIInput input = Child<UIInput>(newProfile, "NameInput");
		input.label = popup.inputField = Child<UILabel>(input.gameObject, "Label");
		input.label.text = "Name";
		Child<LALocalizeUILabel>(newProfile, "Title", typeof(UILabel)).localizationString = "CreateNewProfile";
		LobbyCoopMenu coop = Get<LobbyCoopMenu>(scene);
		menu.MultiplayerLobby = coop.gameObject;
		coop.MainMenuHUD = hud;
		coop.GameTypeDropdown = Dropdown(coop.gameObject, "GameType", "PUBLIC", "PRIVATE");
		coop.MissionTypeDropdown = Dropdown(coop.gameObject, "MissionType", "STORYLINE", "CHALLENGE", "HEADQUARTERS");
		RoomList(coop);
		// The co-op panel's buttons (host, join, back), which it disables while it connects.
		coop.ButtonsList = new List<UIButton>();
		foreach (KeyValuePair<string, EventDelegate.Callback> entry in new Dictionary<string, EventDelegate.Callback> { { "HostButton", coop.OnHostClicked }, { "JoinButton", coop.OnJoinClicked }, { "BackButton", coop.OnBackButtonClicked } })
		{
			coop.ButtonsList.Add(Button(coop.gameObject, entry.Key, entry.Value).GetComponent<UIButton>());
		}
		MenuButtons(menu, hud);
		// The options menu the menu's Options button shows in its place.
		OptionsMenuController options = Get<OptionsMenuController>(scene);
		options.optionsHUD = Child<Transform>(options.gameObject, "OptionsHUD").gameObject;
		OptionsPanel(options.optionsHUD, Get<SetupDefaultKeys>(scene));
		// The menu's music: its controller shows the menu's track controller as it starts, which
		// plays the menu track.
		Audio.Music.MusicController music = Get<Audio.Music.MusicController>(scene);
		Audio.Music.MusicTrack track = Child<Audio.Music.MusicTrack>(music.gameObject, "MainMenu");
		var cue = ScriptableObject.CreateInstance<SECTR_AudioCue>();
		cue.AudioClips.Add(new SECTR_AudioCue.ClipData(Resources.Load<AudioClip>("Audio/Music/MainMenu")));
		Set(track, "_audioCue", cue);
		Set(track, "_musicController", music);
		Set(music, "_musicTracks", new[] { track });
		Set(music, "_musicTrackControllers", new Audio.Music.MusicTrackController[] { menu.GetComponent<Audio.Music.MainMenuMTC>() });
		Set(music, "_currentMTC", menu.GetComponent<Audio.Music.MainMenuMTC>());
		Set(music, "_resolveOnStart", true);
	}

	// An inspector value the component keeps private.
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static DropdownList Dropdown(GameObject parent, string name, params string[] items)
	{
		DropdownList dropdown = Child<DropdownList>(parent, name, typeof(UISprite));
		dropdown.DefaultLabel = Child<UILabel>(dropdown.gameObject, "Label");
		dropdown.ArrowSprite = Child<UISprite>(dropdown.gameObject, "Arrow");
		dropdown.DropdownListItems = new List<string>(items);
		return dropdown;
	}

	// The co-op panel's list of open games (a row for each from the row prefab, the warning while
	// there is none, the button that joins the one picked) and the name field for a hosted game.
	static void RoomList(LobbyCoopMenu coop)
	{
		SetRoomTuples list = Child<SetRoomTuples>(coop.gameObject, "RoomList", typeof(UIScrollView));
		list.tuplePrefab = Resources.Load<GameObject>("UI/GameTuple");
		list.grid = Child<UIGrid>(list.gameObject, "Grid").gameObject;
		LocalizeLabel warning = Child<LocalizeLabel>(list.gameObject, "NoGames", typeof(UILabel));
		warning.localizedText = "NO_GAMES_FOUND_FOR_TYPE";
		list.warning = warning.gameObject;
		list.joinGameButton = Child<JoinRoom>(list.gameObject, "Join", typeof(UIButton)).gameObject;
		UIInput roomName = Child<UIInput>(coop.gameObject, "RoomName", typeof(SetLobbyName));
		roomName.label = Child<UILabel>(roomName.gameObject, "Label");
	}

	// The main menu's buttons, with the menu's button sounds.
	static void MenuButtons(MainMenuLobbyManager menu, GameObject hud)
	{
		var sounds = ScriptableObject.CreateInstance<ButtonAudioDef>();
		sounds.select = ScriptableObject.CreateInstance<SECTR_AudioCue>();
		sounds.select.AudioClips.Add(new SECTR_AudioCue.ClipData(Resources.Load<AudioClip>("Audio/UI/Select")));
		menu.ButtonsList = new List<UIButton>();
		var buttons = new Dictionary<string, EventDelegate.Callback> { { "SoloButton", menu.StartSoloGame }, { "CoopButton", menu.StartCoopGame }, { "OptionsButton", menu.OptionsMenu }, { "CreditsButton", menu.LoadCreditsScene }, { "QuitButton", menu.QuitGame } };
		foreach (KeyValuePair<string, EventDelegate.Callback> entry in buttons)
		{
			GameObject button = Button(hud, entry.Key, entry.Value);
			button.AddComponent<NGUIButtonSoundLink>().ButtonSoundDefinition = sounds;
			menu.ButtonsList.Add(button.GetComponent<UIButton>());
		}
	}

	// ---- a mission or HQ ----

	static void MissionContent(List<GameObject> scene)
	{
		Tagged(scene, "PopUpMenuNetwork");
		Tagged(scene, "AIDespawner", typeof(AIDespawner));
		Tagged(scene, "MissionControllerCamera", typeof(Camera), typeof(OptionsCamera));
		Tagged(scene, "MinimapCamera", typeof(Camera), typeof(CameraFollow));
		// The AI's heat map over a small area round the level's origin.
		HeatMapGenerator heatMap = Get<HeatMapGenerator>(scene);
		heatMap.size = new Vector2(24f, 24f);
		heatMap.cellSize = 4f;
		GameObject decals = Prefab("Decals", "", typeof(Edelweiss.DecalSystem.DS_Decals));
		decals.SetActive(true);
		Tagged(scene, "DecalManager", typeof(BloodSplatterDecalManager)).GetComponent<BloodSplatterDecalManager>().bloodSplatterDecalsPrefab = decals;
		MissionSelectionLoadoutHandler selection = Get<MissionSelectionLoadoutHandler>(scene);
		selection.MissionSelectionPanel = Child<UIPanel>(selection.gameObject, "MissionSelectionPanel");
		selection.LoadoutSelectionPanel = Child<UIPanel>(selection.gameObject, "LoadoutSelectionPanel");
		selection.LoadoutBackButton = Button(selection.LoadoutSelectionPanel.gameObject, "Back", selection.ButtonSelectMission_Click);
		selection.KatyaModel = Child<Transform>(selection.gameObject, "KatyaModel").gameObject;
		selection.itemselectionManager = Child<ItemSelectionManager>(selection.LoadoutSelectionPanel.gameObject, "Items");
		selection.outfitUI = Child<OutfitUI>(selection.LoadoutSelectionPanel.gameObject, "Outfit");
		selection.missioninfoCarrier = Resources.Load<GameObject>("Prefabs/MissionInfoCarrier").GetComponent<MissionInfoCarrier>();
		MissionSelection(selection, Get<LobbyNetworkLogic>(scene));
		HackerContent(scene);
		// The cameras see a character (and the tactical map shows his mark) when nothing that blocks
		// the AI's sight stands between them and his hit boxes.
		Get<CameraEnemyDetection>(scene).applyOnLayer = MiscUtils.MakeLayerMask("Default", "BlockVisibility", "Cover", "Door", "Reflected", "HitBox");
		AIMaterialsContent(scene);
		// The level's dialogue folder, as its InfoLevel is authored: its mission's, or the challenge
		// maps' (an HQ's script chooses its own); a story level's mission type, Story.
		string level = Application.loadedLevelName;
		InfoLevel.DialogueName folder;
		if (level.StartsWith("CM_"))
		{
			Get<InfoLevel>(scene).dialogueFolder = InfoLevel.DialogueName.ChallengeMap;
		}
		else if (level.StartsWith("Mission") && Enum.TryParse(level.Substring(0, 9), out folder))
		{
			Get<InfoLevel>(scene).dialogueFolder = folder;
			Get<InfoLevel>(scene).missionType = Objective.MissionType.Story;
		}
		if (level == "Mission00_Mexico")
		{
			TutorialContent(scene);
		}
		else if (level == "KBEHQ" || level == "HotelSafehouse")
		{
			// The base's set-up, which spawns its briefing room's simulator.
			Root(scene, "BaseInit", typeof(PhotonView), typeof(BaseInit));
			// The briefing screen: its movie (a blank placeholder) with the movie's sound, the HQ
			// screen it hides while the movie plays, and its Play and Stop buttons.
			BriefingMovieManager briefing = Root(scene, "BriefingMovieManager", typeof(PhotonView), typeof(BriefingMovieManager)).GetComponent<BriefingMovieManager>();
			Child<GUITexture>(briefing.gameObject, "BriefingPlay", typeof(GUITexture), typeof(AudioSource), typeof(BriefingPlay)).texture = Resources.Load<MovieTexture>("Movies/Briefing");
			Root(scene, "HQScreen");
			Button(briefing.gameObject, "Play", briefing.PlayBriefing);
			Button(briefing.gameObject, "Stop", briefing.StopBriefing);
		}
		GameObject hud = Hud(scene, "AgentHUD", typeof(HotbarManager), typeof(AgentHUDManager));
		hud.tag = "AgentHUDElements";
		Child<Camera>(hud, "HUDCamera");
		FuckUpMessagesController fuckUps = hud.GetComponent<AgentHUDManager>().FuckUpMessages;
		fuckUps.fuckUpMessagesView = fuckUps.gameObject.AddComponent<FuckUpMessagesViewSpy>();
		foreach (Type type in new[] { typeof(PromptManager), typeof(LockPickingHUD), typeof(KeyPadNumHUDHandler), typeof(ReadableIObjectPopUp) })
		{
			Hud(scene, type.Name, type);
		}
		// The agent's popup at a level exit: its texts, and its buttons (accept, cancel).
		LevelTransitionAgentPopup exitPopup = Root(scene, "LevelTransitionPopup", typeof(LevelTransitionAgentPopup)).GetComponent<LevelTransitionAgentPopup>();
		exitPopup.label_WishLeave = Child<UILabel>(exitPopup.gameObject, "WishLeave");
		exitPopup.label_waitingHacker = Child<UILabel>(exitPopup.gameObject, "WaitingHacker");
		exitPopup.buttonAccept = Child<LevelTransitionPopUpBtn>(exitPopup.gameObject, "Accept", typeof(UIButton)).gameObject;
		exitPopup.buttonCancel = Child<LevelTransitionPopUpBtn>(exitPopup.gameObject, "Cancel", typeof(UIButton)).gameObject;
		exitPopup.buttonCancel.GetComponent<LevelTransitionPopUpBtn>().functionality = LevelTransitionPopUpBtn.ButtonFunctionality.Cancel;
		// The chat windows: the agent's lines and input, the hacker's input (his lines go to the console).
		AgentTextChatManager agentChat = Root(scene, "AgentChat", typeof(AgentTextChatManager)).GetComponent<AgentTextChatManager>();
		agentChat.UiTextList = Child<UITextList>(agentChat.gameObject, "Lines");
		agentChat.UiTextList.textLabel = Child<UILabel>(agentChat.UiTextList.gameObject, "Label");
		agentChat.InputControl = Child<UIInput>(agentChat.gameObject, "Input");
		agentChat.EntryLabel = agentChat.InputControl.label = Child<UILabel>(agentChat.InputControl.gameObject, "Label");
		HackerTextChatManager hackerChat = Root(scene, "HackerChat", typeof(HackerTextChatManager)).GetComponent<HackerTextChatManager>();
		hackerChat.InputControl = Child<UIInput>(hackerChat.gameObject, "Input");
		hackerChat.EntryLabel = hackerChat.InputControl.label = Child<UILabel>(hackerChat.InputControl.gameObject, "Label");
		// The keypad's keys, and the sheets a readable object shows.
		foreach (string key in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "C", "CE" })
		{
			KeyPadButton button = Child<KeyPadButton>(Get<KeyPadNumHUDHandler>(scene).gameObject, "Key" + key, typeof(UISprite));
			button.number = key;
			Child<UILabel>(button.gameObject, "Label");
		}
		ReadableIObjectPopUp readable = Get<ReadableIObjectPopUp>(scene);
		foreach (GameObject sheet in new[] { readable.PostitGO, readable.DotMatrixGO, readable.LetterGO, readable.NotepadGO, readable.PrintoutGO, readable.BookGO, readable.FolderGO, readable.NewspaperGO })
		{
			Wire(sheet.AddComponent<ReadableIObjectHUDText>(), sheet.transform, 0);
		}
		Hud(scene, "Radar", typeof(AgentRadarManager)).GetComponent<AgentRadarManager>().RadarCamera.gameObject.AddComponent<CameraPlayerFollow>();
		CompassManager compass = Hud(scene, "Compass", typeof(CompassManager)).GetComponent<CompassManager>();
		compass.gameObject.AddComponent<UIPanel>();
		for (int i = 0; i < 4; i++)
		{
			compass.SeparatorSprites.Add(Child<UISprite>(compass.gameObject, "Separator" + i));
		}
		GameObject conversation = Hud(scene, "ConversationHUD", typeof(ConversationHUDManager));
		GameObject wheel = conversation.GetComponent<ConversationHUDManager>().OptionsWheelGameobj;
		Wire(wheel.AddComponent<OptionsWheelController>(), wheel.transform, 1);
		// The reply buttons of its two-, three- and four-reply groups.
		ConversationHUDManager talk = conversation.GetComponent<ConversationHUDManager>();
		ConversationOptionsHUD[] groups = { talk.Choice2Options, talk.Choice3Options, talk.Choice4Options };
		for (int g = 0; g < groups.Length; g++)
		{
			groups[g].options = new List<GameObject>();
			for (int i = 0; i < g + 2; i++)
			{
				ConversationOptionButton reply = Child<ConversationOptionButton>(groups[g].gameObject, "Reply" + i, typeof(BoxCollider));
				Wire(reply, reply.transform, 0);
				groups[g].options.Add(reply.gameObject);
			}
		}
		// The PC's login takes the typed password on Return; behind it the email client lists a row
		// for each mail, from its row prefab, and downloads a mail's attachment on a click.
		PCLoginHUD login = Hud(scene, "PCLoginHUD", typeof(PCLoginHUD)).GetComponent<PCLoginHUD>();
		login.emailManager.inbox.AddComponent<UITable>();
		login.passwordInput.label = login.password;
		login.passwordInput.onSubmit.Add(new EventDelegate(login.ComparePassword));
		EmailManager email = login.emailManager;
		email.gameObject.AddComponent<EmailParser>();
		email.inbox.AddComponent<EvenOddManager>();
		GameObject mail = Prefab("UI/EmailRow", "", typeof(UISprite), typeof(UIButton), typeof(MailData));
		Wire(mail.GetComponent<MailData>(), mail.transform, 0);
		Child<EvenOddColoring>(mail, "Coloring");
		mail.SetActive(true);
		email.emailInstance = mail;
		EmailAttachmentDownload download = email.AttachementsButton.AddComponent<EmailAttachmentDownload>();
		email.AttachementsButton.AddComponent<UISprite>();
		email.AttachementsButton.AddComponent<BoxCollider>();
		download.EmailManagerReference = email;
		download.label = email.AttachementsLabel;
		email.AttachementsButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(download.StartDownloadingFile));
		email.scrollBar.gameObject.AddComponent<UIScrollBar>();
		Wire(email.scrollBar, email.scrollBar.transform, 0);
		Get<HackersControls>(scene).emailManager = email;
		// The objective list: a row for each objective, from its row prefab.
		ObjectiveMessageScreen objectiveScreen = Root(scene, "ObjectivesHUD", typeof(ObjectiveMessageScreen)).GetComponent<ObjectiveMessageScreen>();
		objectiveScreen.objectiveTable = Child<UITable>(objectiveScreen.gameObject, "Table");
		objectiveScreen.objectivePrefab = Resources.Load<GameObject>("UI/ObjectiveRow");
		Hud(scene, "ScreenEffects", typeof(FadeScreen), typeof(TypeOnScreen));
		Hud(scene, "MissionDoneScreen", typeof(MissionDoneScreenManager));
		PlayerMessageManager messages = Get<PlayerMessageManager>(scene);
		messages.messageTable = Child<UITable>(messages.gameObject, "Table");
		messages.simpleMessagePrefab = Resources.Load<GameObject>("UI/SimpleMessage");
		GameObject evaluation = Root(scene, "EvaluationHUD", typeof(PhotonView), typeof(MissionEvaluationManager));
		Get<MissionObjectiveManager>(scene).missionEvaluationHUD = evaluation;
		// The evaluation's two pages, hidden until it shows them: the results, with a row for each
		// objective from its row prefab, and the footprint; the results' Next shows the footprint,
		// its Back the results, its Continue the next level and its Back to HQ the HQ.
		MissionEvaluationManager evaluationManager = evaluation.GetComponent<MissionEvaluationManager>();
		evaluationManager.missionEvaluationResults = Child<MissionEvaluationResults>(evaluation, "Results");
		evaluationManager.missionEvaluationResults.objectiveRow = Resources.Load<GameObject>("UI/EvaluationRow").GetComponent<EvaluationObjectiveRow>();
		evaluationManager.missionEvaluationFootprints = Child<MissionEvaluationFootprints>(evaluation, "Footprints");
		evaluationManager.missionEvaluationResults.nextScreen = evaluationManager.missionEvaluationFootprints.gameObject;
		evaluationManager.missionEvaluationFootprints.prevScreen = evaluationManager.missionEvaluationResults.gameObject;
		Button(evaluationManager.missionEvaluationResults.gameObject, "Next", evaluationManager.missionEvaluationResults.OnClick);
		Button(evaluationManager.missionEvaluationFootprints.gameObject, "Back", evaluationManager.missionEvaluationFootprints.OnClickBack);
		Button(evaluationManager.missionEvaluationFootprints.gameObject, "Continue", evaluationManager.missionEvaluationFootprints.ContinueToNextMission);
		Button(evaluationManager.missionEvaluationFootprints.gameObject, "BackToHQ", evaluationManager.missionEvaluationFootprints.LoadHq);
		Wire(evaluationManager.missionEvaluationResults, evaluationManager.missionEvaluationResults.transform, 1);
		Wire(evaluationManager.missionEvaluationFootprints, evaluationManager.missionEvaluationFootprints.transform, 1);
		evaluationManager.missionEvaluationResults.gameObject.SetActive(false);
		evaluationManager.missionEvaluationFootprints.gameObject.SetActive(false);
		Get<MissionInit>(scene).agentCameraPrefab = Resources.Load<GameObject>("Prefabs/AgentCamera");
		// The level's area, as authored: public (no level leaves it at NoSecurity, which gives the
		// agent no clearance to take).
		Get<InfoLevel>(scene).ambientSecurityLevel = SecurityLevel.Public;
		// The pause menu, hidden until Esc: its buttons call the menu's handlers; the panel the
		// options menu replaces.
		PlayerControls controls = Get<PlayerControls>(scene);
		PauseMenuManager pause = Child<PauseMenuManager>(controls.gameObject, "PauseMenu");
		pause.gameObject.SetActive(false);
		controls.playerPauseMenu = pause.gameObject;
		Button(pause.gameObject, "Resume", pause.ResumeButtonClick);
		Button(pause.gameObject, "Settings", pause.SettingsButtonClick);
		pause.loadFromCheckpointButton = Button(pause.gameObject, "LoadFromCheckpoint", pause.LoadFromCheckpointClick).GetComponent<UIButton>();
		pause.loadFromStartButton = Button(pause.gameObject, "LoadFromStart", pause.LoadFromStartClick).GetComponent<UIButton>();
		pause.abortButton = Button(pause.gameObject, "Abort", pause.AbortClicked).GetComponent<UIButton>();
		pause.inviteButton = Button(pause.gameObject, "Invite", pause.InviteClicked).GetComponent<UIButton>();
		Button(pause.gameObject, "MainMenu", pause.MainMenuButtonClick);
		Button(pause.gameObject, "Quit", pause.QuitButtonClick);
		Wire(pause, pause.transform, 0);
		Child<Transform>(Child<Transform>(pause.gameObject, "Camera").gameObject, "PausemenuHUD");
	}

	/// <summary>
	/// The mission selection screen inside its panel: the chosen mission's overview, an entry for
	/// each mission of the selection table (Mexico always a story), for each game type and each
	/// difficulty with its tick, a tick for each play style; the button to the loadout, and the
	/// loadout panel's entries and start button.
	/// </summary>
	static void MissionSelection(MissionSelectionLoadoutHandler handler, LobbyNetworkLogic connection)
	{
		MissionSelectionManager manager = Child<MissionSelectionManager>(handler.MissionSelectionPanel.gameObject, "MissionSelectionManager");
		GameObject go = manager.gameObject;
		manager.missionImage = Child<UISprite>(go, "Image");
		manager.missionName = Child<UILabel>(go, "Name");
		manager.missionLocation = Child<UILabel>(go, "Location");
		manager.missionTime = Child<UILabel>(go, "Time");
		manager.missionDescription = Child<UILabel>(go, "Description");
		string[] missions = { "Mission00_Mexico", "Mission01_ConstructionSite", "Mission02_London", "Mission03_VatkovMansion", "Mission05_CeruleanOffices", "Mission07_Paris",
			"Mission09_KBEHQ", "Mission10_Russia", "CM_Loft", "CM_Corporate", "CM_ConstructionSite", "CM_Interpol" };
		foreach (string mission in missions)
		{
			MissionEntryLevel entry = Entry<MissionEntryLevel>(go, mission);
			entry.GetComponent<LevelSelector>().options = new[] { mission };
			entry.GetComponent<LevelSelector>().forceStory = mission == "Mission00_Mexico";
			if (manager.DefaultInitialEntry == null)
			{
				manager.DefaultInitialEntry = entry;
			}
		}
		foreach (Objective.MissionType type in Enum.GetValues(typeof(Objective.MissionType)))
		{
			if (type != Objective.MissionType.ALL)
			{
				MissionEntryGameType entry = Entry<MissionEntryGameType>(go, type.ToString());
				entry.MissionType = type;
				if (type == Objective.MissionType.Story)
				{
					manager.DefaultStoryGameType = entry;
				}
				else if (type == Objective.MissionType.Looping)
				{
					manager.DefaultInitialGameType = entry;
				}
			}
		}
		MissionSelectionDifficulty difficulty = Child<MissionSelectionDifficulty>(go, "Difficulty");
		difficulty.easyDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Easy");
		difficulty.normalDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Normal");
		difficulty.hardDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Hard");
		difficulty.insaneDifficultyEntry = Entry<MissionEntryDifficulty>(difficulty.gameObject, "Insane");
		difficulty.easyDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "EasyTick");
		difficulty.normalDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "NormalTick");
		difficulty.hardDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "HardTick");
		difficulty.insaneDifficultyCheckbox = Child<UISprite>(difficulty.gameObject, "InsaneTick");
		MissionSelectionPlayerStyle style = Child<MissionSelectionPlayerStyle>(go, "PlayStyle");
		foreach (PlayStyle playStyle in Enum.GetValues(typeof(PlayStyle)))
		{
			style.styleVisualizationAssoc.Add(new PlayStyleCheckboxAssoc { Style = playStyle, Checkbox = Child<UISprite>(style.gameObject, playStyle + "Tick") });
		}
		Set(manager, "difficultyController", difficulty);
		Set(manager, "playStyleUIScript", style);
		// The loadout's entries: each weapon, each kind of ammunition and each gadget.
		foreach (WeaponType weapon in Enum.GetValues(typeof(WeaponType)))
		{
			Child<WeaponEntry>(handler.itemselectionManager.gameObject, weapon.ToString()).weaponType = weapon;
		}
		foreach (AmmunitionType ammo in Enum.GetValues(typeof(AmmunitionType)))
		{
			if (ammo != AmmunitionType.None && ammo != AmmunitionType.Empty)
			{
				Child<AmmoEntry>(handler.itemselectionManager.gameObject, ammo.ToString()).ammoType = ammo;
			}
		}
		foreach (GadgetType gadget in Enum.GetValues(typeof(GadgetType)))
		{
			if (gadget != GadgetType.None)
			{
				Child<GadgetEntry>(handler.itemselectionManager.gameObject, gadget.ToString()).gadgetType = gadget;
			}
		}
		// The outfit's entries, one for each outfit; it shows those the mission offers.
		foreach (AgentEnum outfit in Enum.GetValues(typeof(AgentEnum)))
		{
			Button(handler.outfitUI.gameObject, outfit.ToString(), handler.outfitUI.SelectOutfit);
		}
		Button(handler.MissionSelectionPanel.gameObject, "LoadoutButton", handler.ButtonLoadMenu_Click).AddComponent<BoxCollider>();
		Button(handler.LoadoutSelectionPanel.gameObject, "StartMissionButton", connection.StartGameFromLoadoutHUD).AddComponent<BoxCollider>();
	}

	// An entry of the selection screen: its label, its click area and sounds, its background.
	static T Entry<T>(GameObject parent, string name) where T : MissionEntry
	{
		T entry = Child<T>(parent, name, typeof(UILabel), typeof(BoxCollider), typeof(NGUIButtonSoundLink), typeof(T));
		entry.background = Child<UISprite>(entry.gameObject, "Background");
		return entry;
	}

	// The tutorial's managers: its silhouettes' manager (the silhouettes are the level's) and the
	// parent its markers go under.
	static void TutorialContent(List<GameObject> scene)
	{
		Root(scene, "SilhouetteManager", typeof(SilhouetteManager));
		Tagged(scene, "ObjectiveMarkersParent");
	}

	// The hacker's side: the network map with its camera, zoom and icons, the windows he maximizes,
	// his tools and his console.
	static void HackerContent(List<GameObject> scene)
	{
		Tagged(scene, "HackerIcon", typeof(UISprite), typeof(UISpriteAnimation), typeof(ShowHackerIcon));
		// The administrator's icon walks among the nodes, in the map's space.
		Tagged(scene, "Admin", typeof(UISprite), typeof(ControlAdminEye)).transform.parent = Get<NetworkViewLogic>(scene).transform;
		Get<NetworkViewLogic>(scene).transform.localScale = new Vector3(0.0025f, 0.0025f, 0.0025f);
		GameObject camera = Tagged(scene, "NetworkViewCamera", typeof(Camera), typeof(CameraNetworkView), typeof(CameraPostRender));
		NetworkViewZoom zoom = Child<NetworkViewZoom>(camera, "Zoom", typeof(Camera));
		zoom.camera = zoom.GetComponent<Camera>();
		NetworkViewLayout layout = Get<NetworkViewLayout>(scene);
		layout.networkViewPanel = Child<UIPanel>(camera, "Panel");
		// The node icon the editor builds the level's network from: its button, name, link ports,
		// remote access point and selection frame.
		GameObject node = Prefab("NetworkView/NodeIcon", "", typeof(UISprite), typeof(UIButton), typeof(PhotonView), typeof(NetworkViewIPAddress));
		Child<UILabel>(node, "Label");
		foreach (string port in new[] { "Input", "Output", "LeftIO", "RightIO" })
		{
			Child<UISprite>(node, port);
		}
		Child<Transform>(node, "AccessPoint");
		Child<NetworkViewIconSelectionSprite>(node, "Selection", typeof(UISprite)).background = node.GetComponent<UISprite>();
		// The marker a level's goal shows on the node.
		NodeObjectiveMarker goalMarker = Child<NodeObjectiveMarker>(node, "ObjectiveMarker", typeof(PhotonView));
		Wire(goalMarker, goalMarker.transform, 0);
		node.SetActive(true);
		layout.buttonNetworView = layout.buttonNetworViewCamera = layout.buttonNetworViewDoor = layout.buttonNetworViewFirewall = layout.buttonNetworViewFirewallLock = node;
		layout.crackedLine = new Material((Shader)null);
		layout.GetComponent<AddNetworkAccessPoint>().noConnectionLabel = Child<UILabel>(layout.gameObject, "NoConnection").gameObject;
		SetZoomBounds bounds = layout.GetComponent<SetZoomBounds>();
		bounds.zoom = zoom;
		bounds.zoomBounds = new SetZoomBounds.ZoomBounds(0.15f, 0.35f);
		bounds.zoomScale = 0.05f;
		Maximizable(layout.GetComponent<ControlView>(), new Rect(0.05f, 0.5f, 0.45f, 0.5f));
		layout.GetComponent<NetworkviewMaximizeInfo>().tooltipCamera = Child<Camera>(layout.gameObject, "TooltipCamera");
		GameObject feed = Tagged(scene, "CameraFeed", typeof(CameraFeedMaximizeInfo));
		Maximizable(feed.GetComponent<ControlView>(), new Rect(0.5f, 0f, 0.5f, 0.5f));
		// The feed's controls of a hacked security camera (manual mode, disable) and its noise.
		ManualCameraController controls = Child<ManualCameraController>(feed, "CameraControls");
		controls.OnOffToggle = Child<UIToggle>(controls.gameObject, "Auto", typeof(UISprite));
		controls.OnOffToggle.onChange.Add(new EventDelegate(controls.CutFeed));
		controls.CameraDisableToggle = Child<UIToggle>(controls.gameObject, "Disable", typeof(UISprite));
		controls.CameraDisableToggle.onChange.Add(new EventDelegate(controls.DisableCamera));
		Child<TVNoiseController>(feed, "TVNoise").TVNoise = Child<MeshRenderer>(feed, "Noise").gameObject;
		GameObject map = Tagged(scene, "TacticalMap", typeof(TacticalMapPopup), typeof(TacticalMapSelection), typeof(TacticalMapMaximizeInfo));
		Maximizable(map.GetComponent<ControlView>(), new Rect(0.5f, 0.5f, 0.5f, 0.5f));
		// The floor buttons of the level's floors, from their prefab.
		GameObject floor = Prefab("NetworkView/FloorButton", "", typeof(UISprite), typeof(ShowFloor));
		floor.GetComponent<ShowFloor>().LabelFloor = Child<UILabel>(floor, "Name");
		floor.SetActive(true);
		Child<FloorSelectorButtonsManager>(map, "FloorButtons", typeof(UIGrid)).buttonPrefab = floor;
		GameObject hacker = Get<HackersControls>(scene).gameObject;
		hacker.GetComponent<HackersControls>().cameraList.Add(Child<UICamera>(hacker, "UICamera", typeof(Camera)));
		MaximizeMissionControllerView view = Tagged(scene, "MissionControlInterface", typeof(MaximizeMissionControllerView)).GetComponent<MaximizeMissionControllerView>();
		view.iconBar = Child<Camera>(view.gameObject, "IconBar").gameObject;
		view.iconBar.GetComponent<Camera>().rect = new Rect(0f, 0f, 0.05f, 1f);
		view.middleScreenCross = Child<UISprite>(view.gameObject, "ScreenCross").gameObject;
		Child<UISpriteAnimation>(view.gameObject, "HealthMeter", typeof(UISprite)).tag = "HealthMeterTexture";
		view.networkView = Anchors(view.gameObject, "NetworkWindow", 3, 1);
		view.cameraFeed = Anchors(view.gameObject, "CameraWindow", 3, 2);
		view.tacticalMap = Anchors(view.gameObject, "MapWindow", 3, 1);
		view.console = Anchors(view.gameObject, "ConsoleWindow", 3, 2);
		FocusOnClick(view.networkView, MC_View.NetworkView, layout.GetComponent<ControlView>());
		FocusOnClick(view.cameraFeed, MC_View.CameraFeed, feed.GetComponent<ControlView>());
		FocusOnClick(view.tacticalMap, MC_View.TacticalMap, map.GetComponent<ControlView>());
		Child<IconBarManager>(view.gameObject, "IconBar", typeof(UIWidget));
		view.suspiciousMeter = Anchors(view.gameObject, "SuspicionMeter", 1, 0);
		view.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList = new[] { Child<Camera>(view.suspiciousMeter, "SuspicionCamera", typeof(ViewportFixed)) };
		// His tool buttons: the password nuker, its window from a prefab; the DDoS, with its count
		// and countdown (hidden while the story has not unlocked it); a button for each local asset,
		// with its count.
		GameObject nuker = Prefab("NetworkView/PasswordNuker", "", typeof(PasswordNukerBruteForceAttack));
		nuker.GetComponent<PasswordNukerBruteForceAttack>().passwordLabel = Child<UILabel>(nuker, "Found");
		nuker.SetActive(true);
		Child<OpenPasswordNuker>(view.gameObject, "PasswordNukerButton").passwordNukerPrefab = nuker;
		DDOSHelper ddos = Child<DDOSHelper>(view.gameObject, "DDOSButton", typeof(UISprite), typeof(UIButton));
		ddos.availableDDOSLabel = Child<UILabel>(ddos.gameObject, "Available");
		Child<UICountdownLabel>(ddos.gameObject, "Countdown", typeof(UILabel));
		ddos.GetComponent<UIButton>().onClick.Add(new EventDelegate(ddos.LaunchDDOS));
		hacker.GetComponent<HackerController>().DDosButtonGO = ddos.gameObject;
		foreach (LocalAssetType type in new[] { LocalAssetType.Ammo, LocalAssetType.HealthKit, LocalAssetType.Bribe, LocalAssetType.SocialEngineer, LocalAssetType.Cleaner })
		{
			LocalAssetButton asset = Child<LocalAssetButton>(view.gameObject, type + "Button", typeof(UISprite), typeof(UIButton));
			asset.localAssetType = type;
			asset.AmountLeftLabel = Child<UILabel>(asset.gameObject, "Left");
			asset.GetComponent<UIButton>().onClick.Add(new EventDelegate(asset.SelectLocalAsset));
		}
		GameObject tools = Child<VPNTunneling>(hacker, "HackingTools", typeof(DDOS)).gameObject;
		tools.tag = "HackingTools";
		Child<EmailClientReferences>(tools, "EmailClient").gameObject.SetActive(false);
		// The network's administrator, who walks the map while the hacker is on it (his debug
		// colouring of his targets off), and the reboot screen after he catches the hacker.
		AdminMovementManager admin = Root(scene, "AdminAI", typeof(ParticleSystem), typeof(AdminAICoordinator), typeof(AdminMovementManager)).GetComponent<AdminMovementManager>();
		admin.DDOSParticleSystem = admin.GetComponent<ParticleSystem>();
		admin.debugAdminTarget = false;
		admin.GetComponent<AdminAICoordinator>().PulsatingBackground = Child<UISprite>(admin.gameObject, "Pulse");
		Hud(scene, "RebootingNetViewHUD", typeof(RebootingNetViewHUD));
		// His tag and bribe tools for the guards on the tactical map.
		Root(scene, "HackerTools", typeof(PhotonView), typeof(HackerTagTool), typeof(HackerBribeTool));
		// The tool windows, each made from its prefab when first opened.
		GameObject firewall = Prefab("NetworkView/FirewallTool", "", typeof(FirewallTool));
		firewall.SetActive(true);
		Root(scene, "FirewallHandler", typeof(FirewallHandler)).GetComponent<FirewallHandler>().firewallToolPrefab = firewall;
		GameObject transfer = Prefab("NetworkView/FileTransfer", "", typeof(FileTransferTool));
		transfer.GetComponent<FileTransferTool>().statusLabel = Child<UILabel>(transfer, "Status");
		transfer.SetActive(true);
		Root(scene, "FileTransferManager", typeof(FileTransferManager)).GetComponent<FileTransferManager>().fileTransferPrefab = transfer;
		FuckUpMessagesController messages = hacker.GetComponent<FuckUpMessagesController>();
		messages.fuckUpMessagesView = hacker.AddComponent<FuckUpMessagesViewHacker>();
		typeof(HackerController).GetField("fuckUpMessages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hacker.GetComponent<HackerController>(), messages);
		ConsoleWindow console = Get<ConsoleWindow>(scene);
		console.fileSystem = new TextAsset("<FileSystem><Documents/></FileSystem>");
		console.usernames = new[] { "admin" };
		console.passwords = new[] { "admin" };
		console.suspiciousMeter = new Material((Shader)null);
		console.ConsoleTextLabel = Child<UILabel>(Root(scene, "ConsoleText", typeof(UITextList)), "ConsoleLabel");
		console.ConsoleTextLabel.tag = "consoleLabel";
		console.scrollbarConsole = Child<UIScrollBar>(console.gameObject, "ConsoleScroll");
		Maximizable(console.GetComponent<ControlView>(), new Rect(0.05f, 0f, 0.45f, 0.5f));
		KbeDatabase(scene);
	}

	// The KBE database window: the database its parser reads; the lists of people, groups and
	// locations, filled with a button for each entry from their row prefab, in a table, each under a
	// header that opens it; the entry's info panels and labels; the search area with its field.
	static void KbeDatabase(List<GameObject> scene)
	{
		Get<KBE_BackendParser>(scene).Kbe_Xml = Resources.Load<TextAsset>("KBEDatabase");
		GameObject row = Prefab("UI/DatabaseButton", "", typeof(UIButton), typeof(UIButtonMessage), typeof(SetIndex), typeof(ResizeButton));
		Child<UILabel>(row, "Name");
		Child<UISlicedSprite>(row, "Background");
		row.SetActive(true);
		ShowEntry entry = Tagged(scene, "DatabasePanel", typeof(ShowEntry)).GetComponent<ShowEntry>();
		entry.buttonPrefab = row;
		GameObject table = Child<UITable>(entry.gameObject, "Lists").gameObject;
		foreach (string list in new[] { "People", "Groups", "Locations" })
		{
			ExpandGroups header = Child<ExpandGroups>(table, list + "Header", typeof(UIButtonTween));
			header.table = table;
			UIButtonTween tween = header.GetComponent<UIButtonTween>();
			tween.enableTargetOnPlay = true;
			tween.disableTargetOnReverse = true;
			tween.tweenTarget = Child<Transform>(table, list).gameObject;
			tween.tweenTarget.tag = list;
		}
		foreach (string panel in new[] { "PersonInfo", "GroupInfo", "LocationInfo" })
		{
			Child<Transform>(entry.gameObject, panel);
		}
		Wire(entry, entry.transform, 0);
		SearchDatabase search = Tagged(scene, "SearchArea", typeof(SearchDatabase), typeof(UIInput)).GetComponent<SearchDatabase>();
		search.GetComponent<UIInput>().label = Child<UILabel>(search.gameObject, "Input");
		search.LabelGO = search.GetComponent<UIInput>().label.gameObject;
	}

	static GameObject Tagged(List<GameObject> scene, string tag, params Type[] components)
	{
		GameObject go = Root(scene, tag, components);
		go.tag = tag;
		return go;
	}

	// A window of the hacker's interface: its anchors (sprites, then labels, then a button).
	static GameObject Anchors(GameObject parent, string name, int sprites, int labels)
	{
		GameObject window = Child<EditOnMaximize>(parent, name).gameObject;
		var anchors = new GameObject[sprites + labels + 1];
		for (int i = 0; i < anchors.Length; i++)
		{
			anchors[i] = Child<UIWidget>(window, name + i, i >= sprites && i < sprites + labels ? typeof(UILabel) : typeof(UISprite)).gameObject;
		}
		anchors[anchors.Length - 1].AddComponent<UIButton>();
		window.GetComponent<EditOnMaximize>().anchors = anchors;
		return window;
	}

	// A window of the hacker's that he can maximize: its view in its part of the screen.
	static void Maximizable(ControlView window, Rect view)
	{
		window.debuggingControlView = Child<Camera>(window.gameObject, window.name + "View", typeof(ViewportFixed)).gameObject;
		window.debuggingControlView.GetComponent<Camera>().rect = view;
	}

	// A click into a window's view gives it the hacker's focus; its name label shows which has it.
	static void FocusOnClick(GameObject window, MC_View view, ControlView control)
	{
		EnableView focus = window.AddComponent<EnableView>();
		focus.currentView = view;
		focus.windowName = window.GetComponent<EditOnMaximize>().anchors[3].GetComponent<UILabel>();
		focus.importantCamera = control.debuggingControlView.GetComponent<Camera>();
	}

	// A HUD: each inspector reference of its components gets a child holding what it refers to.
	static GameObject Hud(List<GameObject> scene, string name, params Type[] components)
	{
		GameObject go = Root(scene, name, components);
		foreach (Type type in components)
		{
			Wire(go.GetComponent(type), go.transform, 1);
		}
		return go;
	}

	/// <summary>
	/// A HUD's wiring as authored: each empty inspector reference of the component (and of its
	/// [Serializable] groups, down to depth) gets a child holding what it refers to; a widget
	/// reference, a sprite.
	/// </summary>
	public static void Wire(object target, Transform parent, int depth)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
			{
				continue;
			}
			Type type = field.FieldType == typeof(UIWidget) ? typeof(UISprite) : field.FieldType;
			object value = field.GetValue(target);
			if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) && (UnityEngine.Object)value == null)
			{
				var child = new GameObject(field.Name);
				child.transform.parent = parent;
				object component = type == typeof(GameObject) ? (object)child : type == typeof(Transform) ? child.transform : child.AddComponent(type);
				field.SetValue(target, component);
				if (depth > 0 && component is Component)
				{
					Wire(component, child.transform, depth - 1);
				}
			}
			else if (value != null && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && depth > 0)
			{
				Wire(value, parent, depth - 1);
			}
		}
	}

	static readonly string[] Bones =
	{
		"skin_jt_m_spine02", "skin_jt_m_spine03", "skin_jt_m_spine04", "skin_jt_m_spine05", "skin_jt_m_spine06",
		"skin_jt_r_shoulder01", "skin_jt_l_shoulder01", "skin_jt_r_elbow01", "skin_jt_l_elbow01", "skin_jt_r_hand01", "skin_jt_l_hand01",
		"skin_jt_r_index02", "skin_jt_r_secWpn01", "skin_jt_r_thigh01", "skin_jt_l_thigh01", "skin_jt_r_knee_a01", "skin_jt_l_knee_a01",
		"skin_jt_r_foot01", "skin_jt_l_foot01"
	};

	// The agent in each outfit: her controllers, her capsule and her rig (the hip a metre up, the other bones under it).
	static void Agents()
	{
		GameObject dust = Prefab("Effects/LandingDust", "", typeof(ParticleSystem));
		dust.SetActive(true);
		GameObject blood = Prefab("Effects/Blood", "", typeof(ParticleSystem));
		blood.SetActive(true);
		GameObject bloodNonlethal = Prefab("Effects/BloodNonlethal", "", typeof(ParticleSystem));
		bloodNonlethal.SetActive(true);
		foreach (string outfit in new[] { "CovertOps_Warm", "Headquarters", "LowProfile_Warm", "Party", "CovertOps_Warm_Buzzcut", "LowProfile_Warm_Buzzcut", "Headquarters_Buzzcut", "WenZhi" })
		{
			GameObject agent = Prefab("Characters/Player/Variations/Katya_" + outfit, "Player", typeof(PhotonView), typeof(CharacterController), typeof(Animator), typeof(Joints),
				typeof(AgentInit), typeof(PlayerHealth), typeof(ArrestController), typeof(AgentPromptController), typeof(AgentAnimationController),
				typeof(AgentLocomotionController), typeof(AgentCoverController), typeof(AgentWeaponController), typeof(Inventory), typeof(ClimbController),
				typeof(TakedownController), typeof(GadgetController), typeof(FallingController), typeof(GetTacticalMapReferences), typeof(PlayerSaveLoadData), typeof(NavMeshAgent), typeof(NavMeshObstacle),
				typeof(HeadLookController), typeof(ConversationHeadtracking));
			agent.layer = LayerMask.NameToLayer("Player");
			agent.AddComponent<CharacterDataController>();
			agent.GetComponent<NavMeshAgent>().enabled = false;
			CharacterController capsule = agent.GetComponent<CharacterController>();
			capsule.center = new Vector3(0f, 0.9f, 0f);
			capsule.height = 1.8f;
			capsule.radius = 0.4f;
			agent.GetComponent<GetTacticalMapReferences>().marker = Child<Transform>(agent, "MapMarker").gameObject;
			agent.GetComponent<FallingController>().particleEffect = dust;
			agent.GetComponent<PlayerHealth>().bloodParticle = blood;
			agent.GetComponent<PlayerHealth>().bloodParticleNonlethal = bloodNonlethal;
			Transform hip = Child<Transform>(agent, "skin_jt_m_spine01");
			hip.localPosition = Vector3.up;
			hip.localRotation = Quaternion.Euler(90f, 0f, 0f);
			foreach (string bone in Bones)
			{
				Child<Transform>(hip.gameObject, bone).localPosition = Vector3.up * 0.3f;
			}
			agent.SetActive(true);
		}
		// The gun: one model for each weapon type, each with its pickable part.
		Weapon weapon = Prefab("Items/Weapons/Gunprefab", "", typeof(PhotonView), typeof(Weapon)).GetComponent<Weapon>();
		weapon.handAttachmentJoint = weapon.barrelEndJoint = Child<Transform>(weapon.gameObject, "Hand");
		weapon.weaponControllers = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GunAttachments parts = Child<GunAttachments>(weapon.gameObject, ((WeaponType)i).ToString());
			parts.gunModel = Child<Transform>(parts.gameObject, "Model").gameObject;
			parts.pickableGun = Child<WeaponPickableIObject>(parts.gameObject, "Pickable", typeof(BoxCollider)).gameObject;
			parts.pickableGun.GetComponent<BoxCollider>().size = new Vector3(0.25f, 0.05f, 0.15f);
			// Lying in the level, the gun is picked up in its zone, which she is in when she drops it
			// (it falls 1.3 m ahead of her).
			parts.pickableGun.tag = "InteractableObject";
			PickupZone(parts.pickableGun);
			weapon.weaponControllers[i] = parts.gameObject;
		}
		weapon.gameObject.SetActive(true);
		// The knife she takes a guard down with, its blade hidden until drawn.
		Knife knife = Prefab("Items/Weapons/KnifeKatya", "", typeof(PhotonView), typeof(Animation), typeof(Knife)).GetComponent<Knife>();
		Wire(knife, knife.transform, 0);
		Child<Transform>(knife.gameObject, "jt_Lhand");
		Child<SkinnedMeshRenderer>(knife.gameObject, "Blade");
		knife.gameObject.SetActive(true);
		Prefab("UI/SimpleMessage", "", typeof(UILabel)).SetActive(true);
		ObjectivePrefabInit row = Prefab("UI/ObjectiveRow", "", typeof(UISprite), typeof(ObjectivePrefabInit)).GetComponent<ObjectivePrefabInit>();
		Wire(row, row.transform, 0);
		row.gameObject.SetActive(true);
		// A level goal's marker over its object, and its mark on the compass.
		MarkerHandler marker = Prefab("ObjectiveMarker", "", typeof(PhotonView), typeof(MeshRenderer), typeof(MarkerHandler)).GetComponent<MarkerHandler>();
		Wire(marker, marker.transform, 0);
		marker.gameObject.SetActive(true);
		Prefab("CompassMarker", "", typeof(UISprite)).SetActive(true);
		Prefab("Prefabs/MissionInfoCarrier", "MissionInfoCarrier", typeof(MissionInfoCarrier)).SetActive(true);
		EvaluationObjectiveRow evaluationRow = Prefab("UI/EvaluationRow", "", typeof(EvaluationObjectiveRow)).GetComponent<EvaluationObjectiveRow>();
		Wire(evaluationRow, evaluationRow.transform, 0);
		evaluationRow.gameObject.SetActive(true);
		// The agent's camera, its crosshair's textures blank.
		GameObject camera = Prefab("Prefabs/AgentCamera", "AgentCamera", typeof(Camera), typeof(OptionsCamera), typeof(AgentCameraController), typeof(ZoomController),
			typeof(ForwardXZ), typeof(CrossHair), typeof(DepthOfFieldController), typeof(SpyTagCaster));
		CrossHair crossHair = camera.GetComponent<CrossHair>();
		crossHair.unarmedCrosshair = crossHair.crosshairTop = crossHair.crosshairBottom = crossHair.crosshairLeft = crossHair.crosshairRight = new Texture2D(4, 4);
		// The flashbang's blinding, off until a grenade goes off near her, and the effects it drives.
		GrenadeCameraEffect blinding = camera.AddComponent<GrenadeCameraEffect>();
		blinding.thresholdCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 1f));
		blinding.enabled = false;
		camera.AddComponent<CC_HueSaturationValue>().enabled = false;
		camera.AddComponent<CC_DoubleVision>().enabled = false;
		camera.AddComponent<CC_RGBSplit>().enabled = false;
		camera.SetActive(true);
	}

	// The guards' and civilians' networked templates (AIData.Spawn) and the guard model SpawnManager
	// puts in them.
	static void AIs()
	{
		AITemplate("AI/AITemplateEnemy", typeof(SpyTagEnemy), typeof(AIWeaponController), typeof(AICoverController), typeof(AISensorsEnemy));
		AITemplate("AI/AITemplateCivilian", typeof(AISensorsCivilian));
		AIModel("AI/Models/Tantalus", "Night_vision_scope", "tape");
		foreach (string path in new[] { "AI/Models/MercenaryFrench", "AI/Models/MercenaryMedium" })
		{
			AIModel(path, "beard01", "Skin", "SkinBalaclava", "Balaclava", "Eyebrows", "Cap", "Glasses", "Hair01");
		}
		AIModel("AI/Models/MercenaryHeavy", "beard01", "Skin", "SkinBalaclava", "Balaclava", "Eyebrows", "Glasses01", "Goggles", "GogglesHelmet", "tape");
		foreach (string path in new[] { "AI/Models/SecurityGuard", "AI/Models/SecurityGuardFit", "AI/Models/MexicanFederale", "AI/Models/MexicanFederaleFit",
			"AI/Models/DanishPolice", "AI/Models/DanishPoliceFit", "AI/Models/FrenchPolice", "AI/Models/FrenchPoliceFit" })
		{
			AIModel(path, "Beard", "Cap01", "Cap02", "LwrBodyShoes", "LwrBodyBoots", "UpprBodyArmor", "UpprBodyJacket", "UpprBodyLongsleeve", "UpprBodyPullover",
				"UpprBodyShortSleeve", "UpprBodyVest", "Hair", "Eyebrows", "Skin", "Skin02", "Eyes");
		}
		AIModel("AI/Models/PartyGuard", "Equipment", "Hair01", "Hair02", "Goatee");
		AIModel("AI/Models/Civilian");
	}

	/// <summary>
	/// A character model SpawnManager puts in a template: its animator, whose root motion and
	/// animation events the model forwards to the character's scripts, its rig and its meshes.
	/// </summary>
	static void AIModel(string path, params string[] meshes)
	{
		GameObject model = Prefab(path, "", typeof(Animator), typeof(ForwardOnAnimatorMoveToParent), typeof(ForwardAnimationEventToParent));
		AIRig(model);
		foreach (string mesh in meshes)
		{
			Child<SkinnedMeshRenderer>(model, mesh);
		}
		model.SetActive(true);
	}

	static void AITemplate(string path, params Type[] parts)
	{
		GameObject template = Prefab(path, "AI", typeof(PhotonView), typeof(CharacterController), typeof(NavMeshAgent), typeof(Joints), typeof(AIHealth), typeof(AIKnowledge),
			typeof(AIAnimationController), typeof(AILocomotionController), typeof(BehaviourController), typeof(WaypointController), typeof(PersonalHeatMapController), typeof(BarkController),
			typeof(AIConversationInfo), typeof(AudioZoneActor), typeof(CharacterDataController), typeof(HeadLookController), typeof(ConversationHeadtracking), typeof(MissionCtrlElements));
		foreach (Type part in parts)
		{
			template.AddComponent(part);
		}
		template.layer = LayerMask.NameToLayer("AI");
		AIHealth health = template.GetComponent<AIHealth>();
		health.bloodParticle = Resources.Load<GameObject>("Effects/Blood");
		health.bloodParticleNonlethal = Resources.Load<GameObject>("Effects/BloodNonlethal");
		CharacterController body = template.GetComponent<CharacterController>();
		body.center = new Vector3(0f, 0.9f, 0f);
		body.height = 1.8f;
		body.radius = 0.3f;
		MissionCtrlElements hackerView = template.GetComponent<MissionCtrlElements>();
		hackerView.missionCtrlTagMarker = Child<Transform>(template, "TagMarker").gameObject;
		hackerView.nguiAnimationPanel = Child<Transform>(template, "Panel").gameObject;
		// What the hacker's cameras see of him.
		Child<MeshRenderer>(Child<Transform>(template, "MissionCtrlElements").gameObject, "CamDetectionRenderer");
		// His marks on the tactical map, shown once a camera has seen him: a click on the mark goes
		// to his EnemyMarkerInteraction.
		SetMarker marks = Child<SetMarker>(hackerView.nguiAnimationPanel, "Markers");
		marks.aliveMarker = AIMark(marks, "Alive");
		marks.deadMarker = AIMark(marks, "Dead");
		marks.hostileMarker = AIMark(marks, "Hostile");
		hackerView.markers = marks.gameObject;
		hackerView.markers.SetActive(false);
		template.SetActive(true);
	}

	// The hair and skin materials the guards' spawn controllers dress them in (blank: no art here).
	static void AIMaterialsContent(List<GameObject> scene)
	{
		AIMaterials materials = Root(scene, "AIMaterials", typeof(AIMaterials)).GetComponent<AIMaterials>();
		foreach (FieldInfo field in typeof(AIMaterials).GetFields())
		{
			if (field.FieldType == typeof(Material))
			{
				field.SetValue(materials, new Material(Shader.Find("Diffuse")));
			}
		}
	}

	static GameObject AIMark(SetMarker marks, string name)
	{
		UIButtonMessage click = Child<UIButtonMessage>(marks.gameObject, name, typeof(PhotonView), typeof(UISprite), typeof(BoxCollider), typeof(ControlMapIconScale), typeof(EnemyMarkerInteraction));
		click.functionName = "InteractwithEnemyIcon";
		return click.gameObject;
	}

	/// <summary>
	/// A character model's rig: the hip a metre up, its up axis forward, the stomach on it; the
	/// solar plexus upright above it, the chest and the neck above that, the head (its -up axis
	/// forward) above those, the arms with their hands on the solar plexus, the legs with their feet
	/// and the holster on the hip.
	/// </summary>
	static void AIRig(GameObject model)
	{
		Transform hip = Child<Transform>(model, "skin_jt_m_spine01");
		hip.localPosition = Vector3.up;
		hip.localRotation = Quaternion.Euler(90f, 0f, 0f);
		Child<Transform>(hip.gameObject, "skin_jt_m_spine02").localPosition = new Vector3(0f, 0f, -0.15f);
		Transform chest = Child<Transform>(hip.gameObject, "skin_jt_m_spine03");
		chest.localPosition = new Vector3(0f, 0f, -0.3f);
		chest.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		Child<Transform>(chest.gameObject, "skin_jt_m_spine04").localPosition = Vector3.up * 0.1f;
		Child<Transform>(chest.gameObject, "skin_jt_m_spine05").localPosition = Vector3.up * 0.2f;
		Transform head = Child<Transform>(chest.gameObject, "skin_jt_m_spine06");
		head.localPosition = Vector3.up * 0.3f;
		head.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		foreach (string side in new[] { "l", "r" })
		{
			Transform elbow = Child<Transform>(Child<Transform>(chest.gameObject, "skin_jt_" + side + "_shoulder01").gameObject, "skin_jt_" + side + "_elbow01");
			Transform hand = Child<Transform>(elbow.gameObject, "skin_jt_" + side + "_hand01");
			Transform knee = Child<Transform>(Child<Transform>(hip.gameObject, "skin_jt_" + side + "_thigh01").gameObject, "skin_jt_" + side + "_knee_a01");
			Child<Transform>(knee.gameObject, "skin_jt_" + side + "_foot01");
			if (side == "r")
			{
				Child<Transform>(hand.gameObject, "skin_jt_r_index02");
			}
		}
		Child<Transform>(hip.gameObject, "skin_jt_r_secWpn01");
	}

	// ---- prefabs ----

	/// <summary>
	/// A popup window: its text, a one-button (OK) row and a two-button (OK, Cancel) row, the buttons
	/// calling the window's handlers.
	/// </summary>
	public static PopupController PopupWindow(GameObject go)
	{
		PopupController popup = go.GetComponent<PopupController>();
		popup.UiLabel = Child<UILabel>(go, "Text");
		popup.buttonOK = Child<PopupButtons>(go, "ButtonOK").gameObject;
		PopupButtons one = popup.buttonOK.GetComponent<PopupButtons>();
		one.OK_Button = Button(popup.buttonOK, "OK", popup.OKButtonPressed);
		popup.buttonOK_Cancel = Child<PopupButtons>(go, "ButtonOKCancel").gameObject;
		PopupButtons two = popup.buttonOK_Cancel.GetComponent<PopupButtons>();
		two.OK_Button = Button(popup.buttonOK_Cancel, "OK", popup.OKButtonPressed);
		two.Cancel_Button = Button(popup.buttonOK_Cancel, "Cancel", popup.CancelButtonPressed);
		return popup;
	}

	// The tutorial's windows, the agent's and the hacker's: a popup window on its own panel, with its
	// buttons' captions, and the key icons and the step counter hidden until a step shows them.
	static void TutorialWindows()
	{
		foreach (string path in new[] { "TutorialWindow", "TutorialWindowHacker" })
		{
			GameObject go = Prefab(path, "", typeof(UIPanel), typeof(PopupControllerTutorial));
			var window = (PopupControllerTutorial)PopupWindow(go);
			PopupButtons two = window.buttonOK_Cancel.GetComponent<PopupButtons>();
			window.buttonsConfirmation = new[] { Caption(window.buttonOK.GetComponent<PopupButtons>().OK_Button), Caption(two.OK_Button) };
			window.buttonsDecline = new[] { Caption(two.Cancel_Button) };
			window.singleIcon = Child<UISprite>(go, "SingleIcon");
			window.firstIcon = Child<UISprite>(go, "FirstIcon");
			window.secondIcon = Child<UISprite>(go, "SecondIcon");
			window.counterLabel = Child<UILabel>(go, "Counter");
			foreach (Component hidden in new Component[] { window.singleIcon, window.firstIcon, window.secondIcon, window.counterLabel })
			{
				hidden.gameObject.SetActive(false);
			}
			go.SetActive(true);
		}
	}

	// The base's flow manager and the briefing simulator it spawns, its light the projector.
	static void Base()
	{
		Prefab("Base/BaseFlowManager", "", typeof(PhotonView), typeof(BaseFlowManager)).SetActive(true);
		BriefingProjectorController simulator = Prefab("BriefingSimulator", "", typeof(PhotonView), typeof(Light), typeof(BriefingProjectorController)).GetComponent<BriefingProjectorController>();
		simulator.projectorLight = simulator.GetComponent<Light>();
		simulator.gameObject.SetActive(true);
	}

	static UILabel Caption(GameObject button)
	{
		return button.transform.Find("Label").GetComponent<UILabel>();
	}

	static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		UIButton button = Child<UIButton>(parent, name);
		Child<UILabel>(button.gameObject, "Label");
		button.onClick.Add(new EventDelegate(onClick));
		return button.gameObject;
	}

	// The pickups the hacker's dead drops bring to a stash spot, each taken in its zone.
	static void DeadDrops()
	{
		foreach (KeyValuePair<string, Type> pickup in new Dictionary<string, Type> { { DeadDropLogic.pathAmmoDeadDrop, typeof(AmmoPickableIObject) }, { DeadDropLogic.pathHealthDeadDrop, typeof(HealthPickableIObject) } })
		{
			GameObject drop = Prefab(pickup.Key, "InteractableObject", typeof(PhotonView), typeof(BoxCollider), pickup.Value);
			drop.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.3f);
			PickupZone(drop);
			drop.SetActive(true);
		}
	}

	// The options menu the pause menu makes, its panel hidden until shown; the key lists' reset
	// calls its own key defaults, as a prefab reaches no scene object.
	static void OptionsMenu()
	{
		OptionWidgets();
		GameObject go = Prefab("UI/OptionsMenuManager", "", typeof(OptionsMenuController), typeof(SetupDefaultKeys));
		go.GetComponent<OptionsMenuController>().optionsHUD = Child<Transform>(go, "OptionsHUD").gameObject;
		OptionsPanel(go.GetComponent<OptionsMenuController>().optionsHUD, go.GetComponent<SetupDefaultKeys>());
		go.SetActive(true);
	}

	// The options panel's widgets, which its rows copy in (InstantiateUIPrefab), each telling the
	// description what it is bound to; and the key lists' row.
	static void OptionWidgets()
	{
		LACheckbox checkbox = Prefab("UI/OptionsCheckbox", "", typeof(LACheckbox), typeof(NotifyDescription)).GetComponent<LACheckbox>();
		checkbox.onGo = Button(checkbox.gameObject, "On", checkbox.Uncheck);
		checkbox.offGo = Button(checkbox.gameObject, "Off", checkbox.Check);
		checkbox.gameObject.SetActive(true);
		SliderTextValue slider = Prefab("UI/OptionsSlider", "", typeof(UISlider), typeof(SliderTextValue), typeof(NotifyDescription)).GetComponent<SliderTextValue>();
		slider.slider = slider.GetComponent<UISlider>();
		slider.valueLabel = Child<UILabel>(slider.gameObject, "Value");
		slider.gameObject.SetActive(true);
		DropdownList dropdown = Prefab("UI/OptionsDropdown", "", typeof(UISprite), typeof(DropdownList), typeof(NotifyDescription)).GetComponent<DropdownList>();
		dropdown.DefaultLabel = Child<UILabel>(dropdown.gameObject, "Label");
		dropdown.ArrowSprite = Child<UISprite>(dropdown.gameObject, "Arrow");
		dropdown.gameObject.SetActive(true);
		KeybindingRow row = Prefab("UI/KeybindingRow", "", typeof(KeybindingRow)).GetComponent<KeybindingRow>();
		row.nameLabel = Child<UILabel>(row.gameObject, "Name");
		row.primaryButtonGo = KeyButton(row.gameObject, KeybindingButton.Type.Primary);
		row.secondaryButtonGo = KeyButton(row.gameObject, KeybindingButton.Type.Secondary);
		row.gameObject.SetActive(true);
	}

	static GameObject KeyButton(GameObject row, KeybindingButton.Type type)
	{
		KeybindingButton button = Child<KeybindingButton>(row, type.ToString(), typeof(UIButton));
		button.keybindingType = type;
		button.keyLabel = Child<UILabel>(button.gameObject, "Key");
		return button.gameObject;
	}

	/// <summary>
	/// The options panel: a row for each setting of the game's options sections, bound to it by
	/// section and setting index (their order in GameOptions and in the section) and calling the
	/// controller's method of its name, its widget copied in as it wakes: a checkbox for a bool, a
	/// slider for a number, a dropdown for a choice. The difficulty rows are hidden from the co-op
	/// hacker; a label describes the option pointed at; below, the key lists and the button that
	/// resets them to the default keys.
	/// </summary>
	static void OptionsPanel(GameObject hud, SetupDefaultKeys defaults)
	{
		Child<OptionsDescription>(hud, "Description", typeof(UILabel));
		GameObject game = Child<Transform>(hud, "Game").gameObject;
		Choice(game, "Subtitles", 0, 0, "OnIntOptionChanged", "OptionsValueSubtitlesAlwaysHide", "OptionsValueSubtitlesOnlyOptions", "OptionsValueSubtitlesAlwaysShow");
		Checkbox(game, "AutoReload", 0, 1, "OnBoolOptionChanged");
		Slider(game, "AimAssist", 0, 2, "OnFloatOptionChanged").showPercentage = true;
		Checkbox(game, "BloodEffects", 0, 3, "OnBoolOptionChanged");
		GameObject audio = Child<Transform>(hud, "Audio").gameObject;
		string[] volumes = { "MasterVolume", "MusicVolume", "EffectsVolume", "VoiceVolume" };
		for (int i = 0; i < volumes.Length; i++)
		{
			Slider(audio, volumes[i], 1, i, "Apply" + volumes[i]).showPercentage = true;
		}
		GameObject video = Child<Transform>(hud, "Video").gameObject;
		Checkbox(video, "FullScreen", 2, 0, "ApplyFullScreen");
		Row<InstantiateResolutionPrefab>(video, typeof(BindOptionValueResolution), "Resolution", 2, 1, "ApplyResolution", "Dropdown");
		Checkbox(video, "VSync", 2, 2, "ApplyVSync");
		Slider(video, "FieldOfView", 2, 3, "ApplyFieldOfView").showRange = new Vector2(30f, 90f);
		Row<InstantiateVideoSettingPrefab>(video, typeof(BindOptionValueDropdownList), "QualityPreset", 2, 4, "ApplyQualityPreset", "Dropdown");
		Choice(video, "TextureResolution", 2, 5, "ApplyTextureResolution", "OptionsValueTextureResolutionFull", "OptionsValueTextureResolutionHalf", "OptionsValueTextureResolutionQuarter");
		Slider(video, "ShadowDistance", 2, 6, "ApplyShadowDistance").showRange = new Vector2(0f, 150f);
		Choice(video, "ShadowQuality", 2, 7, "OnIntOptionChanged", "OptionsValueShadowQualityLow", "OptionsValueShadowQualityMedium", "OptionsValueShadowQualityHigh", "OptionsValueShadowQualityVeryHigh");
		Checkbox(video, "FastApproximateAA", 2, 8, "ApplyFXAA");
		Checkbox(video, "Bloom", 2, 9, "ApplyBloom");
		Checkbox(video, "ScreenSpaceAmbientOcclusion", 2, 10, "ApplySSAO");
		Choice(video, "DepthOfField", 2, 11, "ApplyDepthOfField", "OptionsValueDepthOfFieldOff", "OptionsValueDepthOfFieldDialogueOnly", "OptionsValueDepthOfFieldFull");
		Checkbox(video, "GlobalFog", 2, 12, "ApplyGlobalFog");
		GameObject controls = Child<Transform>(hud, "Controls").gameObject;
		Slider(controls, "MouseSensitivity", 3, 0, "ApplyMouseSensitivity").showRange = new Vector2(1f, 10f);
		Checkbox(controls, "InvertMouseYAxis", 3, 1, "ApplyInvertMouseYAxis");
		Checkbox(controls, "ToggleAim", 3, 2, "OnBoolOptionChanged");
		OptionsDifficultyView difficulty = Child<OptionsDifficultyView>(hud, "Difficulty");
		difficulty.difficultyNotAvailable = Child<UILabel>(difficulty.gameObject, "NotAvailable").gameObject;
		difficulty.difficultyNotAvailable.SetActive(false);
		Checkbox(difficulty.gameObject, "MinimalInterface", 4, 0, "OnBoolOptionChanged");
		var levels = new List<string> { "OptionsNameDifficultyEasy", "OptionsNameDifficultyNormal", "OptionsNameDifficultyHard", "OptionsNameDifficultyInsane" };
		Row<InstantiateDropdownListPrefab>(difficulty.gameObject, typeof(BindOptionValueDifficultyPreset), "DifficultyPreset", 4, 1, "ApplyDifficultyPreset", "Dropdown").dropdownListItems = new List<string>(levels);
		string[] values = { "PlayerHealth", "EnemyHealth", "EnemyAwareness", "EnemySightRange", "AdminSpeed" };
		for (int i = 0; i < values.Length; i++)
		{
			InstantiateSliderPrefab slider = Slider(difficulty.gameObject, values[i], 4, i + 2, "OnIntOptionChanged");
			slider.showStringValues = new List<string>(levels);
			slider.hasTextualInformation = true;
		}
		GameObject keys = Child<UIScrollView>(hud, "Keybindings", typeof(UIPanel)).gameObject;
		foreach (CreateKeybindings.Type type in Enum.GetValues(typeof(CreateKeybindings.Type)))
		{
			CreateKeybindings list = Child<CreateKeybindings>(keys, type.ToString(), typeof(UIGrid));
			list.type = type;
			list.rowPrefab = Resources.Load<GameObject>("UI/KeybindingRow").GetComponent<KeybindingRow>();
			list.background = Child<UISprite>(keys, type + "Background");
		}
		Button(hud, "ResetKeys", defaults.ResetDefaultKeys);
	}

	// A row of the options panel bound to a setting, the widget prefab it copies in as it wakes.
	static T Row<T>(GameObject parent, Type bind, string setting, int section, int index, string controller, string widget) where T : InstantiateUIPrefab
	{
		T row = Child<T>(parent, setting, bind);
		BindOptionValue binding = (BindOptionValue)row.GetComponent(bind);
		binding.sectionIndex = section;
		binding.settingIndex = index;
		binding.settingName = setting;
		binding.controllerName = controller;
		row.prefab = Resources.Load<GameObject>("UI/Options" + widget);
		return row;
	}

	static void Checkbox(GameObject parent, string setting, int section, int index, string controller)
	{
		Row<InstantiateCheckboxPrefab>(parent, typeof(BindOptionValueCheckbox), setting, section, index, controller, "Checkbox");
	}

	static InstantiateSliderPrefab Slider(GameObject parent, string setting, int section, int index, string controller)
	{
		return Row<InstantiateSliderPrefab>(parent, typeof(BindOptionValueSlider), setting, section, index, controller, "Slider");
	}

	static void Choice(GameObject parent, string setting, int section, int index, string controller, params string[] items)
	{
		Row<InstantiateDropdownListPrefab>(parent, typeof(BindOptionValueDropdownList), setting, section, index, controller, "Dropdown").dropdownListItems = new List<string>(items);
	}

	// A row of the co-op panel's game list: the room's name, its players, a lock for a password,
	// the highlight of the one picked.
	static void RoomRow()
	{
		GameObject row = Prefab("UI/GameTuple", "", typeof(UIToggle), typeof(UIDragScrollView), typeof(SetAvailableGameTuple), typeof(SelectGameTuple));
		SetAvailableGameTuple tuple = row.GetComponent<SetAvailableGameTuple>();
		tuple.gameName = Child<UILabel>(row, "Name");
		tuple.noOfPlayers = Child<UILabel>(row, "Players");
		tuple.maxNumberOfPlayer = Child<UILabel>(row, "MaxPlayers");
		tuple.lockIcon = Child<UISprite>(row, "Lock");
		row.GetComponent<UIToggle>().activeSprite = Child<UISprite>(row, "Highlight");
		row.SetActive(true);
	}

	// The loading screen: its bar starts empty and shows the completed image once full.
	static void LoadingScreen()
	{
		GameObject go = Prefab("LoadingScreen/LoadingScreen", "LoadingScreen", typeof(LoadingScreenManager));
		LoadingScreenManager screen = go.GetComponent<LoadingScreenManager>();
		screen.slider = Child<UISlider>(go, "Slider", typeof(LoadingCompletedImage));
		screen.slider.value = 0f;
		LoadingCompletedImage completed = screen.slider.GetComponent<LoadingCompletedImage>();
		completed.completedLoadingImage = Child<UISprite>(go, "CompletedImage");
		completed.completedLoadingImage.enabled = false;
		screen.slider.onChange.Add(new EventDelegate(completed.ValueChange));
		screen.loadingLabel = Child<UILabel>(go, "Loading");
		screen.hintLabel = Child<UILabel>(go, "Hint");
		go.SetActive(true);
	}

	/// <summary>
	/// The thrown gadgets (Items/Gadgets/...): each grenade with its fuse, the model it hides as it
	/// goes off and the effect it leaves there; the flashbang and the frag grenade, lying in a level
	/// or dropped, are picked up in their zone. The pager: in the networked object, its small body with
	/// its script and its pickup zone (off while it flies); its icon on the hacker's map, whose click
	/// sets it off, with its selection frame.
	/// </summary>
	static void Gadgets()
	{
		foreach (string effect in new[] { "Effects/Explosion", "Effects/GasCloud" })
		{
			Prefab(effect, "", typeof(ParticleSystem)).SetActive(true);
		}
		var pickups = new Dictionary<GadgetType, Type> { { GadgetType.GrenadeFlashbang, typeof(FlashbangGrenadePickableIObject) }, { GadgetType.GrenadeFragmentation, typeof(FragGrenadePickableIObject) } };
		foreach (GadgetType type in new[] { GadgetType.GrenadeFlashbang, GadgetType.GrenadeFragmentation, GadgetType.GrenadeKnockoutGas, GadgetType.GrenadeNerveGas })
		{
			GameObject grenade = Prefab(PlayerGadget.GetPrefabString(type), "", typeof(PhotonView), typeof(SphereCollider), typeof(Rigidbody), typeof(GrenadeExplosion));
			grenade.GetComponent<Rigidbody>().isKinematic = true;
			grenade.GetComponent<SphereCollider>().radius = 0.05f;
			GrenadeExplosion explosion = grenade.GetComponent<GrenadeExplosion>();
			explosion.renderers = Child<Transform>(grenade, "Model").gameObject;
			explosion.startAfterSec = 1f;
			explosion.particleEffectPath = type == GadgetType.GrenadeKnockoutGas || type == GadgetType.GrenadeNerveGas ? "Effects/GasCloud" : "Effects/Explosion";
			Type pickup;
			if (pickups.TryGetValue(type, out pickup))
			{
				grenade.tag = "InteractableObject";
				grenade.AddComponent(pickup);
				PickupZone(grenade);
			}
			grenade.SetActive(true);
		}
		GameObject pager = Prefab(PagerGadget.PrefabString, "", typeof(PhotonView));
		PagerIObject io = Child<PagerIObject>(pager, "Pager", typeof(Rigidbody), typeof(BoxCollider));
		io.gameObject.tag = "InteractableObject";
		io.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.03f, 0.06f);
		io.trigger = PickupZone(io.gameObject).gameObject;
		SetPagerIcon icon = Child<SetPagerIcon>(pager, "MissionControlElements");
		io.missionCtrlElements_GO = icon.gameObject;
		UIButtonMessage click = Child<UIButtonMessage>(icon.gameObject, "Marker", typeof(UISprite), typeof(BoxCollider), typeof(ControlMapIconScale));
		click.gameObject.layer = LayerMask.NameToLayer("MinimapActive");
		click.target = icon.gameObject;
		click.functionName = "ClickEvent";
		io.tacticalMapMarker = click.gameObject;
		io.tacticalMapMarker.SetActive(false);
		icon.normalMarker = io.tacticalMapMarker;
		icon.nguiPanel = Child<UIPanel>(icon.gameObject, "Panel").gameObject;
		icon.selection = Child<UISprite>(icon.nguiPanel, "Selection").gameObject;
		icon.interactableObject = io;
		pager.SetActive(true);
	}

	// The intel devices an intel spawner places (InfoDevices/...): each picked up in its zone.
	static void InfoDevices()
	{
		foreach (IntelObject type in new[] { IntelObject.InfoDeviceCasette, IntelObject.InfoDeviceCD, IntelObject.InfoDeviceFloppy, IntelObject.InfoDeviceMD, IntelObject.InfoDeviceVHS })
		{
			GameObject device = Prefab("InfoDevices/" + type, "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(IntelPickupIObject));
			device.GetComponent<IntelPickupIObject>().intelObjectType = type;
			device.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.05f, 0.15f);
			PickupZone(device);
			device.SetActive(true);
		}
	}

	// A pick-up's zone: a sphere of radius 4 scaled to a quarter, so she steps into it 1.4 m from the
	// pick-up (1 m and her own 0.4), within the 1.6 m (2/5 of its radius) where the trigger keeps the
	// prompt.
	public static SphereCollider PickupZone(GameObject pickup)
	{
		SphereCollider zone = Child<SphereCollider>(pickup, "Zone", typeof(InteractableObjectTrigger));
		zone.isTrigger = true;
		zone.radius = 4f;
		zone.transform.localScale = Vector3.one * 0.25f;
		return zone;
	}

	// ---- helpers ----

	// A new root object of the scene being built, with the given components.
	static GameObject Root(List<GameObject> scene, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		scene.Add(go);
		return go;
	}

	// A child of the parent holding T (and the other components given).
	public static T Child<T>(GameObject parent, string name, params Type[] components) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The one component of type T among the scene's objects.
	static T Get<T>(List<GameObject> scene) where T : Component
	{
		foreach (GameObject go in scene)
		{
			T found = go.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// A prefab under its Resources path, inactive until built; activate it once it is.
	static GameObject Prefab(string path, string tag, params Type[] components)
	{
		var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		if (tag != "")
		{
			go.tag = tag;
		}
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		PlayerLoop.RegisterAsset(path, go);
		return go;
	}
}
