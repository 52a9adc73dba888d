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
		LobbyCoopMenu coop = Get<LobbyCoopMenu>(scene);
		menu.MultiplayerLobby = coop.gameObject;
		coop.MainMenuHUD = hud;
		coop.GameTypeDropdown = Dropdown(coop.gameObject, "GameType", "PUBLIC", "PRIVATE");
		coop.MissionTypeDropdown = Dropdown(coop.gameObject, "MissionType", "STORYLINE", "CHALLENGE", "HEADQUARTERS");
	}

	static DropdownList Dropdown(GameObject parent, string name, params string[] items)
	{
		DropdownList dropdown = Child<DropdownList>(parent, name, typeof(UISprite));
		dropdown.DefaultLabel = Child<UILabel>(dropdown.gameObject, "Label");
		dropdown.ArrowSprite = Child<UISprite>(dropdown.gameObject, "Arrow");
		dropdown.DropdownListItems = new List<string>(items);
		return dropdown;
	}

	// ---- a mission or HQ ----

	static void MissionContent(List<GameObject> scene)
	{
		foreach (string tag in new[] { "AIDespawner", "PopUpMenuNetwork" })
		{
			Root(scene, tag).tag = tag;
		}
		Tagged(scene, "MissionControllerCamera", typeof(Camera));
		Tagged(scene, "MinimapCamera", typeof(Camera), typeof(CameraFollow));
		GameObject decals = Prefab("Decals", "", typeof(Edelweiss.DecalSystem.DS_Decals));
		decals.SetActive(true);
		Tagged(scene, "DecalManager", typeof(BloodSplatterDecalManager)).GetComponent<BloodSplatterDecalManager>().bloodSplatterDecalsPrefab = decals;
		MissionSelectionLoadoutHandler selection = Get<MissionSelectionLoadoutHandler>(scene);
		selection.MissionSelectionPanel = Child<UIPanel>(selection.gameObject, "MissionSelectionPanel");
		selection.LoadoutSelectionPanel = Child<UIPanel>(selection.gameObject, "LoadoutSelectionPanel");
		selection.LoadoutBackButton = Child<Transform>(selection.LoadoutSelectionPanel.gameObject, "Back").gameObject;
		selection.KatyaModel = Child<Transform>(selection.gameObject, "KatyaModel").gameObject;
		selection.itemselectionManager = Child<ItemSelectionManager>(selection.LoadoutSelectionPanel.gameObject, "Items");
		selection.outfitUI = Child<OutfitUI>(selection.LoadoutSelectionPanel.gameObject, "Outfit");
		selection.missioninfoCarrier = Resources.Load<GameObject>("Prefabs/MissionInfoCarrier").GetComponent<MissionInfoCarrier>();
		HackerContent(scene);
		// The level's dialogue folder, as its InfoLevel is authored: its mission's, or the challenge
		// maps' (an HQ's script chooses its own).
		string level = Application.loadedLevelName;
		InfoLevel.DialogueName folder;
		if (level.StartsWith("CM_"))
		{
			Get<InfoLevel>(scene).dialogueFolder = InfoLevel.DialogueName.ChallengeMap;
		}
		else if (level.StartsWith("Mission") && Enum.TryParse(level.Substring(0, 9), out folder))
		{
			Get<InfoLevel>(scene).dialogueFolder = folder;
		}
		GameObject hud = Hud(scene, "AgentHUD", typeof(HotbarManager), typeof(AgentHUDManager));
		hud.tag = "AgentHUDElements";
		FuckUpMessagesController failMessages = hud.GetComponent<AgentHUDManager>().FuckUpMessages;
		failMessages.fuckUpMessagesView = failMessages.gameObject.AddComponent<FuckUpMessagesViewSpy>();
		Child<Camera>(hud, "HUDCamera");
		foreach (Type type in new[] { typeof(PromptManager), typeof(LockPickingHUD), typeof(KeyPadNumHUDHandler),
			typeof(LevelTransitionAgentPopup), typeof(ReadableIObjectPopUp), typeof(AgentTextChatManager) })
		{
			Hud(scene, type.Name, type);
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
		Hud(scene, "PCLoginHUD", typeof(PCLoginHUD)).GetComponent<PCLoginHUD>().emailManager.inbox.AddComponent<UITable>();
		// The objective list: a row for each objective, from its row prefab.
		ObjectiveMessageScreen objectiveScreen = Root(scene, "ObjectivesHUD", typeof(ObjectiveMessageScreen)).GetComponent<ObjectiveMessageScreen>();
		objectiveScreen.objectiveTable = Child<UITable>(objectiveScreen.gameObject, "Table");
		objectiveScreen.objectivePrefab = Resources.Load<GameObject>("UI/ObjectiveRow");
		Hud(scene, "ScreenEffects", typeof(FadeScreen), typeof(TypeOnScreen));
		Hud(scene, "MissionDoneScreen", typeof(MissionDoneScreenManager));
		GameObject tools = Root(scene, "HackingTools");
		tools.tag = "HackingTools";
		Child<EmailClientReferences>(tools, "EmailClient").gameObject.SetActive(false);
		PlayerMessageManager messages = Get<PlayerMessageManager>(scene);
		messages.messageTable = Child<UITable>(messages.gameObject, "Table");
		messages.simpleMessagePrefab = Resources.Load<GameObject>("UI/SimpleMessage");
		GameObject evaluation = Root(scene, "EvaluationHUD", typeof(PhotonView), typeof(MissionEvaluationManager));
		Get<MissionObjectiveManager>(scene).missionEvaluationHUD = evaluation;
		// The evaluation's two pages, hidden until it shows them: the results, with a row for each
		// objective from its row prefab, and the footprint.
		MissionEvaluationManager evaluationManager = evaluation.GetComponent<MissionEvaluationManager>();
		evaluationManager.missionEvaluationResults = Child<MissionEvaluationResults>(evaluation, "Results");
		evaluationManager.missionEvaluationResults.objectiveRow = Resources.Load<GameObject>("UI/EvaluationRow").GetComponent<EvaluationObjectiveRow>();
		Wire(evaluationManager.missionEvaluationResults, evaluationManager.missionEvaluationResults.transform, 1);
		evaluationManager.missionEvaluationFootprints = Child<MissionEvaluationFootprints>(evaluation, "Footprints");
		Wire(evaluationManager.missionEvaluationFootprints, evaluationManager.missionEvaluationFootprints.transform, 1);
		evaluationManager.missionEvaluationResults.gameObject.SetActive(false);
		evaluationManager.missionEvaluationFootprints.gameObject.SetActive(false);
		// The leave-the-area popup's buttons.
		LevelTransitionAgentPopup leave = Get<LevelTransitionAgentPopup>(scene);
		leave.buttonAccept.AddComponent<LevelTransitionPopUpBtn>().functionality = LevelTransitionPopUpBtn.ButtonFunctionality.Accept;
		leave.buttonCancel.AddComponent<LevelTransitionPopUpBtn>().functionality = LevelTransitionPopUpBtn.ButtonFunctionality.Cancel;
		Get<MissionInit>(scene).agentCameraPrefab = Resources.Load<GameObject>("Prefabs/AgentCamera");
		// The pause menu, hidden until Esc: its buttons call the menu's handlers.
		PauseMenuManager pause = Child<PauseMenuManager>(Get<PlayerControls>(scene).gameObject, "PauseMenu");
		pause.gameObject.SetActive(false);
		Get<PlayerControls>(scene).playerPauseMenu = pause.gameObject;
		Button(pause.gameObject, "Resume", pause.ResumeButtonClick);
		pause.loadFromCheckpointButton = Button(pause.gameObject, "LoadFromCheckpoint", pause.LoadFromCheckpointClick).GetComponent<UIButton>();
		pause.loadFromStartButton = Button(pause.gameObject, "LoadFromStart", pause.LoadFromStartClick).GetComponent<UIButton>();
		pause.abortButton = Button(pause.gameObject, "Abort", pause.AbortClicked).GetComponent<UIButton>();
		pause.inviteButton = Button(pause.gameObject, "Invite", pause.InviteClicked).GetComponent<UIButton>();
		Button(pause.gameObject, "MainMenu", pause.MainMenuButtonClick);
		Button(pause.gameObject, "Quit", pause.QuitButtonClick);
	}

	// The hacker's side: the network map with its camera, zoom and icons, the windows he maximizes,
	// his tools and his console.
	static void HackerContent(List<GameObject> scene)
	{
		Tagged(scene, "HackerIcon", typeof(UISprite), typeof(UISpriteAnimation), typeof(ShowHackerIcon));
		Tagged(scene, "Admin", typeof(UISprite), typeof(ControlAdminEye));
		Tagged(scene, "ContextMenu", typeof(BoxCollider), typeof(NetworkViewLogic), typeof(CenterOnNetworkviewNode)).transform.localScale = new Vector3(0.0025f, 0.0025f, 0.0025f);
		GameObject camera = Tagged(scene, "NetworkViewCamera", typeof(Camera), typeof(CameraNetworkView), typeof(CameraPostRender));
		NetworkViewZoom zoom = Child<NetworkViewZoom>(camera, "Zoom", typeof(Camera));
		zoom.camera = zoom.GetComponent<Camera>();
		NetworkViewLayout layout = Get<NetworkViewLayout>(scene);
		layout.networkViewPanel = Child<UIPanel>(camera, "Panel");
		SetZoomBounds bounds = layout.GetComponent<SetZoomBounds>();
		bounds.zoom = zoom;
		bounds.zoomBounds = new SetZoomBounds.ZoomBounds(0.15f, 0.35f);
		bounds.zoomScale = 0.05f;
		Maximizable(layout.GetComponent<ControlView>());
		layout.GetComponent<NetworkviewMaximizeInfo>().tooltipCamera = Child<Camera>(layout.gameObject, "TooltipCamera");
		Maximizable(Tagged(scene, "CameraFeed", typeof(CameraFeedMaximizeInfo)).GetComponent<ControlView>());
		GameObject map = Tagged(scene, "TacticalMap", typeof(TacticalMapPopup), typeof(TacticalMapSelection), typeof(TacticalMapMaximizeInfo));
		Maximizable(map.GetComponent<ControlView>());
		Child<FloorSelectorButtonsManager>(map, "FloorButtons", typeof(UIGrid));
		GameObject hacker = Get<HackersControls>(scene).gameObject;
		hacker.GetComponent<HackersControls>().cameraList.Add(Child<UICamera>(hacker, "UICamera", typeof(Camera)));
		MaximizeMissionControllerView view = Tagged(scene, "MissionControlInterface", typeof(MaximizeMissionControllerView)).GetComponent<MaximizeMissionControllerView>();
		view.iconBar = Child<Camera>(view.gameObject, "IconBar").gameObject;
		view.middleScreenCross = Child<UISprite>(view.gameObject, "ScreenCross").gameObject;
		view.networkView = Anchors(view.gameObject, "NetworkWindow", 3, 1);
		view.cameraFeed = Anchors(view.gameObject, "CameraWindow", 3, 2);
		view.tacticalMap = Anchors(view.gameObject, "MapWindow", 3, 1);
		view.console = Anchors(view.gameObject, "ConsoleWindow", 3, 2);
		Child<IconBarManager>(view.gameObject, "IconBar", typeof(UIWidget));
		view.suspiciousMeter = Anchors(view.gameObject, "SuspicionMeter", 1, 0);
		view.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList = new[] { Child<Camera>(view.suspiciousMeter, "SuspicionCamera", typeof(ViewportFixed)) };
		GameObject tools = Child<VPNTunneling>(hacker, "HackingTools", typeof(DDOS)).gameObject;
		tools.tag = "HackingTools";
		Child<EmailClientReferences>(tools, "EmailClient").gameObject.SetActive(false);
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
		Maximizable(console.GetComponent<ControlView>());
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

	// A window of the hacker's that he can maximize: its view in a corner of the screen.
	static void Maximizable(ControlView window)
	{
		window.debuggingControlView = Child<Camera>(window.gameObject, window.name + "View", typeof(ViewportFixed)).gameObject;
		window.debuggingControlView.GetComponent<Camera>().rect = new Rect(0.5f, 0f, 0.5f, 0.5f);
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
		foreach (string outfit in new[] { "CovertOps_Warm", "Headquarters", "LowProfile_Warm", "Party", "CovertOps_Warm_Buzzcut", "LowProfile_Warm_Buzzcut", "Headquarters_Buzzcut", "WenZhi" })
		{
			GameObject agent = Prefab("Characters/Player/Variations/Katya_" + outfit, "Player", typeof(PhotonView), typeof(CharacterController), typeof(Animator), typeof(Joints),
				typeof(AgentInit), typeof(PlayerHealth), typeof(ArrestController), typeof(AgentPromptController), typeof(AgentAnimationController),
				typeof(AgentLocomotionController), typeof(AgentCoverController), typeof(AgentWeaponController), typeof(Inventory), typeof(ClimbController),
				typeof(TakedownController), typeof(GadgetController), typeof(FallingController), typeof(GetTacticalMapReferences), typeof(PlayerSaveLoadData), typeof(NavMeshAgent), typeof(NavMeshObstacle),
				typeof(HeadLookController), typeof(ConversationHeadtracking));
			agent.layer = LayerMask.NameToLayer("Player");
			agent.GetComponent<NavMeshAgent>().enabled = false;
			CharacterController capsule = agent.GetComponent<CharacterController>();
			capsule.center = new Vector3(0f, 0.9f, 0f);
			capsule.height = 1.8f;
			capsule.radius = 0.4f;
			agent.GetComponent<GetTacticalMapReferences>().marker = Child<Transform>(agent, "MapMarker").gameObject;
			agent.GetComponent<FallingController>().particleEffect = dust;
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
			weapon.weaponControllers[i] = parts.gameObject;
		}
		weapon.gameObject.SetActive(true);
		Prefab("UI/SimpleMessage", "", typeof(UILabel)).SetActive(true);
		ObjectivePrefabInit row = Prefab("UI/ObjectiveRow", "", typeof(UISprite), typeof(ObjectivePrefabInit)).GetComponent<ObjectivePrefabInit>();
		Wire(row, row.transform, 0);
		row.gameObject.SetActive(true);
		Prefab("Prefabs/MissionInfoCarrier", "MissionInfoCarrier", typeof(MissionInfoCarrier)).SetActive(true);
		EvaluationObjectiveRow evaluationRow = Prefab("UI/EvaluationRow", "", typeof(EvaluationObjectiveRow)).GetComponent<EvaluationObjectiveRow>();
		Wire(evaluationRow, evaluationRow.transform, 0);
		evaluationRow.gameObject.SetActive(true);
		// An objective's marker in the world, and its icon on the compass.
		MarkerHandler marker = Prefab("ObjectiveMarker", "", typeof(PhotonView), typeof(MarkerHandler)).GetComponent<MarkerHandler>();
		Wire(marker, marker.transform, 0);
		marker.gameObject.SetActive(true);
		Prefab("CompassMarker", "", typeof(UISprite)).SetActive(true);
		// The agent's camera, its crosshair's textures blank.
		GameObject camera = Prefab("Prefabs/AgentCamera", "AgentCamera", typeof(Camera), typeof(OptionsCamera), typeof(AgentCameraController), typeof(ZoomController),
			typeof(ForwardXZ), typeof(CrossHair), typeof(DepthOfFieldController), typeof(SpyTagCaster));
		CrossHair crossHair = camera.GetComponent<CrossHair>();
		crossHair.unarmedCrosshair = crossHair.crosshairTop = crossHair.crosshairBottom = crossHair.crosshairLeft = crossHair.crosshairRight = new Texture2D(4, 4);
		camera.SetActive(true);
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

	static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		UIButton button = Child<UIButton>(parent, name);
		Child<UILabel>(button.gameObject, "Label");
		button.onClick.Add(new EventDelegate(onClick));
		return button.gameObject;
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
