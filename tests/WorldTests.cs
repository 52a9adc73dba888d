using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>D: the agent in the field: gadgets, world objects, pickups, tags, damage and respawn.</summary>
public partial class WorldTests : GameTest
{
	GameObject katya;
	// How often the mission scene was loaded.
	int loads;

	/// <summary>An inspector value the component keeps private ([SerializeField]).</summary>
	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}

	/// <summary>
	/// A scene's wiring of a HUD: each empty inspector reference of the component (and of its
	/// [Serializable] groups) to an object or an engine or NGUI component gets a child object
	/// holding what it refers to, wired in turn; the game's own components are given by hand.
	/// </summary>
	static void Wire(object target, Transform parent, int depth = 2)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false) || field.IsDefined(typeof(HideInInspector), false))
			{
				continue;
			}
			Type type = field.FieldType;
			object value = field.GetValue(target);
			if (type == typeof(GameObject) && (GameObject)value == null)
			{
				var child = new GameObject(field.Name);
				child.transform.parent = parent;
				field.SetValue(target, child);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Assembly != typeof(GameInfo).Assembly || IsHolder(type)) && (Component)value == null)
			{
				var child = new GameObject(field.Name);
				child.transform.parent = parent;
				Component component = child.AddComponent(type);
				field.SetValue(target, component);
				if (depth > 0)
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

	/// <summary>A game component that only holds references (no messages of its own).</summary>
	static bool IsHolder(Type type)
	{
		foreach (string message in new[] { "Awake", "Start", "OnEnable", "Update" })
		{
			if (type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>A game component the HUD holds on a child (or on the given object), wired like the HUD.</summary>
	static T Part<T>(GameObject host) where T : Component
	{
		T part = host.AddComponent<T>();
		Wire(part, host.transform);
		return part;
	}

	/// <summary>The bones of a character's model (the names Joints looks for), at their heights.</summary>
	static void Rig(Transform character)
	{
		string[] bones = { "skin_jt_m_spine01", "skin_jt_m_spine02", "skin_jt_m_spine03", "skin_jt_m_spine04", "skin_jt_m_spine05", "skin_jt_m_spine06",
			"skin_jt_r_hand01", "skin_jt_l_hand01", "skin_jt_r_shoulder01", "skin_jt_l_shoulder01", "skin_jt_r_secWpn01", "skin_jt_r_foot01", "skin_jt_l_foot01", "skin_jt_r_index02" };
		float[] heights = { 1f, 1.1f, 1.2f, 1.3f, 1.5f, 1.7f, 1.2f, 1.2f, 1.45f, 1.45f, 1f, 0.1f, 0.1f, 1.2f };
		for (int i = 0; i < bones.Length; i++)
		{
			var bone = new GameObject(bones[i]);
			bone.transform.parent = character;
			bone.transform.localPosition = new Vector3(0f, heights[i], 0f);
		}
		var torso = new GameObject("Torso");
		torso.tag = "Torso";
		torso.transform.parent = character;
		torso.transform.localPosition = new Vector3(0f, 1.3f, 0f);
	}

	static HotbarSlot Slot(GameObject hud, int number)
	{
		HotbarSlot slot = Part<HotbarSlot>(new GameObject("Slot" + number));
		slot.transform.parent = hud.transform;
		slot.HotKeyNumber = number + 2;
		return slot;
	}

	static GameObject Tagged(string name, string tag, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.tag = tag;
		return go;
	}

	static GameObject Hud(string name, string tag, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		if (tag != "")
		{
			go.tag = tag;
		}
		foreach (Type type in components)
		{
			Wire(go.GetComponent(type), go.transform);
		}
		return go;
	}

	/// <summary>A solo mission with Katya in it: the managers the field scripts find, the agent HUD and the avatar.</summary>
	GameObject Field(params GadgetType[] loadout)
	{
		LobbyNetworkLogic.SetSinglePlayerInfo();
		GameInfo.MCGameView = MCView.Normal;
		GameInfo.IsLoadingFromKBE = false;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
		PlayerLoop.SceneLoader = scene =>
		{
			loads++;
			Mission();
		};
		Application.LoadLevel("Mission01_ConstructionSite");
		PlayerLoop.RunFrame();
		// The gadgets picked in the loadout fill the hotbar slots.
		for (int i = 0; i < loadout.Length; i++)
		{
			HotbarManager.instance.slotsDictionary[i].GadgetType = loadout[i];
		}
		katya.GetComponent<Joints>().ReferenceJoints();
		MiscUtils.CallInits(katya);
		// The agent's own init (AgentInit.Init, by its buffered RPC) makes her the one the audio is heard by.
		katya.SendMessage("InitAgentAuditor");
		AgentInit.InitializeAgentCameraComponents();
		PlayerControls.instance.Init();
		MissionFlowManager.gameHasStarted = true;
		return katya;
	}

	void Mission()
	{
		// In the order the managers' Awake finds one another.
		var scene = new System.Collections.Generic.List<GameObject>();
		GameObject hud = Hud("AgentHUD", "AgentHUDElements", typeof(HotbarManager), typeof(AgentHUDManager), typeof(FuckUpMessagesController));
		new GameObject("HUDCamera", typeof(Camera)).transform.parent = hud.transform;
		HotbarManager hotbar = hud.GetComponent<HotbarManager>();
		hotbar.slot2Hotbar = Slot(hud, 0);
		hotbar.slot3Hotbar = Slot(hud, 1);
		hotbar.slot4Hotbar = Slot(hud, 2);
		hotbar.slot5Hotbar = Slot(hud, 3);
		hotbar.slot6Hotbar = Slot(hud, 4);
		hotbar.slot7Hotbar = Slot(hud, 5);
		var agentHud = hud.GetComponent<AgentHUDManager>();
		SetField(agentHud, "fuckUpMessages", hud.GetComponent<FuckUpMessagesController>());
		GameObject fuckUps = new GameObject("FuckUpMessages");
		fuckUps.transform.parent = hud.transform;
		hud.GetComponent<FuckUpMessagesController>().fuckUpMessagesView = fuckUps.AddComponent<FuckUpMessagesViewSpy>();
		foreach (UISlider slider in new[] { agentHud.sliderCurrentLoaded, agentHud.sliderMag01, agentHud.sliderMag02, agentHud.sliderMag03, agentHud.sliderMag04, agentHud.sliderMag05 })
		{
			slider.foregroundWidget.gameObject.AddComponent<UISprite>();
			slider.backgroundWidget.gameObject.AddComponent<UISprite>();
		}
		scene.Add(Tagged("SaveManager", "SaveManager", typeof(SaveManager)));
		scene.Add(Tagged("ItemsInfo", "ItemsInfo", typeof(GadgetsInfo)));
		scene.Add(Tagged("DecalManager", "DecalManager", typeof(BloodSplatterDecalManager)));
		scene.Add(Inactive("AudioManager", typeof(AudioManager)));
		scene.Add(Inactive("SteamStatsAndAchievements", typeof(PhotonView), typeof(SteamManager), typeof(SteamStatsAndAchievements), typeof(GameAchievements)));
		scene.Add(Inactive("GameOptions", typeof(GameOptions), typeof(SetupDefaultKeys)));
		scene.Add(LocalizationObject());
		scene.Add(Inactive("StoryDictionaries", typeof(PhotonView), typeof(GlobalStoryDictionary), typeof(LocalStoryDictionary)));
		GameObject level = Tagged("InfoLevel", "InfoLevel", typeof(PhotonView), typeof(CC_ChannelMixer), typeof(CC_Levels), typeof(Tonemapping), typeof(InfoLevel), typeof(CheatManager));
		level.GetComponent<InfoLevel>().ambientSecurityLevel = SecurityLevel.Public;
		scene.Add(level);
		scene.Add(Tagged("AIManager", "AIManager", typeof(PhotonView), typeof(AICoordinator), typeof(SecurityZoneManager)));
		scene.Add(Inactive("ConversationHandler", typeof(PhotonView), typeof(ConversationHandler)));
		scene.Add(Inactive("GameParametersReader", typeof(GameParametersReader)));
		scene.Add(Tagged("FootprintManager", "FootprintManager", typeof(PhotonView), typeof(FootprintManager)));
		GameObject managers = Hud("Managers", "", typeof(PhotonView), typeof(PromptManager), typeof(PlayerMessageManager), typeof(MissionControllerManager));
		GameObject message = Inactive("PlayerMessage", typeof(UILabel));
		PlayerLoop.RegisterAsset("PlayerMessage", message);
		message.SetActive(true);
		managers.GetComponent<PlayerMessageManager>().simpleMessagePrefab = message;
		scene.Add(managers);
		scene.Add(Hud("LevelTransitionPopup", "", typeof(LevelTransitionAgentPopup)));
		scene.Add(Inactive("LevelTransition", typeof(PhotonView), typeof(LevelTransition)));
		scene.Add(Hud("MissionDoneScreen", "", typeof(TypeOnScreenHelper), typeof(MissionDoneScreenManager)));
		GameObject tools = Tagged("HackingTools", "HackingTools");
		GameObject emailClient = new GameObject("EmailClient");
		emailClient.transform.parent = tools.transform;
		Part<EmailClientReferences>(emailClient);
		emailClient.SetActive(false);
		scene.Add(tools);
		scene.Add(Hud("ObjectivesHUD", "", typeof(ObjectiveMessageScreen)));
		scene.Add(Hud("MissionObjectiveManager", "MissionObjectiveManager", typeof(PhotonView), typeof(MissionObjectiveManager)));
		GameObject conversationHud = Hud("ConversationHUD", "", typeof(ConversationHUDManager));
		Part<OptionsWheelController>(conversationHud.GetComponent<ConversationHUDManager>().OptionsWheelGameobj);
		scene.Add(conversationHud);
		GameObject pcLogin = Hud("PCLoginHUD", "", typeof(PCLoginHUD));
		EmailManager email = Part<EmailManager>(new GameObject("Email"));
		email.transform.parent = pcLogin.transform;
		email.inbox.AddComponent<UITable>();
		pcLogin.GetComponent<PCLoginHUD>().emailManager = email;
		scene.Add(pcLogin);
		scene.Add(Hud("LockPickingHUD", "", typeof(LockPickingHUD)));
		GameObject keypadHud = Hud("KeyPadHUD", "", typeof(KeyPadNumHUDHandler));
		foreach (string digit in new[] { "1", "2", "3", "4" })
		{
			GameObject button = Inactive("Key" + digit, typeof(UISprite), typeof(KeyPadButton));
			button.transform.parent = keypadHud.transform;
			new GameObject("Label", typeof(UILabel)).transform.parent = button.transform;
			button.GetComponent<KeyPadButton>().number = digit;
			button.SetActive(true);
		}
		scene.Add(keypadHud);
		scene.Add(Hud("AgentChat", "", typeof(AgentTextChatManager)));
		GameObject readable = Hud("ReadablePopUp", "", typeof(ReadableIObjectPopUp));
		ReadableIObjectPopUp papers = readable.GetComponent<ReadableIObjectPopUp>();
		foreach (GameObject paper in new[] { papers.PostitGO, papers.DotMatrixGO, papers.LetterGO, papers.NotepadGO, papers.PrintoutGO, papers.BookGO, papers.FolderGO, papers.NewspaperGO })
		{
			Part<ReadableIObjectHUDText>(paper);
		}
		scene.Add(readable);
		scene.Add(Hud("NetworkViewLogic", "", typeof(NetworkViewLogic)));
		scene.Add(Tagged("NetworkViewCamera", "NetworkViewCamera", typeof(Camera)));
		GameObject console = Tagged("ConsoleWindow", "Console", typeof(PhotonView), typeof(ConsoleWindow));
		ConsoleWindow consoleWindow = console.GetComponent<ConsoleWindow>();
		consoleWindow.fileSystem = new TextAsset("<FileSystem><Documents/></FileSystem>");
		consoleWindow.usernames = consoleWindow.passwords = new[] { "root" };
		consoleWindow.suspiciousMeter = new Material(Shader.Find("Unlit"));
		consoleWindow.ConsoleTextLabel = Tagged("ConsoleLabel", "consoleLabel", typeof(UILabel)).GetComponent<UILabel>();
		consoleWindow.ConsoleTextLabel.transform.parent = new GameObject("ConsoleText", typeof(UITextList)).transform;
		consoleWindow.ConsoleTextLabel.gameObject.SetActive(true);
		scene.Add(console);
		scene.Add(Inactive("NetworkViewLayout", typeof(PhotonView), typeof(NetworkViewLayout)));
		scene.Add(Tagged("AgentCamera", "AgentCamera", typeof(Camera), typeof(CrossHair), typeof(ZoomController), typeof(DepthOfFieldController), typeof(ForwardXZ), typeof(AgentCameraController), typeof(SpyTagCaster), typeof(CameraEnemyDetection)));
		scene.Add(Tagged("Hacker", "Hacker", typeof(PhotonView), typeof(UnlockProgressionManager), typeof(HackerController), typeof(HackerTagTool)));
		scene.Add(Tagged("PlayerControls", "PlayerControls", typeof(PlayerControls)));
		katya = Tagged("Katya", "Player", typeof(PhotonView), typeof(CharacterController), typeof(Animator), typeof(Joints), typeof(AgentInit), typeof(PlayerSaveLoadData),
			typeof(AgentLocomotionController), typeof(AgentAnimationController), typeof(PlayerHealth), typeof(Inventory), typeof(GadgetController), typeof(TrajectorySimulation),
			typeof(NavMeshAgent), typeof(NavMeshObstacle), typeof(AgentCoverController), typeof(AgentWeaponController), typeof(TakedownController), typeof(ArrestController), typeof(CharacterDataController));
		katya.layer = LayerMask.NameToLayer("Player");
		Rig(katya.transform);
		hud.SetActive(true);
		foreach (GameObject go in scene)
		{
			go.SetActive(true);
		}
		katya.SetActive(true);
	}

	/// <summary>A guard standing in front of the agent camera, as the AI spawner makes one.</summary>
	GameObject Guard(Vector3 position)
	{
		GameObject guard = Tagged("Guard", "AI", typeof(PhotonView), typeof(BoxCollider), typeof(CharacterController), typeof(Animator), typeof(NavMeshAgent), typeof(Joints), typeof(AIKnowledge), typeof(AIHealth),
			typeof(AIAnimationController), typeof(AILocomotionController), typeof(WaypointController), typeof(BehaviourController), typeof(MissionCtrlElements), typeof(SpyTagEnemy));
		guard.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
		guard.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		guard.layer = LayerMask.NameToLayer("AI");
		guard.transform.position = position;
		guard.GetComponent<AIKnowledge>().aiType = AIType.Enemy;
		guard.GetComponent<AIHealth>().bloodParticle = new GameObject("Blood");
		guard.GetComponent<AIHealth>().bloodParticleNonlethal = new GameObject("BloodNonlethal");
		Wire(guard.GetComponent<MissionCtrlElements>(), guard.transform);
		Rig(guard.transform);
		guard.SetActive(true);
		guard.GetComponent<Joints>().ReferenceJoints();
		guard.GetComponent<AIAnimationController>().ReferenceAnimator();
		MiscUtils.CallInits(guard);
		return guard;
	}

	/// <summary>What the level start does for the scene's interactable objects (MissionFlowManager.InitializeInteractableObjects).</summary>
	static void StartObjects()
	{
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("InteractableObject"))
		{
			foreach (InteractableObject io in go.GetComponents<InteractableObject>())
			{
				io.FirstStart();
			}
		}
	}

	/// <summary>An object with its interaction zone around it (the zone is the object's sibling in a frame).</summary>
	static T Zoned<T>(Vector3 position, float radius) where T : InteractableObject
	{
		GameObject frame = new GameObject(typeof(T).Name + "Frame");
		frame.transform.position = position;
		GameObject io = Tagged(typeof(T).Name, "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(T));
		io.transform.parent = frame.transform;
		io.transform.localPosition = Vector3.zero;
		var zone = new GameObject("Trigger", typeof(SphereCollider), typeof(InteractableObjectTrigger));
		zone.transform.parent = frame.transform;
		zone.transform.localPosition = Vector3.zero;
		zone.GetComponent<SphereCollider>().isTrigger = true;
		zone.GetComponent<SphereCollider>().radius = radius;
		return io.GetComponent<T>();
	}

	/// <summary>A door in its frame a step in front of Katya, with its interaction zone.</summary>
	DoorManager Door(bool locked = false)
	{
		DoorManager door = Zoned<DoorManager>(new Vector3(0f, 0f, 1.5f), 4f);
		door.LockedProb = locked ? 100f : 0f;
		door.strength = DoorManager.Strength.Easy;
		door.gameObject.SetActive(true);
		return door;
	}

	/// <summary>An item lying a step in front of Katya, with its pickup zone.</summary>
	static T Pickup<T>(Vector3 position) where T : PickableIObject
	{
		T item = Zoned<T>(position, 3f);
		item.gameObject.SetActive(true);
		return item;
	}

	/// <summary>A thrown grenade as its network prefab holds it.</summary>
	static void GrenadePrefab(GadgetType type)
	{
		GameObject grenade = Inactive(type.ToString(), typeof(PhotonView), typeof(SphereCollider), typeof(Rigidbody), typeof(GrenadeExplosion));
		GrenadeExplosion explosion = grenade.GetComponent<GrenadeExplosion>();
		explosion.renderers = new GameObject("Model");
		explosion.renderers.transform.parent = grenade.transform;
		explosion.startAfterSec = 1f;
		explosion.particleEffectPath = "Effects/Explosion";
		PlayerLoop.RegisterAsset(explosion.particleEffectPath, new GameObject("Explosion"));
		grenade.GetComponent<Rigidbody>().isKinematic = true;
		PlayerLoop.RegisterAsset(PlayerGadget.GetPrefabString(type), grenade);
		grenade.SetActive(true);
	}

	/// <summary>The message the agent HUD shows for what the player cannot do.</summary>
	static string HudMessage()
	{
		return AgentHUDManager.instance.FuckUpMessages.fuckUpMessagesView.GetComponent<UILabel>().text;
	}

	/// <summary>
	/// A mission started with a profile: the start save written and the objectives set up (as the
	/// level start does), a short done screen, and the loading screen prefab a reload shows.
	/// </summary>
	void SavedMission()
	{
		ProfileManager.CreateNewCurrentProfile("Tester");
		GameObject screen = Hud("LoadingScreen", "LoadingScreen", typeof(LoadingScreenManager));
		PlayerLoop.RegisterAsset("LoadingScreen/LoadingScreen", screen);
		screen.SetActive(true);
		Field();
		MissionObjectiveManager.instance.respawnIfDead = true;
		MissionObjectiveManager.instance.InitObjectivesManager();
		SaveManager.instance.SaveMissionData(true);
		MissionDoneScreenManager.instance.timeToType = 0.2f;
		MissionDoneScreenManager.instance.timeOnScreen = 0.2f;
	}

	/// <summary>Brings the guard into the agent's aim, sends it away again after the key.</summary>
	static void MarkInAim(GameObject guard)
	{
		guard.transform.position = new Vector3(0f, 0f, 10f);
		PlayerLoop.Run(2);
		PlayerLoop.PressKey(KeyCode.F);
		PlayerLoop.Run(2);
		guard.transform.position = new Vector3(50f, 0f, 50f);
		PlayerLoop.Run(2);
	}

	static void TypeCode(string code)
	{
		foreach (char digit in code)
		{
			GameObject.Find("Key" + digit).SendMessage("OnClick");
		}
		PlayerLoop.Run(100);
	}

	[Fact]
	public void J27_TapGadgetKey_ThrowsTheFlashbangAndBlindsTheGuard()
	{
		GrenadePrefab(GadgetType.GrenadeFlashbang);
		Field(GadgetType.GrenadeFlashbang);
		GameObject guard = Guard(new Vector3(0f, 0f, 5f));
		PlayerLoop.Run(3);
		Assert.Equal(GadgetType.GrenadeFlashbang, GadgetController.instance.CurrentGadget.gadgetType);

		PlayerLoop.PressKey(KeyCode.G);
		PlayerLoop.Run(3);
		Assert.Equal(0, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		Assert.NotNull(GadgetController.instance.thrownGadget);
		// The release point of the throw animation (an animation event).
		katya.SendMessage("ThrowGrenadeEvent");
		Assert.Null(GadgetController.instance.thrownGadget);
		PlayerLoop.Run(70);
		Assert.True(guard.GetComponent<AIHealth>().isStunned);
	}

	[Fact]
	public void J27_HoldGadgetKeyAims_TabCancels_ATapThrowsEvenWithoutTheAnimationEvent()
	{
		GrenadePrefab(GadgetType.GrenadeFlashbang);
		Field(GadgetType.GrenadeFlashbang);
		PlayerLoop.Run(3);
		PlayerLoop.HoldKey(KeyCode.G, true);
		PlayerLoop.Run(30);
		Assert.True(GadgetController.instance.aimingThrow);
		PlayerLoop.PressKey(KeyCode.Tab);
		PlayerLoop.Run(3);
		Assert.False(GadgetController.instance.aimingThrow);
		PlayerLoop.HoldKey(KeyCode.G, false);
		PlayerLoop.Run(3);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		Assert.Null(GameObject.Find("GrenadeFlashbang(Clone)"));

		PlayerLoop.PressKey(KeyCode.G);
		PlayerLoop.Run(3);
		GameObject grenade = GameObject.Find("GrenadeFlashbang(Clone)");
		Assert.Equal(katya.GetComponent<Joints>().rightHand, grenade.transform.parent);
		PlayerLoop.Run(180);
		Assert.Null(GadgetController.instance.thrownGadget);
		Assert.Null(grenade.transform.parent);
		Assert.False(grenade.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void J27_ItemKeys_SelectOnlyFilledSlots()
	{
		GrenadePrefab(GadgetType.GrenadeFlashbang);
		GrenadePrefab(GadgetType.GrenadeFragmentation);
		Field(GadgetType.GrenadeFlashbang, GadgetType.GrenadeFragmentation);
		PlayerLoop.Run(3);
		Assert.Equal(GadgetType.GrenadeFragmentation, GadgetController.instance.CurrentGadget.gadgetType);
		PlayerLoop.PressKey(KeyCode.Alpha3);
		PlayerLoop.Run(2);
		Assert.Equal(GadgetType.GrenadeFlashbang, GadgetController.instance.CurrentGadget.gadgetType);
		PlayerLoop.PressKey(KeyCode.Alpha5);
		PlayerLoop.Run(2);
		Assert.Equal(GadgetType.GrenadeFlashbang, GadgetController.instance.CurrentGadget.gadgetType);
		Assert.Equal("There is no gadget in that slot.", HudMessage());
	}

	[Fact]
	public void J28_PressInteractAtADoor_OpensIt()
	{
		Field();
		DoorManager door = Door();
		StartObjects();
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(60);
		Assert.Equal(DoorState.Opened, door.doorState);
		Assert.True(Quaternion.Angle(door.ClosedRotation, door.transform.rotation) > 10f);
	}

	[Fact]
	public void J28_LockedDoor_TapDoesNothingHoldPicksTheLockThenItOpens()
	{
		Field();
		DoorManager door = Door(true);
		StartObjects();
		PlayerLoop.Run(3);
		Assert.True(door.Locked);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(20);
		Assert.Equal(DoorState.Closed, door.doorState);
		Assert.False(LockPickingHUD.instance.IsVisible);

		PlayerLoop.HoldKey(KeyCode.E, true);
		PlayerLoop.Run(40);
		PlayerLoop.HoldKey(KeyCode.E, false);
		PlayerLoop.Run(2);
		Assert.True(LockPickingHUD.instance.IsVisible);
		Assert.Equal(DoorState.Closed, door.doorState);

		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(3);
		Assert.False(door.Locked);
		// The end of the charge animation (an animation event).
		katya.SendMessage("OnDoneCharging");
		PlayerLoop.Run(3);
		Assert.False(LockPickingHUD.instance.IsVisible);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(5);
		Assert.Equal(DoorState.Opened, door.doorState);
	}

	[Fact]
	public void J28_KeypadCode_WrongIsRefusedRightUnlocksTheSecurityDoor()
	{
		Field();
		DoorSecurity door = Zoned<DoorSecurity>(new Vector3(0f, 0f, 8f), 2f);
		door.tag = "Vault";
		door.gameObject.SetActive(true);
		SecurityKeyPad keypad = Zoned<SecurityKeyPad>(new Vector3(1f, 1f, 0.5f), 3f);
		keypad.eventTag = "Vault";
		keypad.keypadCode = "1234";
		keypad.gameObject.SetActive(true);
		StartObjects();
		PlayerLoop.Run(3);

		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(KeyPadNumHUDHandler.instance.IsVisible);
		TypeCode("1111");
		Assert.True(KeyPadNumHUDHandler.instance.IsVisible);
		Assert.Equal(DoorSecurityState.Locked, door.currentDoorSecurityState);
		TypeCode("1234");
		Assert.False(KeyPadNumHUDHandler.instance.IsVisible);
		Assert.Equal(DoorSecurityState.Unlocked, door.currentDoorSecurityState);

		katya.transform.position = new Vector3(0f, 0f, 7.5f);
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.Equal(DoorState.Opened, door.doorState);
	}

	[Fact]
	public void J29_PickUpAGrenade_PutsItInTheHotbar()
	{
		GrenadePrefab(GadgetType.GrenadeFlashbang);
		Field();
		FlashbangGrenadePickableIObject grenade = Pickup<FlashbangGrenadePickableIObject>(new Vector3(0f, 0.2f, 1f));
		StartObjects();
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(grenade == null);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		Assert.Equal(GadgetType.GrenadeFlashbang, HotbarManager.instance.slot2Hotbar.GadgetType);
		Assert.Equal(GadgetType.GrenadeFlashbang, GadgetController.instance.CurrentGadget.gadgetType);
	}

	[Fact]
	public void J29_HealthKit_TakenOnlyWhenHurt()
	{
		Field();
		HealthPickableIObject kit = Pickup<HealthPickableIObject>(new Vector3(0f, 0.2f, 1f));
		StartObjects();
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(kit != null);
		Assert.Equal("You are already at full health.", HudMessage());

		katya.GetComponent<PlayerHealth>().health = 40f;
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(kit == null);
		Assert.Equal(100f, katya.GetComponent<PlayerHealth>().health);
	}

	[Fact]
	public void J29_GrenadeWithFullInventory_SwapsItForTheSelectedGadget()
	{
		GrenadePrefab(GadgetType.GrenadeFlashbang);
		GrenadePrefab(GadgetType.GrenadeFragmentation);
		GadgetType frag = GadgetType.GrenadeFragmentation;
		Field(frag, frag, frag, frag, frag, frag);
		FlashbangGrenadePickableIObject flashbang = Pickup<FlashbangGrenadePickableIObject>(new Vector3(0f, 0.2f, 1f));
		StartObjects();
		PlayerLoop.Run(3);
		Assert.Equal(6, Inventory.instance.GetAmountGadget(frag));
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(flashbang == null);
		Assert.Equal(5, Inventory.instance.GetAmountGadget(frag));
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		GameObject dropped = GameObject.Find("GrenadeFragmentation(Clone)");
		Assert.NotNull(dropped);
		Assert.Equal(new Vector3(0f, 0.2f, 1f), dropped.transform.position);
	}

	[Fact]
	public void J30_MarkEnemy_TagsItOnTheMap()
	{
		Field();
		GameObject guard = Guard(new Vector3(0f, 0f, 10f));
		PlayerLoop.Run(2);
		PlayerLoop.PressKey(KeyCode.F);
		PlayerLoop.Run(2);
		Assert.Contains(guard.GetComponent<AIKnowledge>(), HackerTagTool.instance.TaggedAis);
		Assert.True(guard.GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf);
	}

	[Fact]
	public void J30_FourthTagDropsTheFirst_MarkingAgainUntags_UnconsciousCannotBeTagged()
	{
		Field();
		var guards = new GameObject[5];
		for (int i = 0; i < guards.Length; i++)
		{
			guards[i] = Guard(new Vector3(50f, 0f, 50f));
		}
		for (int i = 0; i < 4; i++)
		{
			MarkInAim(guards[i]);
		}
		Assert.Equal(new[] { guards[1], guards[2], guards[3] }, HackerTagTool.instance.TaggedAis.ConvertAll(ai => ai.gameObject));
		Assert.False(guards[0].GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf);

		MarkInAim(guards[3]);
		Assert.DoesNotContain(guards[3].GetComponent<AIKnowledge>(), HackerTagTool.instance.TaggedAis);
		Assert.False(guards[3].GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf);

		guards[4].GetComponent<AIHealth>().SetConsciousness(false);
		MarkInAim(guards[4]);
		Assert.DoesNotContain(guards[4].GetComponent<AIKnowledge>(), HackerTagTool.instance.TaggedAis);
		Assert.Equal(2, HackerTagTool.instance.TaggedAis.Count);
	}

	[Fact]
	public void J31_KatyaFallsToHerDeath_LevelReloadsFromTheMissionStart()
	{
		SavedMission();
		Active("DeathFromBelow", typeof(DeathFromBelow));
		PlayerLoop.Run(2);

		katya.transform.position = new Vector3(0f, -101f, 0f);
		PlayerLoop.Run(2);
		Assert.False(katya.GetComponent<PlayerHealth>().IsConscious());
		Assert.True(MissionDoneScreenManager.instance.screen.activeSelf);
		PlayerLoop.Run(20);
		Assert.Equal("Katya was killed", MissionDoneScreenManager.instance.label.text);
		Assert.Equal(1, loads);
		PlayerLoop.Run(180);
		Assert.Equal(2, loads);
		Assert.Equal(SaveManager.GameLoading.MissionStartData, MissionFlowManager.LoadingType);
	}

	[Fact]
	public void J31_Damage_BulletsScaleWithDifficultyAndArmour_AirfoilToTheHeadAndFallsHurt()
	{
		Field();
		PlayerHealth health = katya.GetComponent<PlayerHealth>();
		health.bloodParticle = new GameObject("Blood");
		health.bloodParticleNonlethal = new GameObject("BloodNonlethal");
		Joints joints = katya.GetComponent<Joints>();
		joints.head.tag = "Head";
		PlayerLoop.Run(2);

		// Ball rounds of an SG551 (40) on Normal (x0.5) through the covert outfit's armour (x0.75).
		health.BulletDamage(WeaponType.SG551, AmmunitionType.Ball, Vector3.forward, joints.chest, joints.chest.position, null);
		Assert.Equal(85f, health.health);
		health.BulletDamage(WeaponType.SG551, AmmunitionType.Airfoil, Vector3.forward, joints.chest, joints.chest.position, null);
		Assert.Equal(84f, health.health);
		health.FallDamage(10f, false);
		Assert.Equal(34f, health.health);
		Assert.True(health.IsConscious());
		health.BulletDamage(WeaponType.SG551, AmmunitionType.Airfoil, Vector3.forward, joints.head, joints.head.position, null);
		Assert.Equal(0f, health.health);
		Assert.False(health.IsConscious());
		Assert.True(health.IsRagdoll);
	}

	[Fact]
	public void J31_ArrestedAfterACheckpoint_ReloadsFromTheCheckpoint()
	{
		SavedMission();
		SaveManager.instance.SaveMissionData(new Vector3(3f, 0f, 3f), Quaternion.identity);
		GameObject guard = Guard(new Vector3(0f, 0f, 3f));
		PlayerLoop.Run(2);

		katya.GetComponent<ArrestController>().StartArrest(guard);
		PlayerLoop.Run(2);
		Assert.True(MissionDoneScreenManager.instance.screen.activeSelf);
		PlayerLoop.Run(20);
		Assert.Equal("Katya was arrested", MissionDoneScreenManager.instance.label.text);
		PlayerLoop.Run(180);
		Assert.Equal(2, loads);
		Assert.Equal(SaveManager.GameLoading.MissionProgressData, MissionFlowManager.LoadingType);
	}
}
