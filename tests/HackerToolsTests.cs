using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>E: the hacker's tools on the tactical map: the AI's markers, local assets, floors and markers.</summary>
public partial class HackerTests
{
	// The hacker's tag and bribe tools.
	static void AiTools()
	{
		Tagged("AIDespawner", "AIDespawner").SetActive(true);
		Tagged("AIManager", "AIManager", typeof(PhotonView), typeof(AICoordinator)).SetActive(true);
		Active("ConversationHandler", typeof(ConversationHandler));
		Active("HackerTools", typeof(PhotonView), typeof(HackerTagTool), typeof(HackerBribeTool));
	}

	// A guard as his spawner brings him in (owned by the master), with his markers on the tactical
	// map: a click on his marker (alive or knocked out) tags, bribes or cleans him; the tag marker
	// shows his tag.
	// His animation, knowledge and senses work in the agent's field only.
	static AIKnowledge Guard(string name)
	{
		GameObject go = Inactive(name, typeof(PhotonView), typeof(NavMeshAgent), typeof(Animator), typeof(AIHealth), typeof(AIKnowledge), typeof(AIAnimationController), typeof(AISensorsCivilian), typeof(MissionCtrlElements));
		go.tag = "AI";
		go.GetComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
		go.GetComponent<AIKnowledge>().aiType = AIType.Enemy;
		go.GetComponent<AIAnimationController>().animator = go.GetComponent<Animator>();
		go.GetComponent<AIAnimationController>().enabled = go.GetComponent<AIKnowledge>().enabled = go.GetComponent<AISensors>().enabled = false;
		MissionCtrlElements elements = go.GetComponent<MissionCtrlElements>();
		elements.missionCtrlTagMarker = Inactive("TagMarker");
		elements.missionCtrlTagMarker.transform.parent = go.transform;
		elements.markers = Inactive("Markers", typeof(SetMarker));
		elements.markers.transform.parent = go.transform;
		SetMarker markers = elements.markers.GetComponent<SetMarker>();
		markers.aliveMarker = Marker("Alive");
		markers.deadMarker = Marker("Dead");
		markers.hostileMarker = Marker("Hostile");
		foreach (GameObject marker in new[] { markers.aliveMarker, markers.deadMarker, markers.hostileMarker })
		{
			marker.transform.parent = elements.markers.transform;
		}
		elements.markers.SetActive(true);
		go.SetActive(true);
		return go.GetComponent<AIKnowledge>();
	}

	// An AI's marker: its clicks go to his EnemyMarkerInteraction.
	static GameObject Marker(string name)
	{
		GameObject marker = Inactive(name, typeof(PhotonView), typeof(UISprite), typeof(BoxCollider), typeof(ControlMapIconScale), typeof(EnemyMarkerInteraction), typeof(UIButtonMessage));
		marker.GetComponent<UIButtonMessage>().target = marker;
		marker.GetComponent<UIButtonMessage>().functionName = "InteractwithEnemyIcon";
		return marker;
	}

	static void ClickMarker(AIKnowledge ai)
	{
		ai.GetComponent<MissionCtrlElements>().markers.GetComponent<SetMarker>().curMarker.SendMessage("OnClick");
		PlayerLoop.RunFrame();
	}

	static bool TagShown(AIKnowledge ai)
	{
		return ai.GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf;
	}

	[Fact]
	public void J38_ClicksOnSeenGuards_TagTheThreeLatestButNotTheUnconscious()
	{
		StartHacker();
		AiTools();
		AIKnowledge[] guards = { Guard("A"), Guard("B"), Guard("C"), Guard("D"), Guard("E") };
		PlayerLoop.RunFrame();

		for (int i = 0; i < 4; i++)
		{
			ClickMarker(guards[i]);
		}
		Assert.Equal(new[] { guards[1], guards[2], guards[3] }, HackerTagTool.instance.TaggedAis);
		Assert.False(TagShown(guards[0]));
		Assert.True(TagShown(guards[3]));
		ClickMarker(guards[2]);
		Assert.Equal(new[] { guards[1], guards[3] }, HackerTagTool.instance.TaggedAis);
		Assert.False(TagShown(guards[2]));

		guards[4].GetComponent<AIHealth>().SetConsciousness(false);
		ClickMarker(guards[4]);
		HackerController.instance.SelectLocalAsset(LocalAssetType.Bribe);
		ClickMarker(guards[0]);
		Assert.Equal(new[] { guards[1], guards[3] }, HackerTagTool.instance.TaggedAis);
	}

	// The console's last line, as a local message of that colour posts it.
	static void AssertConsoleEndsWith(ConsoleColors.ConsoleColor color, string text)
	{
		Assert.EndsWith("\n" + ConsoleColors.GetConsoleColor(color) + text + "[-]", ConsoleWindow.instance.ConsoleTextLabel.text);
	}

	static string Gui(string key)
	{
		return LocalizationGUI.instance.Localized_Data[key];
	}

	[Fact]
	public void J38_BribeOnASeenGuard_BribesHimOnceAndUsesTheCharge()
	{
		StartHacker();
		AiTools();
		AIKnowledge guard = Guard("Guard"), civilian = Guard("Civilian");
		civilian.aiType = AIType.Civilian;
		StartAdmin();
		HackerController hacker = HackerController.instance;
		hacker.AvailableBribes = 2;

		hacker.SelectLocalAsset(LocalAssetType.Bribe);
		ClickMarker(civilian);
		Assert.False(civilian.bribed);
		ClickMarker(guard);
		Assert.True(guard.bribed);
		Assert.Equal(ColorHelper.KatyaTacMapColor, guard.GetComponent<MissionCtrlElements>().markers.GetComponent<SetMarker>().aliveMarker.GetComponent<UISprite>().color);
		Assert.Equal(1, hacker.AvailableBribes);
		Assert.Equal(LocalAssetType.None, hacker.SelectedLocalAsssetType);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Conversation, "<Bag Man>" + Gui("BribeStart0"));
		PlayerLoop.Run(190);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Conversation, "<Bag Man>" + Gui("BribeFinished0"));

		hacker.SelectLocalAsset(LocalAssetType.Bribe);
		ClickMarker(guard);
		Assert.Equal(1, hacker.AvailableBribes);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Error, Gui("BribeAlreadyBribed"));
	}

	[Fact]
	public void J39_CleanerOnAKnockedOutGuard_RemovesHimAndUsesACharge()
	{
		StartHacker();
		AiTools();
		AIKnowledge awake = Guard("Awake"), down = Guard("Down");
		down.GetComponent<AIHealth>().SetConsciousness(false);
		StartAdmin();
		HackerController hacker = HackerController.instance;
		hacker.SelectLocalAsset(LocalAssetType.Cleaner);

		ClickMarker(awake);
		Assert.Equal(3, hacker.AvailableCleaner);
		Assert.True(TagShown(awake));
		ClickMarker(down);
		PlayerLoop.RunFrame();

		Assert.True(down == null);
		Assert.Equal(2, hacker.AvailableCleaner);
		Assert.Equal(LocalAssetType.Cleaner, hacker.SelectedLocalAsssetType);
	}

	// A local asset's button in the hacker's sidebar, with its count.
	static LocalAssetButton AssetButton(LocalAssetType type)
	{
		GameObject go = Inactive(type + "Button", typeof(UISprite), typeof(UIButton), typeof(LocalAssetButton));
		LocalAssetButton button = go.GetComponent<LocalAssetButton>();
		button.localAssetType = type;
		button.AmountLeftLabel = Label("Left", go.transform);
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(button.SelectLocalAsset));
		go.SetActive(true);
		return button;
	}

	[Fact]
	public void J39_SocialEngineer_CallsOffEveryFlashingAlarmForOneCharge()
	{
		StartHacker();
		AiTools();
		Active("AlarmsManager", typeof(AlarmsManager));
		var alarms = new AlarmInteractable[3];
		for (int i = 0; i < alarms.Length; i++)
		{
			GameObject go = Inactive("Alarm" + i, typeof(PhotonView), typeof(Light), typeof(AlarmInteractable));
			go.GetComponent<AlarmInteractable>().alarmligth = go.GetComponent<Light>();
			go.SetActive(true);
			alarms[i] = go.GetComponent<AlarmInteractable>();
		}
		LocalAssetButton button = AssetButton(LocalAssetType.SocialEngineer);
		StartAdmin();

		button.SendMessage("OnClick");
		Assert.Equal(3, HackerController.instance.AvailableSocialEngineer);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.Error, Gui("Error_NoAlarmsFlashing"));
		// The refused asset stays selected: a second click lets go of it.
		button.SendMessage("OnClick");
		alarms[0].ForceAlarmState(AlarmInteractable.AlarmStates.Flashing);
		alarms[1].ForceAlarmState(AlarmInteractable.AlarmStates.Flashing);

		button.SendMessage("OnClick");
		Assert.Equal(AlarmInteractable.AlarmStates.Canceled, alarms[0].alarmstate);
		Assert.Equal(AlarmInteractable.AlarmStates.Canceled, alarms[1].alarmstate);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarms[2].alarmstate);
		Assert.Equal(2, HackerController.instance.AvailableSocialEngineer);
		Assert.Equal("2", button.AmountLeftLabel.text);
	}

	[Fact]
	public void J39_HealthAssetFromADossier_SpawnsTheMedkitOnceOnAStashSpot()
	{
		StartHacker();
		DeadDropLogic deadDrop = StashSpot(DeadDropLogic.pathHealthDeadDrop, new Vector3(-2f, 0f, 5f));
		LocalAssetButton health = AssetButton(LocalAssetType.HealthKit);
		PlayerLoop.RunFrame();

		HackerController.instance.AddLocalAsset(LocalAssetType.HealthKit);
		AssertConsoleEndsWith(ConsoleColors.ConsoleColor.AssetAcquired, PromptManager.instance.GetPlayerMessage(GamePrompts.DossierHealth));
		Assert.Equal("2", health.AmountLeftLabel.text);
		health.SendMessage("OnClick");
		deadDrop.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		Assert.Equal(new Vector3(-2f, 0f, 5f), GameObject.Find("HealthDeadDrop(Clone)").transform.position);
		Assert.Equal(1, HackerController.instance.AvailableHealthKit);
		Assert.Equal(LocalAssetType.HealthKit, HackerController.instance.SelectedLocalAsssetType);
		Assert.True(deadDrop.isDepleted);
		Assert.False(deadDrop.normalMarker.GetComponent<Collider>().enabled);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// What stands on a floor of the level, with its marker on the tactical map.
	static FloorMemberList Floor(int floor, GameObject marker)
	{
		GameObject go = Inactive("OnFloor" + floor, typeof(SetMapFloor));
		marker.transform.parent = go.transform;
		Set(go.GetComponent<SetMapFloor>(), "markers", marker);
		go.SetActive(true);
		return new FloorMemberList { FloorNumber = floor, Members = new[] { new FloorMember { FloorNumber = floor, GameObject = go } } };
	}

	[Fact]
	public void J42_FloorButtons_ShowTheChosenFloorsMarkersAndTheAgentsFloor()
	{
		StartHacker();
		GameObject ground = Active("GroundMarker"), roof = Active("RoofMarker"), agent = Active("AgentMarker");
		GameObject go = Inactive("FloorManager", typeof(FloorManager));
		Set(go.GetComponent<FloorManager>(), "_floorNames", new[] { "Ground", "Roof" });
		Set(go.GetComponent<FloorManager>(), "_staticFloorMembers", new[] { Floor(0, ground), Floor(1, roof) });
		go.SetActive(true);
		go = Inactive("RoofZone", typeof(BoxCollider), typeof(FloorZone));
		go.transform.position = new Vector3(0f, 10f, 0f);
		Set(go.GetComponent<FloorZone>(), "_floor", 1);
		go.SetActive(true);
		go = Tagged("Agent", "Player", typeof(GetTacticalMapReferences), typeof(FloorZoneActor));
		go.transform.position = new Vector3(0f, 10f, 0f);
		go.GetComponent<GetTacticalMapReferences>().marker = agent;
		agent.transform.parent = go.transform;
		go.SetActive(true);
		go = Inactive("Test/FloorButton", typeof(UISprite), typeof(ShowFloor));
		go.GetComponent<ShowFloor>().LabelFloor = Label("Name", go.transform);
		PlayerLoop.RegisterAsset("Test/FloorButton", go);
		go.SetActive(true);
		Active("FloorButtons", typeof(UIGrid), typeof(FloorSelectorButtonsManager)).GetComponent<FloorSelectorButtonsManager>().buttonPrefab = go;
		int active = LayerMask.NameToLayer("MinimapActive"), inactive = LayerMask.NameToLayer("MinimapInactive");

		FloorSelector.Instance.Init();
		FloorSelectorButtonsManager.instance.InitilializeTacticalMapFloorButtons();
		PlayerLoop.RunFrame();
		ShowFloor[] buttons = FloorSelectorButtonsManager.instance.GetComponentsInChildren<ShowFloor>();
		Assert.Equal(new[] { "ROOF", "GROUND" }, buttons.Select(b => b.LabelFloor.text));
		Assert.Equal(1, FloorSelector.Instance.CurrentFloor);
		Assert.Equal(new[] { inactive, active, active }, new[] { ground.layer, roof.layer, agent.layer });
		Assert.Equal("FloorSelectorCurrentAgent", buttons[0].GetComponent<UISprite>().spriteName);

		buttons[1].SendMessage("OnClick");
		Assert.Equal(new[] { active, inactive, inactive }, new[] { ground.layer, roof.layer, agent.layer });
		Assert.Equal("FloorSelectorUpAgent", buttons[0].GetComponent<UISprite>().spriteName);
		Assert.Equal("FloorSelectorCurrent", buttons[1].GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void J42_MarkerOfANodesObject_SelectsItOnTheMapAndTheNetworkView()
	{
		StartHacker();
		PCInteractableObject pc = Pc();
		GameObject go = Inactive("PCIcon", typeof(SetPCIcon));
		SetPCIcon icon = go.GetComponent<SetPCIcon>();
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
		icon.normalMarker.GetComponent<UIButtonMessage>().functionName = "ClickEvent";
		go.SetActive(true);
		StartAdmin();

		icon.normalMarker.SendMessage("OnClick");
		PlayerLoop.Run(10);

		GameObject nodeSelection = Node("PC_RECEPTION").transform.Find("Selection").gameObject;
		Assert.True(nodeSelection.activeSelf);
		Assert.Same(nodeSelection, layout.GetComponent<NetworkViewSelection>().currentSelection);
		Assert.Same(icon.selection, GameObject.FindWithTag("TacticalMap").GetComponent<TacticalMapSelection>().currentSelection);
		Assert.True(icon.IsSelected);
	}
}
