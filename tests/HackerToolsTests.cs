/*
 * Checks the hacker's tools on the tactical map: tagging guards, the bribe, cleaner, social
 * engineer, health and ammo assets, the camera feed, the floor buttons, selecting markers and
 * panning the map. Each test builds its level content inside StartHacker's lambda, so the objects
 * are there as the scene wakes, and then clicks markers and sidebar buttons with
 * SendMessage("OnClick"). The checks read HackerController's charges and selected asset,
 * HackerTagTool's tagged list, the console's last line and marker state. AI are found by their x
 * position, because every spawner stands on one row at z 6, and private fields are set by
 * reflection before objects are activated.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>E: the hacker's tools on the tactical map: the AI's markers, local assets, floors and markers.</summary>
public partial class HackerTests
{
	static void Set(object target, string field, object value)
	{
		// Only finds non-public fields declared on the target's own runtime type; if the name is
		// missing, GetField returns null and SetValue throws.
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// A guard's spawner in the level (a mercenary's), him with his back to the agent a few metres
	// ahead of her.
	static void Guard(float x)
	{
		// Spawner's default yaw of 0 gives the guard the facing the comment above describes.
		Spawner<AISpawnerMercenaryFrench>(new Vector3(x, 0f, 6f));
	}

	// A civilian's spawner beside them, and the model it makes him with.
	static void Civilian(float x)
	{
		// The civilian stands on the same row as the guards, so GuardAt finds civilians too.
		Spawner<AISpawnerCivilian>(new Vector3(x, 0f, 6f));
	}

	// The guard the level's spawner brought in there.
	static AIKnowledge GuardAt(float x)
	{
		// Takes the first AI whose x is within 0.5 of x; spawners in these tests stand at least a
		// metre apart, so only one can match, and First throws if none has spawned.
		return AICoordinator.instance.allAI.First(ai => Mathf.Abs(ai.transform.position.x - x) < 0.5f).GetComponent<AIKnowledge>();
	}

	static void ClickMarker(AIKnowledge ai)
	{
		// One frame after the click lets its effects show before the test checks them.
		ai.GetComponent<MissionCtrlElements>().markers.GetComponent<SetMarker>().curMarker.SendMessage("OnClick");
		PlayerLoop.RunFrame();
	}

	static bool TagShown(AIKnowledge ai)
	{
		return ai.GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf;
	}

	// The local asset's button in the hacker's sidebar.
	static LocalAssetButton Asset(LocalAssetType type)
	{
		// Throws if the sidebar has no button of that type.
		return UnityEngine.Object.FindObjectsOfType<LocalAssetButton>().First(b => b.localAssetType == type);
	}

	[Fact]
	public void J38_ClicksOnSeenGuards_TagTheThreeLatestButNotTheUnconscious()
	{
		StartHacker(() =>
		{
			for (int i = 0; i < 5; i++)
			{
				// Five guards at x -2, -1, 0, 1 and 2.
				Guard(i - 2f);
			}
		});
		AIKnowledge[] guards = { GuardAt(-2f), GuardAt(-1f), GuardAt(0f), GuardAt(1f), GuardAt(2f) };

		for (int i = 0; i < 4; i++)
		{
			ClickMarker(guards[i]);
		}
		// Four clicks, but only the three latest stay tagged, in the order they were clicked;
		// guard 0 drops out and its tag is hidden.
		Assert.Equal(new[] { guards[1], guards[2], guards[3] }, HackerTagTool.instance.TaggedAis);
		Assert.False(TagShown(guards[0]));
		Assert.True(TagShown(guards[3]));
		// A click on a guard who is already tagged removes his tag and keeps the others in order.
		ClickMarker(guards[2]);
		Assert.Equal(new[] { guards[1], guards[3] }, HackerTagTool.instance.TaggedAis);
		Assert.False(TagShown(guards[2]));

		// The agent knocks one out; a bribe from a dossier is selected.
		guards[4].GetComponent<AIHealth>().SetConsciousness(false);
		// Ten frames let the knock-out take effect before the click.
		PlayerLoop.Run(10);
		// A click on the unconscious guard adds no tag.
		ClickMarker(guards[4]);
		HackerController.instance.AddLocalAsset(LocalAssetType.Bribe);
		Asset(LocalAssetType.Bribe).SendMessage("OnClick");
		// With the bribe selected, the click on guard 0 leaves the tag list as it was.
		ClickMarker(guards[0]);
		Assert.Equal(new[] { guards[1], guards[3] }, HackerTagTool.instance.TaggedAis);
		NoExceptions();
	}

	// The console's last line, as a local message of that colour posts it.
	static void AssertConsoleEndsWith(ConsoleColors.ConsoleColor color, string text)
	{
		// A local message is its own line, so it follows a newline and is wrapped in the colour's
		// code and "[-]".
		Assert.EndsWith("\n" + ConsoleColors.GetConsoleColor(color) + text + "[-]", ConsoleWindow.instance.ConsoleTextLabel.text);
	}

	static string Gui(string key)
	{
		// Looks up the localized text by key; a missing key throws.
		return LocalizationGUI.instance.Localized_Data[key];
	}

	[Fact]
	public void J38_BribeOnASeenGuard_BribesHimOnceAndUsesTheCharge()
	{
		StartHacker(() =>
		{
			Guard(0f);
			Civilian(2f);
		});
		// GuardAt matches any AI by x, so it also finds the civilian.
		AIKnowledge guard = GuardAt(0f), civilian = GuardAt(2f);
		HackerController hacker = HackerController.instance;
		// Two bribes from the agent's dossiers.
		hacker.AddLocalAsset(LocalAssetType.Bribe, 2);

		Asset(LocalAssetType.Bribe).SendMessage("OnClick");
		ClickMarker(civilian);
		// A civilian cannot be bribed, and no charge is used.
		Assert.False(civilian.bribed);
		ClickMarker(guard);
		Assert.True(guard.bribed);
		Assert.Equal(ColorHelper.KatyaTacMapColor, guard.GetComponent<MissionCtrlElements>().markers.GetComponent<SetMarker>().aliveMarker.GetComponent<UISprite>().color);
		// Two bribes minus the one used on the guard leaves 1.
		Assert.Equal(1, hacker.AvailableBribes);
		// After a bribe the selection is cleared, so the next bribe needs another click on the
		// button.
		Assert.Equal(LocalAssetType.None, hacker.SelectedLocalAsssetType);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Conversation, "<Bag Man>" + Gui("BribeStart0"));
		// 190 frames let the bribe run to its end line.
		PlayerLoop.Run(190);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Conversation, "<Bag Man>" + Gui("BribeFinished0"));

		Asset(LocalAssetType.Bribe).SendMessage("OnClick");
		ClickMarker(guard);
		Assert.Equal(1, hacker.AvailableBribes);
		// A second bribe on the same guard is refused with an error and keeps the charge.
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Error, Gui("BribeAlreadyBribed"));
		NoExceptions();
	}

	[Fact]
	public void J39_CleanerOnAKnockedOutGuard_RemovesHimAndUsesACharge()
	{
		StartHacker(() =>
		{
			Guard(-1f);
			Guard(1f);
		});
		AIKnowledge awake = GuardAt(-1f), down = GuardAt(1f);
		// The agent knocks one out.
		down.GetComponent<AIHealth>().SetConsciousness(false);
		// Ten frames let the knock-out take effect before the cleaner is picked.
		PlayerLoop.Run(10);
		HackerController hacker = HackerController.instance;
		Asset(LocalAssetType.Cleaner).SendMessage("OnClick");

		ClickMarker(awake);
		// On a guard who is awake the cleaner is not used, the charges stay at 3, and the click
		// tags him instead.
		Assert.Equal(3, hacker.AvailableCleaner);
		Assert.True(TagShown(awake));
		ClickMarker(down);

		// He fades out, and is gone.
		RunUntil(() => down == null, 300);
		// Unity's == counts a destroyed object as null, so this holds once he is gone, though the
		// variable still holds the reference.
		Assert.True(down == null);
		Assert.Equal(2, hacker.AvailableCleaner);
		// One charge gone, 3 to 2, and the cleaner stays selected.
		Assert.Equal(LocalAssetType.Cleaner, hacker.SelectedLocalAsssetType);
		NoExceptions();
	}

	[Fact]
	public void J39_SocialEngineer_CallsOffEveryFlashingAlarmForOneCharge()
	{
		var alarms = new AlarmInteractable[3];
		StartHacker(() =>
		{
			for (int i = 0; i < alarms.Length; i++)
			{
				// The components are added while the object is inactive, so alarmligth is set
				// before SetActive runs Awake and OnEnable.
				GameObject go = Inactive("Alarm" + i, typeof(PhotonView), typeof(Light), typeof(AlarmInteractable));
				go.GetComponent<AlarmInteractable>().alarmligth = go.GetComponent<Light>();
				go.SetActive(true);
				alarms[i] = go.GetComponent<AlarmInteractable>();
			}
		});
		LocalAssetButton button = Asset(LocalAssetType.SocialEngineer);

		button.SendMessage("OnClick");
		Assert.Equal(3, HackerController.instance.AvailableSocialEngineer);
		// With no alarm flashing the asset is refused, and all 3 charges remain.
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Error, Gui("Error_NoAlarmsFlashing"));
		// The refused asset stays selected: a second click lets go of it.
		button.SendMessage("OnClick");
		// The guards raise two of the alarms.
		alarms[0].ForceAlarmState(AlarmInteractable.AlarmStates.Flashing);
		alarms[1].ForceAlarmState(AlarmInteractable.AlarmStates.Flashing);

		// One click cancels both flashing alarms and uses a single charge; the alarm that was off
		// stays off.
		button.SendMessage("OnClick");
		Assert.Equal(AlarmInteractable.AlarmStates.Canceled, alarms[0].alarmstate);
		Assert.Equal(AlarmInteractable.AlarmStates.Canceled, alarms[1].alarmstate);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarms[2].alarmstate);
		Assert.Equal(2, HackerController.instance.AvailableSocialEngineer);
		// The button's label shows the new count.
		Assert.Equal("2", button.AmountLeftLabel.text);
		NoExceptions();
	}

	// A stash spot in the level, with its marker on the tactical map.
	static DeadDropLogic StashSpot(Vector3 position)
	{
		GameObject spot = new GameObject("StashSpot");
		// The dead drop takes its position from this parent, and the spawned item appears there.
		spot.transform.position = position;
		// Kept inactive until its fields are set, so the dead drop's Awake finds its marker and
		// panel.
		GameObject go = Inactive("DeadDrop", typeof(PhotonView), typeof(DeadDropLogic));
		go.transform.parent = spot.transform;
		DeadDropLogic deadDrop = go.GetComponent<DeadDropLogic>();
		deadDrop.normalMarker = Active("Marker", typeof(UISprite), typeof(BoxCollider), typeof(UIButtonMessage));
		deadDrop.normalMarker.transform.parent = go.transform;
		deadDrop.normalMarker.GetComponent<UIButtonMessage>().target = go;
		// The marker's click is forwarded to ClickEvent on the dead drop object.
		deadDrop.normalMarker.GetComponent<UIButtonMessage>().functionName = "ClickEvent";
		deadDrop.nguiPanel = Active("Panel");
		deadDrop.nguiPanel.transform.parent = go.transform;
		go.SetActive(true);
		return deadDrop;
	}

	[Fact]
	public void J39_HealthAssetFromADossier_SpawnsTheMedkitOnceOnAStashSpot()
	{
		DeadDropLogic deadDrop = null;
		StartHacker(() => deadDrop = StashSpot(new Vector3(-2f, 0f, 5f)));
		LocalAssetButton health = Asset(LocalAssetType.HealthKit);

		HackerController.instance.AddLocalAsset(LocalAssetType.HealthKit);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.AssetAcquired, PromptManager.instance.GetPlayerMessage(GamePrompts.DossierHealth));
		// One added from the dossier brings the label to 2.
		Assert.Equal("2", health.AmountLeftLabel.text);
		health.SendMessage("OnClick");
		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		// The medkit appears at the stash spot's position.
		Assert.Equal(new Vector3(-2f, 0f, 5f), GameObject.Find("HealthDeadDrop(Clone)").transform.position);
		Assert.Equal(1, HackerController.instance.AvailableHealthKit);
		Assert.Equal(LocalAssetType.HealthKit, HackerController.instance.SelectedLocalAsssetType);
		Assert.True(deadDrop.isDepleted);
		// The spot is used up and its marker's collider is off, so it can take no more clicks.
		Assert.False(deadDrop.normalMarker.GetComponent<Collider>().enabled);
		NoExceptions();
	}

	[Fact]
	public void J39_AmmoAssetOnAStashSpot_SpawnsTheDeadDropAndUsesTheCharge()
	{
		DeadDropLogic deadDrop = null;
		StartHacker(() => deadDrop = StashSpot(new Vector3(4f, 0f, 9f)));
		LocalAssetButton ammo = Asset(LocalAssetType.Ammo);

		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);
		// With no asset selected, a click on the stash spot spawns nothing.
		Assert.Null(GameObject.Find("AmmoDeadDrop(Clone)"));
		ammo.SendMessage("OnClick");
		Assert.Equal(LocalAssetType.Ammo, HackerController.instance.SelectedLocalAsssetType);
		// Selecting the ammo asset shows the stash spot's panel.
		Assert.True(deadDrop.nguiPanel.activeSelf);
		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		GameObject spawned = GameObject.Find("AmmoDeadDrop(Clone)");
		Assert.Equal(new Vector3(4f, 0f, 9f), spawned.transform.position);
		Assert.Equal(0, HackerController.instance.AvailableAmmo);
		Assert.Equal(LocalAssetType.None, HackerController.instance.SelectedLocalAsssetType);
		Assert.Equal("0", ammo.AmountLeftLabel.text);
		// The only charge is gone: the count and label read 0, the button is disabled and the
		// selection is cleared.
		Assert.False(ammo.GetComponent<UIButton>().isEnabled);
		Assert.True(deadDrop.isDepleted);
		NoExceptions();
	}

	// A click of the mouse into a window's view, as the player makes it.
	internal static void ClickInto(GameObject window)
	{
		// Aims at the centre of the window camera's pixel rect, x + width/2 and y + height/2.
		Rect view = window.GetComponent<ControlView>().debuggingControlView.GetComponent<Camera>().pixelRect;
		PlayerLoop.mousePosition = new Vector3(view.x + view.width / 2f, view.y + view.height / 2f, 0f);
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
	}

	[Fact]
	public void J38_ActionOnACameraNode_ShowsItsFeedToControlAndDisable()
	{
		SecurityCamInteractable camera = null;
		StartHacker(() =>
		{
			GameObject mount = new GameObject("CameraMount");
			GameObject go = Inactive("SecurityCamera", typeof(PhotonView), typeof(Light), typeof(SecurityCamInteractable));
			go.transform.parent = mount.transform;
			camera = go.GetComponent<SecurityCamInteractable>();
			camera.tag = "CameraLobby";
			// The fields are set while the object is inactive, so the camera finds them when it
			// wakes.
			camera.cameraLight = go.GetComponent<Light>();
			camera.brokenCameraModel = new GameObject("Broken");
			new GameObject("HackerCameraPosition").transform.parent = go.transform;
			go.SetActive(true);
		});
		BreakFirewall();
		Key(KeyCode.D);
		Key(KeyCode.S);
		// D then S bring the hacker to the lobby camera's node, as Here shows.
		Assert.Equal("CAMERA_LOBBY", Here);

		// E connects the node's camera feed, which takes the view's focus.
		Key(KeyCode.E);
		ManualCameraController controls = ManualCameraController.instance;
		Assert.Same(camera, NetworkViewLogic.instance.HackedCamera);
		Assert.Same(camera, controls.CurrentCamera);
		Assert.Equal(MC_View.CameraFeed, HackersControls.instance.activeMCView);
		// A click into the network map takes the focus; a click into the feed brings it back.
		ClickInto(GameObject.FindWithTag("NetworkviewLogic"));
		Assert.Equal(MC_View.NetworkView, HackersControls.instance.activeMCView);
		ClickInto(GameObject.FindWithTag("CameraFeed"));
		Assert.Equal(MC_View.CameraFeed, HackersControls.instance.activeMCView);
		Key(KeyCode.C);
		Assert.Equal(SecurityCamInteractable.SecurityCamMode.Manual, camera.cameraMode);
		// In the feed, A held turns the camera left (60 degrees a second), and the move keys leave
		// the hacker where he is.
		float yaw = camera.transform.eulerAngles.y;
		PlayerLoop.HoldKey(KeyCode.A, true);
		PlayerLoop.Run(30);
		// At 60 degrees a second, 30 frames of 1/60 s each turn the camera 30 degrees left,
		// checked to one decimal place.
		Assert.Equal(yaw - 30f, camera.transform.eulerAngles.y, 1);
		// Let go, it stops.
		PlayerLoop.HoldKey(KeyCode.A, false);
		PlayerLoop.Run(30);
		// With A released, the yaw stays where it was.
		Assert.Equal(yaw - 30f, camera.transform.eulerAngles.y, 0);
		foreach (KeyCode key in new[] { KeyCode.W, KeyCode.S, KeyCode.D })
		{
			Key(key);
			// In the feed the move keys keep the hacker on the camera's node.
			Assert.Equal("CAMERA_LOBBY", Here);
		}
		// The feed's controls show while it is connected: a click on Disable disables the camera.
		Assert.True(controls.CameraDisableToggle.gameObject.activeInHierarchy);
		controls.CameraDisableToggle.SendMessage("OnClick");
		Assert.Equal(SecurityCamInteractable.SecurityCamStates.Disabled, camera.cameraState);
		Key(KeyCode.Q);
		// Q leaves the feed: both references to the camera are cleared and the controls are
		// hidden.
		Assert.Null(NetworkViewLogic.instance.HackedCamera);
		Assert.Null(controls.CurrentCamera);
		Assert.False(controls.gameObject.activeSelf);
		NoExceptions();
	}

	// What stands on a floor of the level, with its marker on the tactical map.
	static FloorMemberList Floor(int floor, GameObject marker)
	{
		GameObject go = Inactive("OnFloor" + floor, typeof(SetMapFloor));
		marker.transform.parent = go.transform;
		// Set before activation, so SetMapFloor wakes with its markers.
		Set(go.GetComponent<SetMapFloor>(), "markers", marker);
		go.SetActive(true);
		// A list of one member for the floor, in the form FloorManager's private field holds.
		return new FloorMemberList { FloorNumber = floor, Members = new[] { new FloorMember { FloorNumber = floor, GameObject = go } } };
	}

	[Fact]
	public void J42_FloorButtons_ShowTheChosenFloorsMarkersAndTheAgentsFloor()
	{
		GameObject ground = null, roof = null;
		StartHacker(() =>
		{
			ground = Active("GroundMarker");
			roof = Active("RoofMarker");
			// The level's two floors; the agent starts on the roof.
			GameObject go = Inactive("FloorManager", typeof(FloorManager));
			// Private fields, set while the manager is inactive so it reads them as it wakes.
			Set(go.GetComponent<FloorManager>(), "_floorNames", new[] { "Ground", "Roof" });
			Set(go.GetComponent<FloorManager>(), "_staticFloorMembers", new[] { Floor(0, ground), Floor(1, roof) });
			go.SetActive(true);
			go = Inactive("RoofZone", typeof(BoxCollider), typeof(FloorZone));
			go.GetComponent<BoxCollider>().isTrigger = true;
			go.GetComponent<BoxCollider>().size = new Vector3(10f, 4f, 10f);
			// The 10 x 4 x 10 trigger at the origin marks floor 1, and the agent starts inside it,
			// so she starts on the roof.
			Set(go.GetComponent<FloorZone>(), "_floor", 1);
			go.SetActive(true);
		});
		GameObject agent = GameInfoHelper.GetMyAgent().GetComponent<GetTacticalMapReferences>().marker;
		// Layers of markers shown and dimmed on the map.
		int active = LayerMask.NameToLayer("MinimapActive"), inactive = LayerMask.NameToLayer("MinimapInactive");

		ShowFloor[] buttons = FloorSelectorButtonsManager.instance.GetComponentsInChildren<ShowFloor>();
		// The buttons list the top floor first, in upper case.
		Assert.Equal(new[] { "ROOF", "GROUND" }, buttons.Select(b => b.LabelFloor.text));
		Assert.Equal(1, FloorSelector.Instance.CurrentFloor);
		// On the roof the ground marker is dimmed, and the roof and agent markers are shown.
		Assert.Equal(new[] { inactive, active, active }, new[] { ground.layer, roof.layer, agent.layer });
		Assert.Equal("FloorSelectorCurrentAgent", buttons[0].GetComponent<UISprite>().spriteName);

		buttons[1].SendMessage("OnClick");
		// Choosing the ground swaps them: its markers are shown, and the roof's and the agent's
		// are dimmed.
		Assert.Equal(new[] { active, inactive, inactive }, new[] { ground.layer, roof.layer, agent.layer });
		// The roof button now shows that the agent is above the chosen floor.
		Assert.Equal("FloorSelectorUpAgent", buttons[0].GetComponent<UISprite>().spriteName);
		Assert.Equal("FloorSelectorCurrent", buttons[1].GetComponent<UISprite>().spriteName);
		NoExceptions();
	}

	[Fact]
	public void J42_MarkerOfANodesObject_SelectsItOnTheMapAndTheNetworkView()
	{
		SetPCIcon icon = null;
		StartHacker(() =>
		{
			PCInteractableObject pc = Pc();
			GameObject go = Inactive("PCIcon", typeof(SetPCIcon));
			icon = go.GetComponent<SetPCIcon>();
			icon.interactableObject = pc;
			icon.normalMarker = Active("Marker", typeof(UISprite), typeof(BoxCollider), typeof(UIButtonMessage));
			icon.alternateMarker = Active("HackedMarker", typeof(UISprite), typeof(BoxCollider));
			icon.nguiPanel = Active("Panel", typeof(UIPanel));
			icon.selection = Active("Selection", typeof(UISprite));
			foreach (GameObject child in new[] { icon.normalMarker, icon.alternateMarker, icon.nguiPanel })
			{
				child.transform.parent = go.transform;
			}
			icon.normalMarker.GetComponent<UIButtonMessage>().target = go;
			// Forwards the marker's click to ClickEvent on the icon.
			icon.normalMarker.GetComponent<UIButtonMessage>().functionName = "ClickEvent";
			go.SetActive(true);
		});

		icon.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		GameObject nodeSelection = Node("PC_RECEPTION").transform.Find("Selection").gameObject;
		Assert.True(nodeSelection.activeSelf);
		// The click selects the node in the network view and the icon on the tactical map.
		Assert.Same(nodeSelection, NetworkViewLayout.instance.GetComponent<NetworkViewSelection>().currentSelection);
		Assert.Same(icon.selection, GameObject.FindWithTag("TacticalMap").GetComponent<TacticalMapSelection>().currentSelection);
		Assert.True(icon.IsSelected);
		NoExceptions();
	}

	[Fact]
	public void J42_PagerIconOnTheTacticalMap_SelectsItAndSetsThePagerOff()
	{
		PagerIObject pager = null;
		StartHacker(() =>
		{
			// A pager lying in the level.
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PagerGadget.PrefabString), new Vector3(20f, 0f, 20f), Quaternion.identity);
			pager = go.GetComponentInChildren<PagerIObject>();
		});
		SetPagerIcon icon = pager.missionCtrlElements_GO.GetComponent<SetPagerIcon>();
		// The pager's map marker is shown only after these frames.
		PlayerLoop.Run(250);
		Assert.True(pager.tacticalMapMarker.activeSelf);

		pager.tacticalMapMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		// Clicking the pager's marker sets the pager off and selects its icon.
		Assert.True(pager.hasBeenTriggered);
		Assert.Same(icon.selection, GameObject.FindWithTag("TacticalMap").GetComponent<TacticalMapSelection>().currentSelection);
		Assert.True(icon.IsSelected);
		NoExceptions();
	}

	// The level's floor zones, over which the tactical map's camera moves.
	static void FloorZones()
	{
		GameObject floors = Inactive("FloorManager", typeof(FloorManager));
		// A 200 x 10 x 200 trigger, so the whole play area lies on one floor.
		GameObject zone = Inactive("GroundZone", typeof(BoxCollider), typeof(FloorZone));
		zone.GetComponent<BoxCollider>().isTrigger = true;
		zone.GetComponent<BoxCollider>().size = new Vector3(200f, 10f, 200f);
		zone.transform.parent = floors.transform;
		// The zone is activated before its manager, so it is awake when the manager wakes.
		zone.SetActive(true);
		floors.SetActive(true);
	}

	[Fact]
	public void J42_DragOnTheTacticalMap_PansItsCameraAgainstTheMouse()
	{
		StartHacker(FloorZones);
		Camera map = GameObject.FindWithTag("MinimapCamera").GetComponent<Camera>();
		Vector3 start = map.transform.position;
		// An orthographic size is half the view's height in world units, so 2 * size / pixelHeight
		// gives metres per pixel; a size of 10 over 720 pixels gives about 0.028.
		float metresPerPixel = map.orthographicSize * 2f / map.pixelHeight;

		// The first frame presses at the centre; the mouse then moves 100 pixels right and 50 up,
		// then another 100 right, for 200 right and 50 up in all.
		PlayerLoop.mousePosition = new Vector3(640f, 360f, 0f);
		PlayerLoop.HoldKey(KeyCode.Mouse0, true);
		PlayerLoop.RunFrame();
		PlayerLoop.mousePosition = new Vector3(740f, 410f, 0f);
		PlayerLoop.RunFrame();
		PlayerLoop.mousePosition = new Vector3(840f, 410f, 0f);
		PlayerLoop.RunFrame();
		PlayerLoop.HoldKey(KeyCode.Mouse0, false);
		PlayerLoop.RunFrame();

		Vector3 panned = map.transform.position;
		// The camera moves against the drag: x falls by 200 pixels' worth and z by 50, y stays,
		// each checked to three decimal places.
		Assert.Equal(start.x - 200f * metresPerPixel, panned.x, 3);
		Assert.Equal(start.z - 50f * metresPerPixel, panned.z, 3);
		Assert.Equal(start.y, panned.y, 3);
		// Released, the mouse moves the map no more, and the map no longer follows the agent.
		PlayerLoop.mousePosition = new Vector3(100f, 100f, 0f);
		PlayerLoop.Run(5);
		// Five frames after the release, the camera has not moved.
		Assert.Equal(panned, map.transform.position);
		NoExceptions();
	}
}
