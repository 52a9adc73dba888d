/*
 * Drives the hacker's side of a solo game through the same input the player uses. Most tests load
 * a level, build the scene objects their job needs inside the scene-loader callback, switch to the
 * hacker view with H, then tap keys, click buttons and run frames before checking node states,
 * world objects, HUDs and console text. The level content runs as the scene loads, after the map
 * icons are generated. The level must be running before Actions, Node or Here are used, since they
 * read singletons that exist only then. Helpers such as CrackPc and BreakFirewall walk from the
 * home node, so they assume the hacker still stands there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// E: the hacker on the network map. A solo game of CM_Corporate (its map from Resources/Networks),
/// the player switched to the hacker with H, as the player does it.
/// </summary>
public partial class HackerTests : GameTest, IDisposable
{
	readonly ITestOutputHelper output;

	public HackerTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	/// <summary>
	/// The class lists IDisposable again, so an interface call lands here rather than going
	/// straight to GameTest.Dispose. The captured log is written to the test output first, then the
	/// base cleanup resets the engine, puts back the console's error writer and deletes the
	/// temporary folder.
	/// </summary>
	void IDisposable.Dispose()
	{
		output.WriteLine(errors.ToString());
		Dispose();
	}

	// The level as it is saved: a floor under the agent's spawn, its public security, and the
	// network map, generated from the level's network file as the editor does before the scene is
	// saved. The level's administrator is switched off where the job is not his.
	static void Level(bool admin)
	{
		// The box is centred at y -0.5 and is 1 high, so its top face lies at y 0, under the
		// agent's spawn.
		GameObject floor = new GameObject("Floor", typeof(BoxCollider));
		floor.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		// This runs inside the scene loader, after the scene's objects exist but before they wake.
		// The layout must therefore be found here, and the icons must be generated before the
		// hacker view reads them.
		UnityEngine.Object.FindObjectOfType<NetworkViewLayout>().GenerateNetworkViewIcons(true);
		InfoLevel info = UnityEngine.Object.FindObjectOfType<InfoLevel>();
		info.ambientSecurityLevel = SecurityLevel.Public;
		info.DisableAdmin = !admin;
	}

	/// <summary>
	/// A solo game of the level with its content, until it runs; then the player switches to the
	/// hacker (H), who starts on the home node.
	/// </summary>
	static void StartHacker(Action content = null, string level = "CM_Corporate", bool admin = false)
	{
		// The job's own content runs after Level, so any objects it adds are already in place when
		// the scene's scripts wake. It also comes after the map icons are generated.
		Solo(level, () =>
		{
			Level(admin);
			if (content != null)
			{
				content();
			}
		});
		// Solo returns once the mission has started with the agent in view. The switch leaves the
		// hacker on the home node.
		SwitchView();
	}

	// H: the fade to black, the other side's view, the fade back.
	static void SwitchView()
	{
		// The current view is recorded first, so the same call switches either way: agent to
		// hacker, or hacker back to agent.
		bool hacker = PlayerControls.instance.IsHackerViewActive;
		PlayerLoop.PressKey(KeyCode.H);
		// The wait is at most 120 frames for the flag to flip. The 40 frames after it let the view
		// settle before the next key.
		RunUntil(() => PlayerControls.instance.IsHackerViewActive != hacker, 120);
		PlayerLoop.Run(40);
	}

	// A key tapped, and the frame that reads it.
	static void Key(KeyCode key)
	{
		// A tap is only read inside a frame, so each key gets exactly one frame. Several keys in a
		// row are each read in their own frame.
		PlayerLoop.PressKey(key);
		PlayerLoop.RunFrame();
	}

	static NetworkViewIconInfo Node(string id)
	{
		// First throws InvalidOperationException when no node has the id, so a misspelt id fails
		// the test at once.
		return NetworkViewLayout.instance.listNetworkNodes.First(n => n.id == id);
	}

	static string Here
	{
		get { return HackersControls.instance.CurrentHackerNode.id; }
	}

	// Each node action the hacker runs, and whether it ran.
	static List<string> Actions()
	{
		var actions = new List<string>();
		// The handler only appends to the returned list, so the list keeps filling for the rest of
		// the test. An accepted action adds the bare node id; a refused one adds the id plus "
		// refused". Call it after the hacker controls exist.
		HackersControls.instance.GetControls<NetworkViewControls>().OnMcExceuteAction += (logic, node, done) => actions.Add(node.id + (done ? "" : " refused"));
		return actions;
	}

	// The door of the lobby, as the level holds it under its root.
	static DoorManager Door(string tag)
	{
		// The door sits one level under a root named after its tag. It stays inactive until its
		// tag is set, so DoorManager wakes already tagged.
		GameObject root = new GameObject("Door_" + tag);
		GameObject go = Inactive("Door", typeof(PhotonView), typeof(DoorManager));
		go.transform.parent = root.transform;
		DoorManager door = go.GetComponent<DoorManager>();
		door.tag = tag;
		go.SetActive(true);
		return door;
	}

	/// <summary>
	/// From HOME, D, S and D reach DOOR_LOBBY in three moves. The last S has no link there: it
	/// leaves the hacker in place and does not raise OnMcMoved, so the count stays 3. The hacker
	/// icon must point at the same node object.
	/// </summary>
	[Fact]
	public void J32_MoveKeys_TakeTheHackerAlongTheLinks()
	{
		StartHacker();
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		Assert.Equal("HOME", Here);
		int moves = 0;
		HackersControls.instance.GetControls<NetworkViewControls>().OnMcMoved += icon => moves++;

		Key(KeyCode.D);
		Assert.Equal("DOMAIN_OFFICE", Here);
		Key(KeyCode.S);
		Assert.Equal("PC_RECEPTION", Here);
		Key(KeyCode.D);
		Assert.Equal("DOOR_LOBBY", Here);
		Key(KeyCode.S);

		Assert.Equal("DOOR_LOBBY", Here);
		Assert.Equal(3, moves);
		Assert.Same(Node("DOOR_LOBBY"), GameObject.FindWithTag("HackerIcon").GetComponent<ShowHackerIcon>().currentNode);
		NoExceptions();
	}

	// The agent starts with a modem and holds E at the reception's PC (tagged as its node): the hacker's
	// V jumps to it and back home; once she takes it back, V has nowhere to go.
	[Fact]
	public void J32_VpnKey_CyclesThroughTheModemsTheAgentPlacesOnPCs()
	{
		// The PC is only known once the scene loads, so it is captured from inside the content
		// callback.
		PCInteractableObject pc = null;
		Solo("CM_Corporate", () =>
		{
			Level(false);
			// The agent starts with a remote modem in the second hotbar slot. Holding interact at
			// the PC places the modem, and holding it again takes the modem back.
			WorldTests.InScene<HotbarManager>().slot2Hotbar.GadgetType = GadgetType.GadgetRemoteModem;
			pc = WorldTests.Zoned<PCInteractableObject>(new Vector3(0f, 1f, 1.5f), 4f);
			pc.tag = "PCReception";
			pc.gameObject.SetActive(true);
		});
		// A few frames pass before the hold, so the freshly spawned agent is in the PC's 4-unit
		// zone at (0, 1, 1.5) when the interaction starts.
		PlayerLoop.Run(3);
		WorldTests.HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.ModemPlaced, pc.pcState);

		// With the modem on the PC, V jumps from HOME to PC_RECEPTION, and a second V returns
		// HOME.
		SwitchView();
		Key(KeyCode.V);
		Assert.Equal("PC_RECEPTION", Here);
		Key(KeyCode.V);
		Assert.Equal("HOME", Here);

		// Back as the agent, holding interact again returns the PC to Normal. V then stays HOME
		// and writes the console's last line.
		SwitchView();
		WorldTests.HoldInteract();
		Assert.Equal(PCInteractableObject.PCStates.Normal, pc.pcState);
		SwitchView();
		Key(KeyCode.V);
		Assert.Equal("HOME", Here);
		Assert.EndsWith("There is no other remote access point to jump to.[-]", ConsoleWindow.instance.ConsoleTextLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J32_ZoomKeys_ZoomTheNetworkMapWithinItsBoundsWhileItHasFocus()
	{
		// The test checks the scroll against the zoom bounds. Scrolling out stops at the layout's
		// minZoom, and scrolling in stops at 0.15 after 15 frames.
		StartHacker();
		Camera view = UnityEngine.Object.FindObjectOfType<NetworkViewZoom>().camera;
		// The widest view takes in the whole map, as the layout worked it out.
		float widest = NetworkViewLayout.instance.GetComponent<SetZoomBounds>().zoomBounds.minZoom;
		// The size starts between the bounds, so both directions of the scroll have room to move.
		view.orthographicSize = 0.6f;
		PlayerLoop.mousePosition = new Vector3(640f, 360f, 0f);

		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(5);
		Assert.Equal(widest, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", 1f);
		PlayerLoop.Run(15);
		Assert.Equal(0.15f, view.orthographicSize, 4);

		// After F2, a scroll that would widen the view leaves the size at 0.15.
		Key(KeyCode.F2);
		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(2);
		Assert.Equal(0.15f, view.orthographicSize, 4);

		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		// After F1 and one extra frame the size reads 0.3. Scrolling out for 30 frames then stops
		// at twice minZoom. A second F1 brings the size back to minZoom itself.
		Key(KeyCode.F1);
		PlayerLoop.RunFrame();
		Assert.Equal(0.3f, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", -1f);
		PlayerLoop.Run(30);
		Assert.Equal(2 * widest, view.orthographicSize, 4);
		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		Key(KeyCode.F1);
		PlayerLoop.RunFrame();
		Assert.Equal(widest, view.orthographicSize, 4);
		NoExceptions();
	}

	[Fact]
	public void J32_CycleAndMaximizeKeys_MoveTheFocusAndKeepOneWindowMaximized()
	{
		// Tab steps through the views in order, from the network view to the camera feed and then
		// the tactical map. LeftControl steps back, here to the camera feed.
		StartHacker();
		HackersControls controls = HackersControls.instance;
		ControlView feed = GameObject.FindWithTag("CameraFeed").GetComponent<ControlView>();
		ControlView map = GameObject.FindWithTag("TacticalMap").GetComponent<ControlView>();
		UIWidget feedField = GameObject.Find("CameraWindow0").GetComponent<UIWidget>();

		Key(KeyCode.Tab);
		Assert.Equal(MC_View.CameraFeed, controls.activeMCView);
		Key(KeyCode.Tab);
		Assert.Equal(MC_View.TacticalMap, controls.activeMCView);
		Key(KeyCode.LeftControl);
		Assert.Equal(MC_View.CameraFeed, controls.activeMCView);

		// M needs one frame to read the key and one more before the layout changes. With the feed
		// maximized, its widget's right anchor is -3 and its camera fills most of the screen.
		Key(KeyCode.M);
		PlayerLoop.RunFrame();
		Assert.Same(feed, NetworkViewLogic.instance.CurrentMaximeWindow);
		Assert.Equal(-3, feedField.rightAnchor.absolute);
		Assert.Equal(new Rect(0.05f, 0f, 1f, 1f), feed.debuggingControlView.GetComponent<Camera>().rect);

		// Tab while a window is maximized moves the maximization to the next focused window. The
		// feed goes back to a right anchor of 0 and a quarter-screen camera rect.
		Key(KeyCode.Tab);
		Assert.Equal(MC_View.TacticalMap, controls.activeMCView);
		Assert.Same(map, NetworkViewLogic.instance.CurrentMaximeWindow);
		Assert.False(feed.isInMaximizedView);
		Assert.Equal(0, feedField.rightAnchor.absolute);
		Assert.Equal(new Rect(0.5f, 0f, 0.5f, 0.5f), feed.debuggingControlView.GetComponent<Camera>().rect);

		// A second M on the maximized window leaves no window maximized.
		Key(KeyCode.M);
		PlayerLoop.RunFrame();
		Assert.False(map.isInMaximizedView);
		Assert.Null(NetworkViewLogic.instance.CurrentMaximeWindow);
		NoExceptions();
	}

	[Fact]
	public void J33_ActionKeyOnADoorNode_CracksItAndOpensTheDoor()
	{
		DoorManager door = null;
		// The door is created as level content, so it exists before the network map's door node
		// wakes.
		StartHacker(() => door = Door("DoorLobby"));
		int suspicious = 0;
		NetworkViewLogic.instance.AdminSuspiciousEvent += node => suspicious++;
		// D, S, D lead from HOME to DOOR_LOBBY.
		Key(KeyCode.D);
		Key(KeyCode.S);
		Key(KeyCode.D);

		// The node reads Connected after 150 frames and Hacked after 40 more. By then the door is
		// open, and the administrator has been told of one suspicious event.
		Key(KeyCode.E);
		PlayerLoop.Run(150);
		Assert.Equal(NetworkViewIconInfo.NodeState.Connected, Node("DOOR_LOBBY").nodeState);
		PlayerLoop.Run(40);

		Assert.Equal(NetworkViewIconInfo.NodeState.Hacked, Node("DOOR_LOBBY").nodeState);
		Assert.Equal(DoorState.Opened, door.CurrentDoorState);
		Assert.Equal(1, suspicious);
		NoExceptions();
	}

	[Fact]
	public void J33_ActionKey_RefusedOnNonDevicesWhileCrackingAndWhileRebooting()
	{
		StartHacker();
		var actions = Actions();
		// E on DOMAIN_OFFICE is refused. E on PC_RECEPTION is accepted. A second E while that
		// crack runs is refused, which gives the three entries.
		Key(KeyCode.D);
		Key(KeyCode.E);
		Key(KeyCode.S);
		Key(KeyCode.E);
		Key(KeyCode.E);
		Assert.Equal(new[] { "DOMAIN_OFFICE refused", "PC_RECEPTION", "PC_RECEPTION refused" }, actions);
		Key(KeyCode.D);
		// The door node's state is kept so the test can check that the E pressed during the reboot
		// changed nothing.
		NetworkViewIconInfo.NodeState door = Node("DOOR_LOBBY").nodeState;
		// The administrator's catch reboots the network view: the hacker's keys wait for it.
		NetworkViewLogic.instance.RebootNetworkView();
		// A key pressed during the reboot is not handled at all: it is not even logged as refused,
		// so the list keeps its three entries.
		Key(KeyCode.E);
		PlayerLoop.Run(200);

		Assert.Equal(3, actions.Count);
		Assert.Equal(door, Node("DOOR_LOBBY").nodeState);
		NoExceptions();
	}

	// A level's network in a row from the home node, each node given as id, type guid and tag; the
	// administrator has no baked ways here. It stands for the network file of the level.
	static void Network(string level, params string[] nodes)
	{
		// The string is built by hand as XML in single quotes, so ids and tags must not hold a
		// quote. Each node takes three arguments. For HOME, DOMAIN, POWER and PRESSURE, i runs 0,
		// 3, 6, 9, giving X of 0, 300, 600 and 900. Each node after the first gets a link from
		// nodes[i - 3].
		string xml = "<Network>";
		for (int i = 0; i < nodes.Length; i += 3)
		{
			xml += "<Node Id='" + nodes[i] + "' Guid='" + nodes[i + 1] + "'><Area X='" + i * 100 + "' Y='0' Width='40' Height='40'/>"
				+ "<Parameter guid='02c59e5b-f663-4cd1-be84-4cc72a93f065' value='" + nodes[i + 2] + "'/></Node>"
				+ (i == 0 ? "" : "<Link node1='" + nodes[i - 3] + "' node2='" + nodes[i] + "' connector1='out' connector2='in'/>");
		}
		// The level's network file and its two baked files are replaced with these assets. The
		// call must come before the level loads. GameTest clears the registered assets before each
		// test.
		PlayerLoop.RegisterAsset("Networks/" + level, new TextAsset(xml + "</Network>"));
		PlayerLoop.RegisterAsset("BakedInfoNV/" + level + "_NVBakedInfo", new TextAsset("<Nodes/>"));
		PlayerLoop.RegisterAsset("BakedInfoNV/" + level + "_NVBakedInfoPaths", new TextAsset("<Nodes/>"));
	}

	[Fact]
	public void J33_ActionOnPowerAndPressureNodes_HacksTheTransformerAndSteamPipe()
	{
		// A plant: a domain, a power node and a pressure control in a row from the home node.
		Network("CM_Loft", "HOME", "4dd88465-762f-4d13-92d0-899ab205b4b6", "HomeNode", "DOMAIN", "d43b1f2c-6515-4a91-8edd-26437f439557", "Domain",
			"POWER", "f1f26883-9722-4144-970a-aab6278d2ac5", "Transformer", "PRESSURE", "e0dc0073-59aa-4413-acbc-a51958e0e43d", "SteamPipe");
		TransformerIObject transformer = null;
		SteamPipeIObject pipe = null;
		StartHacker(() =>
		{
			// Both objects stay inactive until their fields, children and tags are set, so each
			// wakes complete.
			GameObject go = Inactive("Transformer", typeof(PhotonView), typeof(TransformerIObject));
			transformer = go.GetComponent<TransformerIObject>();
			Set(transformer, "firedParticleEffect", Active("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
			transformer.tag = "Transformer";
			go.SetActive(true);
			go = Inactive("SteamPipe", typeof(PhotonView), typeof(SteamPipeIObject));
			Active("Valve", typeof(Rigidbody)).transform.parent = go.transform;
			pipe = go.GetComponent<SteamPipeIObject>();
			pipe.tag = "SteamPipe";
			go.SetActive(true);
		}, "CM_Loft");
		var actions = Actions();
		Key(KeyCode.D);
		Key(KeyCode.D);
		// From HOME, D and D lead through DOMAIN to POWER.
		var power = (NetworkViewIconInfoTransformer)Node("POWER");

		// The first E starts the hack. A second E is refused, and D does not move the hacker while
		// it runs.
		Key(KeyCode.E);
		Assert.Equal(NetworkViewIconInfoTransformer.State.Hacking, power.CurrentState);
		Key(KeyCode.E);
		Key(KeyCode.D);
		Assert.Equal("POWER", Here);
		PlayerLoop.Run(190);
		Assert.Equal(TransformerIObject.TransformState.Hacked, transformer.State);
		// E on the hacked transformer is refused again. D then moves on to PRESSURE, where E is
		// accepted.
		Key(KeyCode.E);
		Key(KeyCode.D);
		Key(KeyCode.E);
		PlayerLoop.Run(190);
		Assert.Equal(SteamPipeIObject.SteamPipeState.Hacked, pipe.state);
		Assert.Equal(new[] { "POWER", "POWER refused", "POWER refused", "PRESSURE" }, actions);

		// The reboot after the administrator's catch sets every node back.
		power.ResetStatus();
		// ResetStatus on each node puts its world object back to Default. The pressure node then
		// takes the action again.
		Node("PRESSURE").ResetStatus();
		Assert.Equal(TransformerIObject.TransformState.Default, transformer.State);
		Assert.Equal(SteamPipeIObject.SteamPipeState.Default, pipe.state);
		Key(KeyCode.E);
		Assert.Equal("PRESSURE", actions.Last());
		NoExceptions();
	}

	// The hacker breaks the first firewall lock, which opens the way through the firewall.
	static void BreakFirewall()
	{
		// From HOME, D and D lead to FIREWALL_LOCK_A. E there starts the break, and the test waits
		// 190 frames for it.
		Key(KeyCode.D);
		Key(KeyCode.D);
		Key(KeyCode.E);
		PlayerLoop.Run(190);
	}

	[Fact]
	public void J33_ServerNode_TakesTheActionOnlyWhileTheMissionOpensIt()
	{
		// The server needs both the firewall broken and the mission's open state. The first E
		// comes before any call, so it is refused.
		StartHacker();
		var actions = Actions();
		BreakFirewall();
		Key(KeyCode.D);
		Key(KeyCode.D);
		Assert.Equal("SERVER_DATA", Here);
		Key(KeyCode.E);
		// The level's objectives open and close the server.
		MissionControllerManager.instance.ChangeServerNodeState("DoorLobby", true);
		MissionControllerManager.instance.ChangeServerNodeState("ServerData", true);
		MissionControllerManager.instance.ChangeServerNodeState("ServerData", false);
		Key(KeyCode.E);

		MissionControllerManager.instance.ChangeServerNodeState("ServerData", true);
		Key(KeyCode.E);
		PlayerLoop.Run(190);

		Assert.Equal(new[] { "FIREWALL_LOCK_A", "SERVER_DATA refused", "SERVER_DATA refused", "SERVER_DATA" }, actions);
		Assert.Equal(NetworkViewIconInfo.NodeState.Hacked, Node("SERVER_DATA").nodeState);
		NoExceptions();
	}

	[Fact]
	public void J34_ActionOnAFirewallLock_BreaksTheFirewallAndOpensTheWay()
	{
		StartHacker();
		// Two D's reach FIREWALL_LOCK_A. A third D does not move the hacker while the firewall
		// stands.
		Key(KeyCode.D);
		Key(KeyCode.D);
		Assert.Equal("FIREWALL_LOCK_A", Here);
		Key(KeyCode.D);
		Assert.Equal("FIREWALL_LOCK_A", Here);

		// E opens the firewall HUD. While the HUD is open, A does not move the hacker off the
		// lock.
		Key(KeyCode.E);
		Assert.True(FirewallHandler.instance.IsFireWallHudOpen);
		Key(KeyCode.A);
		Assert.Equal("FIREWALL_LOCK_A", Here);
		PlayerLoop.Run(190);

		Assert.False(FirewallHandler.instance.IsFireWallHudOpen);
		// Breaking lock A also marks the firewall node and FIREWALL_LOCK_B as hacked, so D moves
		// on to lock B and then SERVER_DATA.
		Assert.True(((NetworkViewIconInfoFirewall)Node("FIREWALL")).IsFirewallHacked);
		Assert.True(((NetworkViewIconInfoFirewall)Node("FIREWALL_LOCK_B")).IsFirewallHacked);
		Key(KeyCode.D);
		Assert.Equal("FIREWALL_LOCK_B", Here);
		Key(KeyCode.D);
		Assert.Equal("SERVER_DATA", Here);
		NoExceptions();
	}

	// The reception PC in the level: the object of the node PC_RECEPTION.
	static PCInteractableObject Pc()
	{
		// The PC wakes already tagged for PC_RECEPTION, so the node and the world object find each
		// other.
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

	// Text typed into the input it has selected, then Return.
	static void Type(UIInput input, string text)
	{
		// The input must be selected for Return to submit it. The one frame is where that Return
		// is read.
		input.isSelected = true;
		input.value = text;
		PlayerLoop.PressKey(KeyCode.Return);
		PlayerLoop.RunFrame();
	}

	// Escape: the frame it goes down and the frame it comes up.
	static void Escape()
	{
		// The key is handled over two frames: one for going down and one for coming up.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
	}

	// The hacker cracks the reception PC; its password is then known to the PC login.
	static string CrackPc()
	{
		// It must start from HOME in the hacker view. D, S reach PC_RECEPTION, E cracks it, and
		// 190 frames let the crack finish.
		Key(KeyCode.D);
		Key(KeyCode.S);
		Key(KeyCode.E);
		PlayerLoop.Run(190);
		return Node("PC_RECEPTION").GetPassword();
	}

	[Fact]
	public void J35_CrackedPc_ShowsTheAgentThePasswordThatOpensTheInbox()
	{
		PCInteractableObject pc = null;
		// No view switch here, so the test starts as the agent standing at the level's PC.
		Solo("CM_Corporate", () =>
		{
			Level(false);
			pc = Pc();
			Keypad("KeypadLobby", "4711");
		});
		PCLoginHUD login = PCLoginHUD.instance;
		// Before the crack, no password message is shown. Even the node's real password leaves the
		// inbox closed.
		pc.Action();
		Assert.True(login.IsEnabled);
		Assert.Equal("jdoe", login.username.text);
		Assert.False(login.passwordMessageGO.activeSelf);
		Type(login.passwordInput, Node("PC_RECEPTION").GetPassword());
		Assert.False(login.emailManager.gameObject.activeSelf);
		Escape();
		Assert.False(login.IsEnabled);

		// The crack works from the hacker view. After it the agent sees the password message with
		// the same password.
		SwitchView();
		string password = CrackPc();
		SwitchView();
		pc.Action();
		Assert.True(login.passwordMessageGO.activeSelf);
		Assert.Equal("Password: " + password, login.passwordMessageGO_Label.text);
		// A wrong guess replaces the explanation with the error text, which returns to the default
		// text after 125 frames.
		Type(login.passwordInput, "guess");
		Assert.False(login.emailManager.gameObject.activeSelf);
		Assert.Equal(LocalizationGUI.instance.Localized_Data["Email_Password_Error"], login.ExplanationLabel.text);
		PlayerLoop.Run(125);
		Assert.Equal(LocalizationGUI.instance.Localized_Data["Email_Default_Text"], login.ExplanationLabel.text);
		Type(login.passwordInput, password);

		EmailManager email = login.emailManager;
		Assert.True(email.gameObject.activeSelf);
		// Only the one unconditional email is listed. Opening it sets its read flag in the story
		// dictionary, and its body carries the keypad's code.
		Assert.Equal(1, email.inbox.transform.childCount);
		Assert.Equal("CORP_01", email.CurrentEmailID);
		Assert.Equal("The code of the lobby door is now 4711. Keep it to yourself.", email.emailText.text.Trim());
		Assert.True(LocalStoryDictionary.instance.GetBool("CORP_01" + LocalStoryDictionary.ReadFlag));
		NoExceptions();
	}

	// The hacker cracks the PC, and the player goes back to the agent, who logs into it.
	static EmailManager LogIn(PCInteractableObject pc)
	{
		// The hacker must be on HOME in the hacker view. It ends in the agent view with the PC's
		// login done.
		string password = CrackPc();
		SwitchView();
		pc.Action();
		Type(PCLoginHUD.instance.passwordInput, password);
		return PCLoginHUD.instance.emailManager;
	}

	[Fact]
	public void J35_Inbox_ShowsAConditionalEmailOnlyOnceItsStoryFlagIsSet()
	{
		PCInteractableObject pc = null;
		StartHacker(() => pc = Pc());
		// The level's story: the server room is open.
		LocalStoryDictionary.instance.SetVariable("CORP_ServerRoomOpened", true);

		EmailManager email = LogIn(pc);
		Assert.Equal(2, email.inbox.transform.childCount);
		email.inbox.transform.GetChild(1).SendMessage("OnClick");

		Assert.Equal("CORP_02", email.CurrentEmailID);
		Assert.Equal("IT Support", email.from.text);
		Assert.True(LocalStoryDictionary.instance.GetBool("CORP_02" + LocalStoryDictionary.ReadFlag));
		NoExceptions();
	}

	[Fact]
	public void J35_PasswordNuker_BruteForcesThePasswordOfTheHackersNode()
	{
		StartHacker();
		Key(KeyCode.D);
		Key(KeyCode.S);
		string password = Node("PC_RECEPTION").GetPassword();

		// The nuker takes the password of the node the hacker stands on and switches the active
		// view to itself.
		UnityEngine.Object.FindObjectOfType<OpenPasswordNuker>().SendMessage("OnClick");
		PasswordNukerBruteForceAttack nuker = PasswordNukerBruteForceAttack.instance;
		Assert.Equal(MC_View.PasswordNuker, HackersControls.instance.activeMCView);
		PlayerLoop.Run(32);
		// After 32 frames the label shows the first character. W does not move the hacker while
		// the nuker runs.
		Assert.Equal(password.Substring(0, 1), nuker.passwordLabel.text);
		Key(KeyCode.W);
		Assert.Equal("PC_RECEPTION", Here);
		// Thirty frames are allowed per character. A 6-character password, for example, gets 180
		// frames.
		PlayerLoop.Run(30 * password.Length);

		Assert.True(nuker.hasFinishedBruteForceAttack);
		Assert.Equal(password, nuker.passwordLabel.text);
		Escape();
		Assert.False(nuker.IsVisible);
		Assert.Equal(MC_View.NetworkView, HackersControls.instance.activeMCView);
		NoExceptions();
	}

	// A profile whose story has passed London, which unlocks the DDoS: its save, as the game
	// writes it at the end of that mission.
	static void PastLondon()
	{
		// Only the one story flag is written, into the global dictionary of the profile StartSolo
		// created. As level content, it runs before the scene's scripts wake and read it.
		var story = new Dictionary<string, object> { { "Mission02_Done", true } };
		SaveManager.OverrideGlobalDictionary(ProfileManager.CurrentProfile.Number, GlobalStoryDictionary.SerializeGlobalDictionary(story));
	}

	static DDOSHelper DdosButton
	{
		// Null when the scene holds no DDOS button, which is how the hidden case is checked.
		get { return UnityEngine.Object.FindObjectOfType<DDOSHelper>(); }
	}

	static DDOS Ddos
	{
		get { return GameObject.FindWithTag("HackingTools").GetComponent<DDOS>(); }
	}

	[Fact]
	public void J36_DdosButton_FreezesTheAdministratorAndUsesACharge()
	{
		// The administrator is switched on here, because the DDOS is checked through his frozen
		// state.
		StartHacker(PastLondon, admin: true);
		DDOSHelper button = DdosButton;

		button.SendMessage("OnClick");
		PlayerLoop.RunFrame();

		// One click takes the charges from 2 to 1, updates the label, freezes the administrator
		// and disables the button.
		Assert.Equal(1, HackerController.instance.AvailableDdos);
		Assert.Equal("1", button.availableDDOSLabel.text);
		Assert.True(Ddos.DdosInProgress);
		Assert.Equal(AdminMovementManager.State.Frozen, AdminMovementManager.instance.CurrentState);
		Assert.False(button.GetComponent<UIButton>().isEnabled);

		// The wait is the timeout times 60 plus 10 frames; a timeout of 5, for example, gives 310
		// frames. After it the DDOS is over, the administrator moves again and the button is
		// enabled.
		PlayerLoop.Run((int)(HackerController.instance.DdosTimeOut * 60) + 10);
		Assert.False(Ddos.DdosInProgress);
		Assert.NotEqual(AdminMovementManager.State.Frozen, AdminMovementManager.instance.CurrentState);
		Assert.True(button.GetComponent<UIButton>().isEnabled);
		NoExceptions();
	}

	[Fact]
	public void J36_DdosButton_HiddenUntilTheStoryUnlocksIt()
	{
		StartHacker();

		Assert.Null(DdosButton);
		// Without the story flag the button is absent, but the charge count still starts at 2.
		Assert.Equal(2, HackerController.instance.AvailableDdos);
		NoExceptions();
	}

	[Fact]
	public void J36_Ddos_RefusedWhileRunningWhenNoneAreLeftAndWhileRebooting()
	{
		StartHacker(PastLondon);
		DDOSHelper button = DdosButton;
		int wait = (int)(HackerController.instance.DdosTimeOut * 60) + 10;
		button.SendMessage("OnClick");
		// The second click falls while the first DDOS runs, so only one charge is used.
		button.SendMessage("OnClick");
		Assert.Equal(1, HackerController.instance.AvailableDdos);
		PlayerLoop.Run(wait);

		// The administrator's catch reboots the network view.
		NetworkViewLogic.instance.RebootNetworkView();
		// A click during the reboot is refused and keeps the count at 1. After 660 frames a click
		// works and uses the last charge. The final click, with none left, is refused.
		button.SendMessage("OnClick");
		Assert.False(Ddos.DdosInProgress);
		Assert.Equal(1, HackerController.instance.AvailableDdos);
		PlayerLoop.Run(660);

		button.SendMessage("OnClick");
		Assert.True(Ddos.DdosInProgress);
		PlayerLoop.Run(wait);
		button.SendMessage("OnClick");
		Assert.False(Ddos.DdosInProgress);
		Assert.Equal(0, HackerController.instance.AvailableDdos);
		NoExceptions();
	}

	[Fact]
	public void J37_HackerOnTheAdministratorsNode_IsCaughtAndRebootedToTheHomeNode()
	{
		StartHacker(admin: true);
		// With the administrator on, he starts on DOOR_LOBBY, so the walk D, S, D puts the hacker
		// on his node.
		Assert.Same(Node("DOOR_LOBBY"), AdminMovementManager.instance.CurrentNode);
		int caught = 0;
		AdminAICoordinator.instance.OnAdminCaughtPlayer += admin => caught++;

		Key(KeyCode.D);
		Key(KeyCode.S);
		Key(KeyCode.D);

		Assert.Equal(1, caught);
		// The catch starts a reboot at once. After 660 frames it is done and the hacker is back on
		// HOME.
		Assert.False(NetworkViewLogic.instance.IsDoneRebooting());
		PlayerLoop.Run(660);
		Assert.True(NetworkViewLogic.instance.IsDoneRebooting());
		Assert.Equal("HOME", Here);
		NoExceptions();
	}

	[Fact]
	public void J37_CrackingANode_DrawsTheAdministratorThere()
	{
		StartHacker(admin: true);
		// The hacker waits at home until the administrator works on a node off his way to the PC.
		AdminMovementManager admin = AdminMovementManager.instance;
		// The wait runs up to 6000 frames until the administrator is working on a node off the
		// hacker's path. This way he does not catch the hacker on the way to the PC.
		RunUntil(() => admin.CurrentState == AdminMovementManager.State.Working && admin.CurrentNode.id != "DOMAIN_OFFICE" && admin.CurrentNode.id != "PC_RECEPTION", 6000);
		Key(KeyCode.D);
		Key(KeyCode.S);
		Assert.Equal(AdminAICoordinator.State.Normal, AdminAICoordinator.instance.CurrentState);

		Key(KeyCode.E);
		PlayerLoop.Run(190);
		Assert.Equal(NetworkViewIconInfo.NodeState.Hacked, Node("PC_RECEPTION").nodeState);
		// The finished crack makes the coordinator suspicious. The test then waits for a reboot to
		// begin, which happens with the administrator on PC_RECEPTION.
		Assert.Equal(AdminAICoordinator.State.Suspicious, AdminAICoordinator.instance.CurrentState);
		RunUntil(() => !NetworkViewLogic.instance.IsDoneRebooting(), 3000);

		Assert.Same(Node("PC_RECEPTION"), admin.CurrentNode);
		PlayerLoop.Run(660);
		Assert.Equal("HOME", Here);
		NoExceptions();
	}

	[Fact]
	public void J41_AttachmentDownload_TransfersTheFileAndMarksItDownloaded()
	{
		PCInteractableObject pc = null;
		StartHacker(() => pc = Pc());
		EmailManager email = LogIn(pc);
		string finished = null;
		// The handler records the transfer type and the email id. It stays null until the download
		// finishes.
		MissionControllerManager.instance.FinishedFileTransferEvent += (type, id) => finished = type + " " + id;

		email.AttachementsButton.SendMessage("OnClick");
		Assert.True(FileTransferManager.instance.IsFileTransferHUDOpen);
		// The file is not finished after 170 frames but is after 20 more. The HUD closes within 70
		// frames after that. Once the attachment is downloaded, its button is disabled and does
		// not reopen the HUD.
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
		NoExceptions();
	}

	[Fact]
	public void J40_VpnKeyOnANodeWithoutModem_IsRefusedOnTheConsole()
	{
		StartHacker();
		// D takes the hacker off HOME onto DOMAIN_OFFICE, which holds no modem.
		Key(KeyCode.D);

		Key(KeyCode.V);

		Assert.Equal("DOMAIN_OFFICE", Here);
		// The expected line is the error colour, the localized text and "[-]". It must be the
		// console's last line, after a line break. The console's first line must start with the
		// hacking-tool colour and fixed text.
		string line = ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.Error) + LocalizationGUI.instance.Localized_Data["Error_VPNNotHomenode"] + "[-]";
		Assert.EndsWith("\n" + line, ConsoleWindow.instance.ConsoleTextLabel.text);
		Assert.StartsWith(ConsoleColors.GetConsoleColor(ConsoleColors.ConsoleColor.HackingToolMessage) + "USGOVT", ConsoleWindow.instance.ConsoleTextLabel.text);
		NoExceptions();
	}

	[Fact]
	public void J40_DatabaseHeadersOpenTheListsAndTheSearchFindsThePerson()
	{
		StartHacker();
		ShowEntry entry = GameObject.FindWithTag("DatabasePanel").GetComponent<ShowEntry>();
		Transform lists = entry.transform.Find("Lists");

		// The player opens the groups and the locations by their headers and clicks their entries.
		lists.Find("GroupsHeader").SendMessage("OnClick");
		Assert.True(lists.Find("Groups").gameObject.activeSelf);
		// A second click closes the list, a third opens it again.
		lists.Find("GroupsHeader").SendMessage("OnClick");
		Assert.False(lists.Find("Groups").gameObject.activeSelf);
		lists.Find("GroupsHeader").SendMessage("OnClick");
		Assert.True(lists.Find("Groups").gameObject.activeSelf);
		lists.Find("Groups").GetChild(0).SendMessage("OnClick");
		Assert.Equal("Location: Harbour Warehouse", entry.lbl_groupLocation.text);
		lists.Find("LocationsHeader").SendMessage("OnClick");
		lists.Find("Locations").GetChild(0).SendMessage("OnClick");
		Assert.Equal("Owner: Northgate Couriers", entry.lbl_locationOwner.text);

		// He searches for "kbe": the people open with Katya highlighted, and her button shows her.
		Type(GameObject.FindWithTag("SearchArea").GetComponent<UIInput>(), "kbe");
		PlayerLoop.Run(2);
		Transform people = lists.Find("People");
		Assert.NotNull(people.GetChild(0).GetComponent<TweenColor>());
		Assert.Null(people.GetChild(1).GetComponent<TweenColor>());
		people.GetChild(0).SendMessage("OnClick");
		Assert.Equal("Katya", entry.lbl_personName.text);
		Assert.Equal("-", entry.lbl_personDeath.text);
		Assert.Equal("Works in the field.\nWorks with a hacker.\nNo further records.", entry.lbl_paragraphValue.text);
		NoExceptions();
	}
}
