using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>E: the hacker on the network map (CM_Corporate's map from Resources/Networks).</summary>
public partial class HackerTests : GameTest, IDisposable
{
	readonly ITestOutputHelper output;
	readonly StringWriter errors = new StringWriter();
	readonly TextWriter oldError;

	public HackerTests(ITestOutputHelper output)
	{
		this.output = output;
		oldError = Console.Error;
		Console.SetError(errors);
	}

	void IDisposable.Dispose()
	{
		output.WriteLine(errors.ToString());
		Console.SetError(oldError);
		Dispose();
	}

	NetworkViewLayout layout;
	NetworkViewZoom zoom;

	static GameObject Tagged(string name, string tag, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.tag = tag;
		return go;
	}

	// The node prefab of the network view: button sprite, label, link ports and access point.
	static GameObject NodePrefab(string path)
	{
		GameObject node = Inactive(path, typeof(UISprite), typeof(UIButton), typeof(PhotonView), typeof(NetworkViewIPAddress));
		Inactive("Label", typeof(UILabel)).transform.parent = node.transform;
		foreach (string port in new[] { "Input", "Output", "LeftIO", "RightIO" })
		{
			Inactive(port, typeof(UISprite)).transform.parent = node.transform;
		}
		Inactive("AccessPoint").transform.parent = node.transform;
		foreach (Transform child in node.transform)
		{
			child.gameObject.SetActive(true);
		}
		GameObject selection = Inactive("Selection", typeof(UISprite), typeof(NetworkViewIconSelectionSprite));
		selection.GetComponent<NetworkViewIconSelectionSprite>().background = node.GetComponent<UISprite>();
		selection.transform.parent = node.transform;
		PlayerLoop.RegisterAsset(path, node);
		node.SetActive(true);
		return node;
	}

	// The hacker's side of a mission scene, as the level holds it: the map is generated from the
	// level's network file, as the editor does before the scene is saved.
	void BuildScene()
	{
		GameObject prefab = NodePrefab("Test/NetworkNode");
		Active("Steam", typeof(SteamStatsAndAchievements));
		Active("SetupDefaultKeys", typeof(SetupDefaultKeys));
		Active("AudioManager", typeof(AudioManager), typeof(AudioBusManager));
		Tagged("MinimapCamera", "MinimapCamera").SetActive(true);
		McInterface();
		GameObject feed = Tagged("CameraFeed", "CameraFeed", typeof(CameraFeedMaximizeInfo));
		Maximizable(feed.GetComponent<ControlView>());
		feed.SetActive(true);
		GameObject map = Tagged("TacticalMap", "TacticalMap", typeof(TacticalMapPopup), typeof(TacticalMapSelection), typeof(TacticalMapMaximizeInfo));
		Maximizable(map.GetComponent<ControlView>());
		map.SetActive(true);
		GameObject hud = Tagged("AgentHUD", "AgentHUDElements");
		Active("HUDCamera", typeof(Camera)).transform.parent = hud.transform;
		hud.SetActive(true);
		Active("PlayerControls", typeof(PlayerControls));
		LocalizationObject().SetActive(true);
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		Active("UnlockProgressionManager", typeof(UnlockProgressionManager));
		GameObject objectives = Inactive("ObjectiveMessageScreen", typeof(ObjectiveMessageScreen));
		objectives.GetComponent<ObjectiveMessageScreen>().objectiveTable = Active("ObjectiveTable", typeof(UITable)).GetComponent<UITable>();
		objectives.SetActive(true);
		RebootHud();
		PcLoginHud();
		Active("InfoLevel", typeof(InfoLevel)).GetComponent<InfoLevel>().enabled = false;
		Active("LobbyNetworkLogic", typeof(LobbyNetworkLogic));
		Active("MissionFlowManager", typeof(PhotonView), typeof(MissionFlowManager));

		// The cheat console reads the agent's HUD, which this scene has not.
		GameObject managers = Inactive("Managers", typeof(PhotonView), typeof(CheatManager), typeof(FootprintManager), typeof(PromptManager));
		managers.GetComponent<CheatManager>().enabled = false;
		managers.GetComponent<PromptManager>().promptLabel = Label("Prompt", managers.transform);
		managers.SetActive(true);
		GameObject hacker = Tagged("Hacker", "Hacker", typeof(PhotonView), typeof(HackersControls), typeof(HackerController), typeof(FuckUpMessagesController));
		GameObject tools = Tagged("HackingTools", "HackingTools", typeof(VPNTunneling), typeof(DDOS));
		tools.transform.parent = hacker.transform;
		Inactive("EmailClient", typeof(EmailClientReferences)).transform.parent = tools.transform;
		tools.SetActive(true);

		GameObject contextMenu = Tagged("ContextMenu", "ContextMenu", typeof(BoxCollider), typeof(NetworkViewLogic), typeof(CenterOnNetworkviewNode));
		GameObject camera = Tagged("NetworkViewCamera", "NetworkViewCamera", typeof(Camera), typeof(CameraNetworkView), typeof(CameraPostRender));
		Active("Panel", typeof(UIPanel)).transform.parent = camera.transform;
		GameObject zoom = Inactive("Zoom", typeof(Camera), typeof(NetworkViewZoom));
		zoom.transform.parent = camera.transform;
		this.zoom = zoom.GetComponent<NetworkViewZoom>();
		this.zoom.camera = zoom.GetComponent<Camera>();
		Tagged("PopUpMenu", "PopUpMenuNetwork").SetActive(true);
		Tagged("HackerIcon", "HackerIcon", typeof(UISprite), typeof(UISpriteAnimation), typeof(ShowHackerIcon)).SetActive(true);
		Tagged("AdminEye", "Admin", typeof(UISprite), typeof(ControlAdminEye)).SetActive(true);
		Active("DebugMissionController", typeof(DebugMissionController));
		Active("MissionControllerManager", typeof(PhotonView), typeof(MissionControllerManager));
		Active("FirewallHandler", typeof(FirewallHandler)).GetComponent<FirewallHandler>().firewallToolPrefab = ToolPrefab("Test/FirewallTool", typeof(FirewallTool));
		GameObject transfer = ToolPrefab("Test/FileTransfer", typeof(FileTransferTool));
		transfer.GetComponent<FileTransferTool>().statusLabel = Label("Status", transfer.transform);
		Active("FileTransferManager", typeof(FileTransferManager)).GetComponent<FileTransferManager>().fileTransferPrefab = transfer;

		GameObject logic = Tagged("NetworkviewLogic", "NetworkviewLogic", typeof(PhotonView), typeof(NetworkViewLayout), typeof(PasswordGeneration),
			typeof(ConnectionLinesAnimation), typeof(SetZoomBounds), typeof(AddNetworkAccessPoint), typeof(NetworkViewSelection), typeof(NetworkviewMaximizeInfo));
		Maximizable(logic.GetComponent<ControlView>());
		logic.GetComponent<NetworkviewMaximizeInfo>().tooltipCamera = Active("TooltipCamera", typeof(Camera)).GetComponent<Camera>();
		layout = logic.GetComponent<NetworkViewLayout>();
		layout.buttonNetworView = layout.buttonNetworViewCamera = layout.buttonNetworViewDoor = prefab;
		layout.buttonNetworViewFirewall = layout.buttonNetworViewFirewallLock = prefab;
		layout.networkViewPanel = camera.GetComponentsInChildren<UIPanel>(true)[0];
		layout.crackedLine = new Material(Shader.Find("Unlit"));
		SetZoomBounds bounds = logic.GetComponent<SetZoomBounds>();
		bounds.zoom = this.zoom;
		bounds.zoomBounds = new SetZoomBounds.ZoomBounds(0.15f, 0.35f);
		bounds.zoomScale = 0.05f;

		// The map is in NGUI's world space, which the UI root scales down to screen units.
		contextMenu.transform.localScale = new Vector3(0.0025f, 0.0025f, 0.0025f);
		contextMenu.SetActive(true);
		camera.SetActive(true);
		layout.GenerateNetworkViewIcons();
		HackerConsole();
		hacker.GetComponent<FuckUpMessagesController>().fuckUpMessagesView = hacker.AddComponent<FuckUpMessagesViewHacker>();
		typeof(HackerController).GetField("fuckUpMessages", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(hacker.GetComponent<HackerController>(), hacker.GetComponent<FuckUpMessagesController>());
		hacker.GetComponent<HackersControls>().emailManager = PCLoginHUD.instance.emailManager;
		hacker.GetComponent<HackersControls>().cameraList.Add(Active("UICamera", typeof(Camera), typeof(UICamera)).GetComponent<UICamera>());
		hacker.SetActive(true);
		logic.SetActive(true);
		zoom.SetActive(true);
		GameObject admin = Inactive("AdminAI", typeof(ParticleSystem), typeof(AdminAICoordinator), typeof(AdminMovementManager));
		admin.GetComponent<AdminMovementManager>().DDOSParticleSystem = admin.GetComponent<ParticleSystem>();
		admin.GetComponent<AdminMovementManager>().debugAdminTarget = false;
		admin.GetComponent<AdminAICoordinator>().PulsatingBackground = Active("Pulse", typeof(UISprite)).GetComponent<UISprite>();
		admin.SetActive(true);
	}

	// The hacker's screen: the icon bar and each window's widgets that a maximized layout moves
	// (EditOnMaximize anchors: sprites, labels, then the minimize button).
	static void McInterface()
	{
		GameObject go = Tagged("MCInterface", "MissionControlInterface", typeof(MaximizeMissionControllerView));
		MaximizeMissionControllerView view = go.GetComponent<MaximizeMissionControllerView>();
		view.iconBar = Active("IconBar", typeof(Camera));
		view.iconBar.GetComponent<Camera>().rect = new Rect(0f, 0f, 0.05f, 1f);
		view.middleScreenCross = Active("ScreenCross", typeof(UISprite));
		view.networkView = Anchors("NetworkWindow", 3, 1);
		view.cameraFeed = Anchors("CameraWindow", 3, 2);
		view.tacticalMap = Anchors("MapWindow", 3, 1);
		view.suspiciousMeter = Anchors("SuspicionMeter", 1, 0);
		view.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList = new[] { Active("SuspicionCamera", typeof(Camera), typeof(ViewportFixed)).GetComponent<Camera>() };
		go.SetActive(true);
	}

	static GameObject Anchors(string name, int sprites, int labels)
	{
		GameObject window = Active(name, typeof(EditOnMaximize));
		var anchors = new GameObject[sprites + labels + 1];
		for (int i = 0; i < anchors.Length; i++)
		{
			anchors[i] = Active(name + i, i >= sprites && i < sprites + labels ? typeof(UILabel) : typeof(UISprite));
			anchors[i].transform.parent = window.transform;
		}
		anchors[anchors.Length - 1].AddComponent<UIButton>();
		window.GetComponent<EditOnMaximize>().anchors = anchors;
		return window;
	}

	// A window's own view camera, which a maximized window stretches over the screen.
	static void Maximizable(ControlView window)
	{
		window.debuggingControlView = Active(window.name + "View", typeof(Camera), typeof(ViewportFixed));
		window.debuggingControlView.GetComponent<Camera>().rect = new Rect(0.5f, 0f, 0.5f, 0.5f);
	}

	static UILabel Label(string name, Transform parent)
	{
		GameObject go = Active(name, typeof(UILabel));
		go.transform.parent = parent;
		return go.GetComponent<UILabel>();
	}

	static void RebootHud()
	{
		GameObject go = Inactive("RebootingNetViewHUD", typeof(RebootingNetViewHUD));
		RebootingNetViewHUD hud = go.GetComponent<RebootingNetViewHUD>();
		hud.dialingLabel = Label("Dialing", go.transform);
		hud.connetionterminated = Label("Terminated", go.transform);
		hud.connectedLabel = Label("Connected", go.transform);
		hud.rebootLabel = Label("Reboot", go.transform);
		hud.timer = Label("Timer", go.transform);
		hud.connetionterminatedBG = Active("TerminatedBG", typeof(UISprite)).GetComponent<UISprite>();
		hud.BackgroundSprite = Active("Background", typeof(UISprite)).GetComponent<UISprite>();
		go.SetActive(true);
	}

	// The PC login window and the email client behind it.
	static void PcLoginHud()
	{
		GameObject row = Inactive("Test/EmailRow", typeof(UISprite), typeof(UIButton), typeof(MailData));
		MailData mail = row.GetComponent<MailData>();
		mail.fromVal = Label("From", row.transform);
		mail.subjectVal = Label("Subject", row.transform);
		mail.dateVal = Label("Date", row.transform);
		Active("Coloring", typeof(EvenOddColoring)).transform.parent = row.transform;
		PlayerLoop.RegisterAsset("Test/EmailRow", row);
		row.SetActive(true);

		GameObject client = Inactive("EmailClient", typeof(EmailManager), typeof(EmailParser));
		EmailManager email = client.GetComponent<EmailManager>();
		email.emailInstance = row;
		email.inbox = Active("Inbox", typeof(UITable), typeof(EvenOddManager));
		email.inbox.transform.parent = client.transform;
		foreach (string field in new[] { "emailText", "from", "to", "subject", "cc", "date", "AttachementsLabel" })
		{
			typeof(EmailManager).GetField(field).SetValue(email, Label(field, client.transform));
		}
		email.AttachementsButton = Inactive("Attachment", typeof(UISprite), typeof(UIButton), typeof(BoxCollider), typeof(EmailAttachmentDownload));
		EmailAttachmentDownload download = email.AttachementsButton.GetComponent<EmailAttachmentDownload>();
		download.EmailManagerReference = email;
		download.label = email.AttachementsLabel;
		email.AttachementsButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(download.StartDownloadingFile));
		email.AttachementsButton.transform.parent = client.transform;
		email.AttachementsButton.SetActive(true);
		email.scrollBar = Inactive("ScrollBar", typeof(UIScrollBar), typeof(ScrollWithButtons)).GetComponent<ScrollWithButtons>();
		email.scrollBar.UpButton = Active("Up");
		email.scrollBar.DownButton = Active("Down");
		email.scrollBar.gameObject.SetActive(true);

		GameObject go = Inactive("PCLoginHUD", typeof(PCLoginHUD));
		PCLoginHUD login = go.GetComponent<PCLoginHUD>();
		client.transform.parent = go.transform;
		client.SetActive(true);
		login.emailManager = email;
		login.username = Label("Username", go.transform);
		login.password = Label("Password", go.transform);
		login.passwordInput = Active("PasswordInput", typeof(UIInput)).GetComponent<UIInput>();
		login.passwordInput.label = login.password;
		login.passwordInput.onSubmit.Add(new EventDelegate(login.ComparePassword));
		login.passwordMessageGO = Active("PasswordMessage");
		login.passwordMessageGO_Label = Label("PasswordMessageLabel", login.passwordMessageGO.transform);
		login.welcomeLogInWindow = Active("Welcome");
		login.ExplanationLabel = Label("Explanation", go.transform);
		go.SetActive(true);
	}

	// The hacker's console window and its text list.
	static void HackerConsole()
	{
		GameObject list = Active("ConsoleText", typeof(UITextList));
		UILabel text = Label("ConsoleLabel", list.transform);
		text.gameObject.tag = "consoleLabel";
		GameObject go = Tagged("ConsoleWindow", "Console", typeof(PhotonView), typeof(ConsoleWindow));
		ConsoleWindow console = go.GetComponent<ConsoleWindow>();
		console.fileSystem = new TextAsset("<FileSystem><Documents/></FileSystem>");
		console.usernames = new[] { "root" };
		console.passwords = new[] { "toor" };
		console.suspiciousMeter = new Material(Shader.Find("Unlit"));
		console.ConsoleTextLabel = text;
		console.scrollbarConsole = Active("ConsoleScroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		go.SetActive(true);
	}

	static GameObject ToolPrefab(string path, params Type[] components)
	{
		GameObject tool = Inactive(path, components);
		PlayerLoop.RegisterAsset(path, tool);
		tool.SetActive(true);
		return tool;
	}

	// A solo hacker in CM_Corporate, once the mission has set the map up: on the home node.
	void StartHacker(string scene = "CM_Corporate")
	{
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.MC;
		GameInfo.isServer = true;
		GameInfo.isNetworkSetup = true;
		MissionFlowManager.gameHasStarted = false;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
		PlayerLoop.SceneLoader = name => BuildScene();
		Application.LoadLevel(scene);
		PlayerLoop.Run(2);
		layout.Initialize();
		PlayerLoop.Run(1);
	}

	// The mission has started: the administrator walks the map. The agent's input is not in this
	// scene, so its controls stay off.
	static void StartAdmin()
	{
		Active("GameOptions", typeof(GameOptions));
		MissionFlowManager.gameHasStarted = true;
		PlayerControls.instance.enabled = false;
		PlayerLoop.Run(2);
	}

	static NetworkViewControls Controls
	{
		get { return HackersControls.instance.GetControls<NetworkViewControls>(); }
	}

	static NetworkViewIconInfo Node(string id)
	{
		return NetworkViewLayout.instance.listNetworkNodes.First(n => n.id == id);
	}

	static string Here
	{
		get { return HackersControls.instance.CurrentHackerNode.id; }
	}

	// The door of the lobby, as the level holds it under its root.
	static DoorManager Door(string tag)
	{
		GameObject root = new GameObject("Door_" + tag);
		GameObject go = Inactive("Door", typeof(PhotonView), typeof(DoorManager));
		go.transform.parent = root.transform;
		DoorManager door = go.GetComponent<DoorManager>();
		door.tag = tag;
		go.SetActive(true);
		return door;
	}

	[Fact]
	public void J32_MoveCommands_TakeTheHackerAlongTheLinks()
	{
		StartHacker();
		Assert.Equal("HOME", Here);
		int moves = 0;
		Controls.OnMcMoved += icon => moves++;

		Controls.RightMovement();
		Assert.Equal("DOMAIN_OFFICE", Here);
		Controls.DownMovement();
		Assert.Equal("PC_RECEPTION", Here);
		Controls.RightMovement();
		Assert.Equal("DOOR_LOBBY", Here);
		Controls.DownMovement();

		Assert.Equal("DOOR_LOBBY", Here);
		Assert.Equal(3, moves);
		Assert.Same(Node("DOOR_LOBBY"), GameObject.FindWithTag("HackerIcon").GetComponent<ShowHackerIcon>().currentNode);
	}

	[Fact]
	public void J32_VpnTunnel_CyclesThroughTheRemoteModems()
	{
		StartHacker();
		layout.AddRemoteAccess(Node("DOOR_LOBBY"));

		Controls.NextVPNNode();
		Assert.Equal("DOOR_LOBBY", Here);
		Controls.NextVPNNode();
		Assert.Equal("HOME", Here);
	}

	[Fact]
	public void J32_ZoomKeys_ZoomTheNetworkMapWithinItsBoundsWhileItHasFocus()
	{
		StartHacker();
		Camera view = zoom.camera;
		// The widest view takes in the whole map, as the layout worked it out.
		float widest = layout.GetComponent<SetZoomBounds>().zoomBounds.minZoom;
		view.orthographicSize = 0.6f;
		PlayerLoop.mousePosition = new Vector3(640f, 360f, 0f);

		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(5);
		Assert.Equal(widest, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", 1f);
		PlayerLoop.Run(15);
		Assert.Equal(0.15f, view.orthographicSize, 4);

		HackersControls.instance.CameraMaximizeWindow();
		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(2);
		Assert.Equal(0.15f, view.orthographicSize, 4);

		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		HackersControls.instance.NetworkMaximizeWindow();
		PlayerLoop.RunFrame();
		Assert.Equal(0.3f, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(30);
		Assert.Equal(2 * widest, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		HackersControls.instance.NetworkMaximizeWindow();
		PlayerLoop.RunFrame();
		Assert.Equal(widest, view.orthographicSize, 4);
	}

	// A key tapped within the frame, and the handler its key event runs.
	static void Tap(KeyCode key, Action handler)
	{
		PlayerLoop.PressKey(key);
		handler();
		PlayerLoop.RunFrame();
	}

	[Fact]
	public void J32_CycleAndMaximizeKeys_MoveTheFocusAndKeepOneWindowMaximized()
	{
		StartHacker();
		HackersControls controls = HackersControls.instance;
		ControlView feed = GameObject.FindWithTag("CameraFeed").GetComponent<ControlView>();
		ControlView map = GameObject.FindWithTag("TacticalMap").GetComponent<ControlView>();
		UIWidget feedField = GameObject.Find("CameraWindow0").GetComponent<UIWidget>();

		Tap(KeyCode.Tab, controls.ChangeFocusWindow);
		Assert.Equal(MC_View.CameraFeed, controls.activeMCView);
		Tap(KeyCode.Tab, controls.ChangeFocusWindow);
		Assert.Equal(MC_View.TacticalMap, controls.activeMCView);
		Tap(KeyCode.LeftControl, controls.ChangeFocusWindow);
		Assert.Equal(MC_View.CameraFeed, controls.activeMCView);

		controls.MaximizeWindow();
		PlayerLoop.RunFrame();
		Assert.Same(feed, NetworkViewLogic.instance.CurrentMaximeWindow);
		Assert.Equal(-3, feedField.rightAnchor.absolute);
		Assert.Equal(new Rect(0.05f, 0f, 1f, 1f), feed.debuggingControlView.GetComponent<Camera>().rect);

		Tap(KeyCode.Tab, controls.ChangeFocusWindow);
		Assert.Equal(MC_View.TacticalMap, controls.activeMCView);
		Assert.Same(map, NetworkViewLogic.instance.CurrentMaximeWindow);
		Assert.False(feed.isInMaximizedView);
		Assert.Equal(0, feedField.rightAnchor.absolute);
		Assert.Equal(new Rect(0.5f, 0f, 0.5f, 0.5f), feed.debuggingControlView.GetComponent<Camera>().rect);

		controls.MaximizeWindow();
		PlayerLoop.RunFrame();
		Assert.False(map.isInMaximizedView);
		Assert.Null(NetworkViewLogic.instance.CurrentMaximeWindow);
	}

	[Fact]
	public void J33_ActionKeyOnADoorNode_CracksItAndOpensTheDoor()
	{
		StartHacker();
		DoorManager door = Door("DoorLobby");
		int suspicious = 0;
		NetworkViewLogic.instance.AdminSuspiciousEvent += node => suspicious++;
		Controls.RightMovement();
		Controls.DownMovement();
		Controls.RightMovement();

		Controls.DoAction();
		PlayerLoop.Run(150);
		Assert.Equal(NetworkViewIconInfo.NodeState.Connected, Node("DOOR_LOBBY").nodeState);
		PlayerLoop.Run(40);

		Assert.Equal(NetworkViewIconInfo.NodeState.Hacked, Node("DOOR_LOBBY").nodeState);
		Assert.Equal(DoorState.Opened, door.CurrentDoorState);
		Assert.Equal(1, suspicious);
	}

	[Fact]
	public void J33_NodeAction_RefusedOnNonDevicesWhileCrackingAndWhileRebooting()
	{
		StartHacker();
		NetworkViewLogic.instance.ClickedIcon = Node("DOMAIN_OFFICE");
		Assert.False(NetworkViewLogic.instance.ExecuteAction("Connect"));

		NetworkViewLogic.instance.ClickedIcon = Node("PC_RECEPTION");
		Assert.True(NetworkViewLogic.instance.ExecuteAction("Connect"));
		Assert.False(NetworkViewLogic.instance.ExecuteAction("Connect"));

		NetworkViewLogic.instance.ClickedIcon = Node("DOOR_LOBBY");
		NetworkViewLogic.instance.RebootNetworkView();
		Assert.False(NetworkViewLogic.instance.ExecuteAction("Connect"));
	}

	// A plant's network in a row from the home node: a domain, a power node and a pressure
	// control, each node given as id, type guid and tag; the administrator has no baked ways here.
	static void PlantNetwork()
	{
		string[] nodes = { "HOME", "4dd88465-762f-4d13-92d0-899ab205b4b6", "HomeNode", "DOMAIN", "d43b1f2c-6515-4a91-8edd-26437f439557", "Domain",
			"POWER", "f1f26883-9722-4144-970a-aab6278d2ac5", "Transformer", "PRESSURE", "e0dc0073-59aa-4413-acbc-a51958e0e43d", "SteamPipe" };
		string xml = "<Network>";
		for (int i = 0; i < nodes.Length; i += 3)
		{
			xml += "<Node Id='" + nodes[i] + "' Guid='" + nodes[i + 1] + "'><Area X='" + i * 100 + "' Y='0' Width='40' Height='40'/>"
				+ "<Parameter guid='02c59e5b-f663-4cd1-be84-4cc72a93f065' value='" + nodes[i + 2] + "'/></Node>"
				+ (i == 0 ? "" : "<Link node1='" + nodes[i - 3] + "' node2='" + nodes[i] + "' connector1='out' connector2='in'/>");
		}
		PlayerLoop.RegisterAsset("Networks/Test_Plant", new TextAsset(xml + "</Network>"));
		PlayerLoop.RegisterAsset("BakedInfoNV/Test_Plant_NVBakedInfo", new TextAsset("<Nodes/>"));
		PlayerLoop.RegisterAsset("BakedInfoNV/Test_Plant_NVBakedInfoPaths", new TextAsset("<Nodes/>"));
	}

	[Fact]
	public void J33_ActionOnPowerAndPressureNodes_HacksTheTransformerAndSteamPipe()
	{
		PlantNetwork();
		StartHacker("Test_Plant");
		Tagged("AIManager", "AIManager", typeof(PhotonView), typeof(AICoordinator)).SetActive(true);
		GameObject go = Inactive("Transformer", typeof(PhotonView), typeof(TransformerIObject));
		TransformerIObject transformer = go.GetComponent<TransformerIObject>();
		Set(transformer, "firedParticleEffect", Active("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		transformer.tag = "Transformer";
		go.SetActive(true);
		go = Inactive("SteamPipe", typeof(PhotonView), typeof(SteamPipeIObject));
		Active("Valve", typeof(Rigidbody)).transform.parent = go.transform;
		SteamPipeIObject pipe = go.GetComponent<SteamPipeIObject>();
		pipe.tag = "SteamPipe";
		go.SetActive(true);
		PlayerLoop.RunFrame();
		Controls.RightMovement();
		Controls.RightMovement();
		var power = (NetworkViewIconInfoTransformer)Node("POWER");

		Controls.DoAction();
		Assert.Equal(NetworkViewIconInfoTransformer.State.Hacking, power.CurrentState);
		Assert.False(NetworkViewLogic.instance.ExecuteAction(power.mainAction));
		Controls.RightMovement();
		Assert.Equal("POWER", Here);
		PlayerLoop.Run(190);
		Assert.Equal(TransformerIObject.TransformState.Hacked, transformer.State);
		Assert.False(NetworkViewLogic.instance.ExecuteAction(power.mainAction));
		Controls.RightMovement();
		Controls.DoAction();
		PlayerLoop.Run(190);
		Assert.Equal(SteamPipeIObject.SteamPipeState.Hacked, pipe.state);

		// The reboot after the administrator's catch sets every node back.
		power.ResetStatus();
		Node("PRESSURE").ResetStatus();
		Assert.Equal(TransformerIObject.TransformState.Default, transformer.State);
		Assert.Equal(SteamPipeIObject.SteamPipeState.Default, pipe.state);
		Assert.Same(Node("PRESSURE"), NetworkViewLogic.instance.ClickedIcon);
		Assert.True(NetworkViewLogic.instance.ExecuteAction("Connect"));
	}

	[Fact]
	public void J33_ServerNode_TakesTheActionOnlyWhileTheMissionOpensIt()
	{
		StartHacker();
		NetworkViewLogic.instance.ClickedIcon = Node("SERVER_DATA");
		Assert.False(NetworkViewLogic.instance.ExecuteAction("Connect"));
		MissionControllerManager.instance.ChangeServerNodeState("DoorLobby", true);
		MissionControllerManager.instance.ChangeServerNodeState("ServerData", true);
		MissionControllerManager.instance.ChangeServerNodeState("ServerData", false);
		Assert.False(NetworkViewLogic.instance.ExecuteAction("Connect"));

		MissionControllerManager.instance.ChangeServerNodeState("ServerData", true);
		Assert.True(NetworkViewLogic.instance.ExecuteAction("Connect"));
		PlayerLoop.Run(190);

		Assert.Equal(NetworkViewIconInfo.NodeState.Hacked, Node("SERVER_DATA").nodeState);
	}

	[Fact]
	public void J34_ActionOnAFirewallLock_BreaksTheFirewallAndOpensTheWay()
	{
		StartHacker();
		Controls.RightMovement();
		Controls.RightMovement();
		Assert.Equal("FIREWALL_LOCK_A", Here);
		Controls.RightMovement();
		Assert.Equal("FIREWALL_LOCK_A", Here);

		Controls.DoAction();
		Assert.True(FirewallHandler.instance.IsFireWallHudOpen);
		Controls.LeftMovement();
		Assert.Equal("FIREWALL_LOCK_A", Here);
		PlayerLoop.Run(190);

		Assert.False(FirewallHandler.instance.IsFireWallHudOpen);
		Assert.True(((NetworkViewIconInfoFirewall)Node("FIREWALL")).IsFirewallHacked);
		Assert.True(((NetworkViewIconInfoFirewall)Node("FIREWALL_LOCK_B")).IsFirewallHacked);
		Controls.RightMovement();
		Assert.Equal("FIREWALL_LOCK_B", Here);
		Controls.RightMovement();
		Assert.Equal("SERVER_DATA", Here);
	}

	// The reception PC in the level: the object of the node PC_RECEPTION.
	static PCInteractableObject Pc()
	{
		GameObject go = Inactive("PC", typeof(PhotonView), typeof(PCInteractableObject));
		go.GetComponent<PCInteractableObject>().tag = "PCReception";
		go.SetActive(true);
		return go.GetComponent<PCInteractableObject>();
	}

	static SecurityKeyPad Keypad(string tag, string code)
	{
		GameObject go = Inactive("Keypad", typeof(PhotonView), typeof(SecurityKeyPad));
		go.tag = "InteractableObject";
		SecurityKeyPad keypad = go.GetComponent<SecurityKeyPad>();
		keypad.tag = tag;
		keypad.keypadCode = code;
		go.SetActive(true);
		return keypad;
	}

	static void Type(UIInput input, string text)
	{
		input.isSelected = true;
		input.value = text;
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.RunFrame();
	}

	// The hacker cracks the reception PC; its password is then known to the PC login.
	static string CrackPc()
	{
		Controls.RightMovement();
		Controls.DownMovement();
		Controls.DoAction();
		PlayerLoop.Run(190);
		return Node("PC_RECEPTION").GetPassword();
	}

	[Fact]
	public void J35_PcCrackedWhileTheAgentIsAtIt_RevealsThePasswordThatOpensTheInbox()
	{
		StartHacker();
		PCInteractableObject pc = Pc();
		Keypad("KeypadLobby", "4711");
		PCLoginHUD login = PCLoginHUD.instance;
		pc.Action();
		Assert.True(login.IsEnabled);
		Assert.Equal("jdoe", login.username.text);
		Assert.False(login.passwordMessageGO.activeSelf);
		Type(login.passwordInput, Node("PC_RECEPTION").GetPassword());
		Assert.False(login.emailManager.gameObject.activeSelf);

		string password = CrackPc();
		Assert.True(login.passwordMessageGO.activeSelf);
		Assert.Equal("Password: " + password, login.passwordMessageGO_Label.text);
		Type(login.passwordInput, "guess");
		Assert.False(login.emailManager.gameObject.activeSelf);
		Assert.Equal(LocalizationGUI.instance.Localized_Data["Email_Password_Error"], login.ExplanationLabel.text);
		PlayerLoop.Run(125);
		Assert.Equal(LocalizationGUI.instance.Localized_Data["Email_Default_Text"], login.ExplanationLabel.text);
		Type(login.passwordInput, password);

		EmailManager email = login.emailManager;
		Assert.True(email.gameObject.activeSelf);
		Assert.Equal(1, email.inbox.transform.childCount);
		Assert.Equal("CORP_01", email.CurrentEmailID);
		Assert.Equal("The code of the lobby door is now 4711. Keep it to yourself.", email.emailText.text.Trim());
		Assert.True(LocalStoryDictionary.instance.GetBool("CORP_01" + LocalStoryDictionary.ReadFlag));
	}

	[Fact]
	public void J35_Inbox_ShowsAConditionalEmailOnlyOnceItsStoryFlagIsSet()
	{
		StartHacker();
		PCInteractableObject pc = Pc();
		string password = CrackPc();
		LocalStoryDictionary.instance.SetVariable("CORP_ServerRoomOpened", true);

		pc.Action();
		Type(PCLoginHUD.instance.passwordInput, password);
		EmailManager email = PCLoginHUD.instance.emailManager;
		Assert.Equal(2, email.inbox.transform.childCount);
		HackersControls.instance.GetControls<NetworkPCControls>().DownMovement();
		Assert.Equal("CORP_02", email.CurrentEmailID);
		Assert.Equal("IT Support", email.from.text);
		Assert.True(LocalStoryDictionary.instance.GetBool("CORP_02" + LocalStoryDictionary.ReadFlag));
	}

	[Fact]
	public void J35_PasswordNuker_BruteForcesThePasswordOfTheHackersNode()
	{
		StartHacker();
		Controls.RightMovement();
		Controls.DownMovement();
		string password = Node("PC_RECEPTION").GetPassword();
		GameObject prefab = Inactive("Test/PasswordNuker", typeof(PasswordNukerBruteForceAttack));
		prefab.GetComponent<PasswordNukerBruteForceAttack>().passwordLabel = Label("Found", prefab.transform);
		PlayerLoop.RegisterAsset("Test/PasswordNuker", prefab);
		prefab.SetActive(true);
		GameObject button = Inactive("PasswordNukerButton", typeof(OpenPasswordNuker));
		button.GetComponent<OpenPasswordNuker>().passwordNukerPrefab = prefab;
		button.SetActive(true);

		button.SendMessage("OnClick");
		PasswordNukerBruteForceAttack nuker = PasswordNukerBruteForceAttack.instance;
		Assert.Equal(MC_View.PasswordNuker, HackersControls.instance.activeMCView);
		PlayerLoop.Run(32);
		Assert.Equal(password.Substring(0, 1), nuker.passwordLabel.text);
		Controls.UpMovement();
		Assert.Equal("PC_RECEPTION", Here);
		PlayerLoop.Run(30 * password.Length);

		Assert.True(nuker.hasFinishedBruteForceAttack);
		Assert.Equal(password, nuker.passwordLabel.text);
		nuker.ClosePasswordNuker();
		Assert.False(nuker.IsVisible);
		Assert.Equal(MC_View.NetworkView, HackersControls.instance.activeMCView);
	}

	// The DDoS button of the hacking tools, with its counter.
	static DDOSHelper DdosButton()
	{
		GameObject go = Inactive("DDOSButton", typeof(UISprite), typeof(UIButton), typeof(DDOSHelper));
		go.GetComponent<DDOSHelper>().availableDDOSLabel = Label("Available", go.transform);
		Active("Countdown", typeof(UILabel), typeof(UICountdownLabel)).transform.parent = go.transform;
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(go.GetComponent<DDOSHelper>().LaunchDDOS));
		go.SetActive(true);
		return go.GetComponent<DDOSHelper>();
	}

	[Fact]
	public void J36_DdosButton_FreezesTheAdministratorAndUsesACharge()
	{
		StartHacker();
		DDOSHelper button = DdosButton();
		StartAdmin();

		button.SendMessage("OnClick");
		PlayerLoop.RunFrame();

		Assert.Equal(1, HackerController.instance.AvailableDdos);
		Assert.Equal("1", button.availableDDOSLabel.text);
		Assert.True(GameObject.FindWithTag("HackingTools").GetComponent<DDOS>().DdosInProgress);
		Assert.Equal(AdminMovementManager.State.Frozen, AdminMovementManager.instance.CurrentState);
		Assert.False(button.GetComponent<UIButton>().isEnabled);

		PlayerLoop.Run((int)(HackerController.instance.DdosTimeOut * 60) + 10);
		Assert.False(GameObject.FindWithTag("HackingTools").GetComponent<DDOS>().DdosInProgress);
		Assert.NotEqual(AdminMovementManager.State.Frozen, AdminMovementManager.instance.CurrentState);
		Assert.True(button.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void J36_Ddos_RefusedWhileRunningWhenNoneAreLeftAndWhileRebooting()
	{
		StartHacker();
		DDOS ddos = GameObject.FindWithTag("HackingTools").GetComponent<DDOS>();
		float timeout;
		Assert.True(ddos.TryLaunchingDDOS(out timeout));
		Assert.False(ddos.TryLaunchingDDOS(out timeout));
		ddos.StopDDOS();
		Assert.True(ddos.TryLaunchingDDOS(out timeout));
		ddos.StopDDOS();
		Assert.False(ddos.TryLaunchingDDOS(out timeout));
		Assert.Equal(0, HackerController.instance.AvailableDdos);

		HackerController.instance.AvailableDdos = 1;
		NetworkViewLogic.instance.RebootNetworkView();
		Assert.False(ddos.TryLaunchingDDOS(out timeout));
		Assert.Equal(1, HackerController.instance.AvailableDdos);
	}

	[Fact]
	public void J37_HackerOnTheAdministratorsNode_IsCaughtAndRebootedToTheHomeNode()
	{
		StartHacker();
		Controls.RightMovement();
		Controls.DownMovement();
		Controls.DoAction();
		PlayerLoop.Run(190);
		Assert.True(Node("PC_RECEPTION").isHacked());
		StartAdmin();
		Assert.Same(Node("DOOR_LOBBY"), AdminMovementManager.instance.CurrentNode);
		int caught = 0;
		AdminAICoordinator.instance.OnAdminCaughtPlayer += admin => caught++;

		Controls.RightMovement();

		Assert.Equal(1, caught);
		Assert.False(NetworkViewLogic.instance.IsDoneRebooting());
		PlayerLoop.Run(660);
		Assert.True(NetworkViewLogic.instance.IsDoneRebooting());
		Assert.Equal("HOME", Here);
		Assert.Equal(NetworkViewIconInfo.NodeState.Connected, Node("PC_RECEPTION").nodeState);
	}

	[Fact]
	public void J37_CrackingANode_MakesTheAdministratorSuspiciousOfIt()
	{
		StartHacker();
		StartAdmin();
		Controls.RightMovement();
		Controls.DownMovement();
		Assert.Equal(AdminAICoordinator.State.Normal, AdminAICoordinator.instance.CurrentState);

		Controls.DoAction();
		PlayerLoop.Run(190);

		Assert.Equal(AdminAICoordinator.State.Suspicious, AdminAICoordinator.instance.CurrentState);
	}

	[Fact]
	public void J41_AttachmentDownload_TransfersTheFileAndMarksItDownloaded()
	{
		StartHacker();
		PCInteractableObject pc = Pc();
		string password = CrackPc();
		GameInfo.gameRole = GameRole.Agent;
		pc.Action();
		Type(PCLoginHUD.instance.passwordInput, password);
		EmailManager email = PCLoginHUD.instance.emailManager;
		string finished = null;
		MissionControllerManager.instance.FinishedFileTransferEvent += (type, id) => finished = type + " " + id;

		email.AttachementsButton.SendMessage("OnClick");
		Assert.True(FileTransferManager.instance.IsFileTransferHUDOpen);
		PlayerLoop.Run(170);
		Assert.Null(finished);
		PlayerLoop.Run(20);

		Assert.Equal("Downloading CORP_01", finished);
		Assert.True(LocalStoryDictionary.instance.HasEmailAttachment("CORP_01"));
		Assert.False(email.AttachementsButton.GetComponent<Collider>().enabled);
		PlayerLoop.Run(70);
		Assert.False(FileTransferManager.instance.IsFileTransferHUDOpen);
		email.AttachementsButton.SendMessage("OnClick");
		Assert.False(FileTransferManager.instance.IsFileTransferHUDOpen);
	}

	[Fact]
	public void J38_ActionOnACameraNode_ShowsItsFeedToControlAndDisable()
	{
		StartHacker();
		GameObject mount = new GameObject("CameraMount");
		GameObject go = Inactive("SecurityCamera", typeof(PhotonView), typeof(Light), typeof(SecurityCamInteractable));
		go.transform.parent = mount.transform;
		SecurityCamInteractable camera = go.GetComponent<SecurityCamInteractable>();
		camera.tag = "CameraLobby";
		camera.cameraLight = go.GetComponent<Light>();
		camera.brokenCameraModel = new GameObject("Broken");
		go.SetActive(true);
		Active("TVNoise", typeof(TVNoiseController)).GetComponent<TVNoiseController>().TVNoise = new GameObject("Noise");
		GameObject panel = Inactive("CameraControls", typeof(ManualCameraController));
		ManualCameraController controls = panel.GetComponent<ManualCameraController>();
		controls.OnOffToggle = Active("Auto", typeof(UISprite), typeof(UIToggle)).GetComponent<UIToggle>();
		controls.OnOffToggle.onChange.Add(new EventDelegate(controls.CutFeed));
		controls.CameraDisableToggle = Active("Disable", typeof(UISprite), typeof(UIToggle)).GetComponent<UIToggle>();
		controls.CameraDisableToggle.onChange.Add(new EventDelegate(controls.DisableCamera));
		panel.SetActive(true);
		Controls.RightMovement();
		Controls.RightMovement();
		Controls.DoAction();
		PlayerLoop.Run(190);
		Controls.RightMovement();
		Controls.DownMovement();
		Assert.Equal("CAMERA_LOBBY", Here);

		Controls.DoAction();
		Assert.Same(camera, NetworkViewLogic.instance.HackedCamera);
		Assert.Same(camera, controls.CurrentCamera);
		Assert.Equal(MC_View.CameraFeed, HackersControls.instance.activeMCView);
		controls.StartRotateLeft();
		Assert.Equal(SecurityCamInteractable.SecurityCamMode.Manual, camera.cameraMode);
		controls.CameraDisableToggle.value = true;
		Assert.Equal(SecurityCamInteractable.SecurityCamStates.Disabled, camera.cameraState);
		controls.DeactivateCameraKey();
		Assert.Null(NetworkViewLogic.instance.HackedCamera);
		Assert.Null(controls.CurrentCamera);
	}

	// A stash spot in the level, with its marker on the tactical map, and the pickup prefab the
	// hacker's dead drop brings there.
	static DeadDropLogic StashSpot(string pickup, Vector3 position)
	{
		GameObject prefab = Inactive(pickup.Substring(9), typeof(PhotonView));
		PlayerLoop.RegisterAsset(pickup, prefab);
		prefab.SetActive(true);
		GameObject spot = new GameObject("StashSpot");
		spot.transform.position = position;
		GameObject go = Inactive("DeadDrop", typeof(PhotonView), typeof(DeadDropLogic));
		go.transform.parent = spot.transform;
		DeadDropLogic deadDrop = go.GetComponent<DeadDropLogic>();
		deadDrop.normalMarker = Active("Marker", typeof(UISprite), typeof(BoxCollider), typeof(UIButtonMessage));
		deadDrop.normalMarker.transform.parent = go.transform;
		deadDrop.normalMarker.GetComponent<UIButtonMessage>().target = go;
		deadDrop.normalMarker.GetComponent<UIButtonMessage>().functionName = "ClickEvent";
		deadDrop.nguiPanel = Active("Panel");
		go.SetActive(true);
		return deadDrop;
	}

	[Fact]
	public void J39_AmmoAssetOnAStashSpot_SpawnsTheDeadDropAndUsesTheCharge()
	{
		StartHacker();
		DeadDropLogic deadDrop = StashSpot(DeadDropLogic.pathAmmoDeadDrop, new Vector3(4f, 0f, 9f));
		LocalAssetButton ammo = AssetButton(LocalAssetType.Ammo);
		PlayerLoop.RunFrame();

		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);
		Assert.Null(GameObject.Find("AmmoDeadDrop(Clone)"));
		ammo.SendMessage("OnClick");
		Assert.Equal(LocalAssetType.Ammo, HackerController.instance.SelectedLocalAsssetType);
		Assert.True(deadDrop.nguiPanel.activeSelf);
		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		GameObject spawned = GameObject.Find("AmmoDeadDrop(Clone)");
		Assert.Equal(new Vector3(4f, 0f, 9f), spawned.transform.position);
		Assert.Equal(0, HackerController.instance.AvailableAmmo);
		Assert.Equal(LocalAssetType.None, HackerController.instance.SelectedLocalAsssetType);
		Assert.Equal("0", ammo.AmountLeftLabel.text);
		Assert.False(ammo.GetComponent<UIButton>().isEnabled);
		Assert.True(deadDrop.isDepleted);
	}

	const string KbeDatabase = "<KBE><Network tag=\"Network: KBE Database\"><Person tag=\"Katya\" guid=\"P1\">"
		+ "<PersonName guid=\"8f3c2a10-0001-4c2e-9a51-5b7e0d3f1a01\"/><KnownAliases guid=\"8f3c2a10-0002-4c2e-9a51-5b7e0d3f1a01\"/>"
		+ "<Title guid=\"8f3c2a10-0003-4c2e-9a51-5b7e0d3f1a01\"/><Birth guid=\"8f3c2a10-0004-4c2e-9a51-5b7e0d3f1a01\"/>"
		+ "<Death guid=\"8f3c2a10-0005-4c2e-9a51-5b7e0d3f1a01\"/><Citizenship guid=\"8f3c2a10-0006-4c2e-9a51-5b7e0d3f1a01\"/>"
		+ "<Affiliations guid=\"8f3c2a10-0007-4c2e-9a51-5b7e0d3f1a01\"/><Profile1 guid=\"8f3c2a10-0008-4c2e-9a51-5b7e0d3f1a01\"/>"
		+ "<Profile2 guid=\"8f3c2a10-0009-4c2e-9a51-5b7e0d3f1a01\"/><Profile3 guid=\"8f3c2a10-0010-4c2e-9a51-5b7e0d3f1a01\"/>"
		+ "</Person></Network></KBE>";

	[Fact]
	public void J40_DatabaseSearch_FindsThePersonAndItsButtonShowsTheEntry()
	{
		StartHacker();
		GameObject parser = Inactive("KBE_Backend", typeof(KBE_BackendParser));
		parser.GetComponent<KBE_BackendParser>().Kbe_Xml = new TextAsset(KbeDatabase);
		parser.SetActive(true);
		GameObject row = Inactive("Test/DatabaseButton", typeof(UIButton), typeof(UIButtonMessage), typeof(SetIndex), typeof(ResizeButton));
		Label("Name", row.transform);
		Active("Background", typeof(UISlicedSprite)).transform.parent = row.transform;
		PlayerLoop.RegisterAsset("Test/DatabaseButton", row);
		row.SetActive(true);
		GameObject people = Tagged("People", "People");
		foreach (string name in new[] { "Groups", "Locations", "GroupInfo", "PersonInfo", "LocationInfo" })
		{
			Tagged(name, name == "Groups" || name == "Locations" ? name : "Untagged").SetActive(true);
		}
		people.SetActive(true);
		GameObject go = Tagged("DatabasePanel", "DatabasePanel", typeof(ShowEntry));
		ShowEntry entry = go.GetComponent<ShowEntry>();
		entry.buttonPrefab = row;
		foreach (FieldInfo field in typeof(ShowEntry).GetFields().Where(f => f.FieldType == typeof(UILabel)))
		{
			field.SetValue(entry, Label(field.Name, go.transform));
		}
		entry.texValue = Active("Picture", typeof(UITexture)).GetComponent<UITexture>();
		go.SetActive(true);
		GameObject search = Tagged("SearchArea", "SearchArea", typeof(SearchDatabase));
		search.GetComponent<SearchDatabase>().LabelGO = Label("Input", search.transform).gameObject;
		search.SetActive(true);
		PlayerLoop.RunFrame();

		search.GetComponent<SearchDatabase>().LabelGO.GetComponent<UILabel>().text = "kbe";
		search.SendMessage("OnSubmit");
		Assert.True(search.GetComponent<SearchDatabase>().isFound);
		people.SetActive(true);
		GameObject katya = people.transform.GetChild(0).gameObject;
		PlayerLoop.RunFrame();
		Assert.NotNull(katya.GetComponent<TweenColor>());
		entry.lbl_personName.text = string.Empty;
		katya.SendMessage("OnClick");

		Assert.Equal("Katya", entry.lbl_personName.text);
		Assert.Equal("-", entry.lbl_personDeath.text);
		Assert.Equal("Works in the field.\nWorks with a hacker.\nNo further records.", entry.lbl_paragraphValue.text);
	}

	[Fact]
	public void J42_PagerIconOnTheTacticalMap_SelectsItAndSetsThePagerOff()
	{
		StartHacker();
		Active("SaveManager", typeof(SaveManager));
		Tagged("AIDespawner", "AIDespawner").SetActive(true);
		Tagged("AIManager", "AIManager", typeof(PhotonView), typeof(AICoordinator)).SetActive(true);
		GameObject go = Inactive("Pager", typeof(Rigidbody), typeof(BoxCollider), typeof(PagerIObject));
		PagerIObject pager = go.GetComponent<PagerIObject>();
		pager.trigger = Inactive("Trigger");
		pager.missionCtrlElements_GO = Inactive("MissionControlElements", typeof(SetPagerIcon));
		pager.missionCtrlElements_GO.transform.parent = go.transform;
		pager.tacticalMapMarker = Inactive("Marker", typeof(UISprite), typeof(BoxCollider), typeof(ControlMapIconScale), typeof(UIButtonMessage));
		pager.tacticalMapMarker.transform.parent = pager.missionCtrlElements_GO.transform;
		SetPagerIcon icon = pager.missionCtrlElements_GO.GetComponent<SetPagerIcon>();
		icon.interactableObject = pager;
		icon.normalMarker = pager.tacticalMapMarker;
		icon.nguiPanel = Active("Panel", typeof(UIPanel));
		icon.nguiPanel.transform.parent = pager.missionCtrlElements_GO.transform;
		icon.selection = Active("Selection", typeof(UISprite));
		icon.selection.transform.parent = icon.nguiPanel.transform;
		pager.tacticalMapMarker.GetComponent<UIButtonMessage>().target = icon.gameObject;
		pager.tacticalMapMarker.GetComponent<UIButtonMessage>().functionName = "ClickEvent";
		pager.missionCtrlElements_GO.SetActive(true);
		go.SetActive(true);
		PlayerLoop.Run(250);
		Assert.True(pager.tacticalMapMarker.activeSelf);

		pager.tacticalMapMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		Assert.True(pager.hasBeenTriggered);
		Assert.Same(icon.selection, GameObject.FindWithTag("TacticalMap").GetComponent<TacticalMapSelection>().currentSelection);
		Assert.True(icon.IsSelected);
	}

	[Fact]
	public void J40_VpnJumpFromANodeWithoutModem_IsRefusedOnTheConsole()
	{
		StartHacker();
		MissionFlowManager.gameHasStarted = true;
		Controls.RightMovement();

		Controls.NextVPNNode();

		Assert.Equal("DOMAIN_OFFICE", Here);
		string line = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.Error) + LocalizationGUI.instance.Localized_Data["Error_VPNNotHomenode"] + "[-]";
		Assert.EndsWith("\n" + line, ConsoleWindow.instance.ConsoleTextLabel.text);
		Assert.StartsWith(ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.HackingToolMessage) + "USGOVT", ConsoleWindow.instance.ConsoleTextLabel.text);
	}
}
