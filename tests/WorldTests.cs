using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// D: the agent in the field: gadgets, world objects, pickups, tags, damage and respawn. Each test
/// plays a solo challenge map through the start's loader; the level content of its job (a floor,
/// a door, a pickup, a guard) is the test's.
/// </summary>
public partial class WorldTests : GameTest
{
	const string Level = "CM_Corporate";

	GameObject katya;
	// How often the level was loaded.
	int loads;


	/// <summary>An inspector value the component keeps private ([SerializeField]).</summary>
	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}

	/// <summary>
	/// The one T of the scene being built: its objects are not awake yet, so the usual searches do
	/// not find them.
	/// </summary>
	internal static T InScene<T>() where T : Component
	{
		return Resources.FindObjectsOfTypeAll<T>()[0];
	}

	/// <summary>
	/// A solo game of the challenge map with Katya in it, the level's content built as it loads: a
	/// floor under her spawn point, the gadgets the level starts her with in its hotbar slots
	/// (Inventory.Init counts them on a fresh start), and the job's own content. Runs until she has
	/// landed.
	/// </summary>
	GameObject Field(Action content, params GadgetType[] loadout)
	{
		return Field(Level, content, loadout);
	}

	/// <summary>The same in the given level.</summary>
	GameObject Field(string level, Action content, params GadgetType[] loadout)
	{
		Solo(level, () =>
		{
			loads++;
			Wall(new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f)).name = "Floor";
			HotbarManager hotbar = InScene<HotbarManager>();
			HotbarSlot[] slots = { hotbar.slot2Hotbar, hotbar.slot3Hotbar, hotbar.slot4Hotbar, hotbar.slot5Hotbar, hotbar.slot6Hotbar, hotbar.slot7Hotbar };
			for (int i = 0; i < loadout.Length; i++)
			{
				slots[i].GadgetType = loadout[i];
			}
			if (content != null)
			{
				content();
			}
		});
		katya = GameInfoHelper.GetMyAvatar();
		RunUntil(() => katya.GetComponent<CharacterController>().isGrounded, 100);
		return katya;
	}

	GameObject Field(params GadgetType[] loadout)
	{
		return Field(null, loadout);
	}

	static GameObject Tagged(string name, string tag, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		go.tag = tag;
		return go;
	}

	/// <summary>A friendly civilian of the level, as his spawner brings him in.</summary>
	static GameObject Friend(Vector3 position)
	{
		AISpawnerCivilian spawner = Spawner<AISpawnerCivilian>(position);
		spawner.civType = AICivilianType.Friendly;
		GameObject friend = spawner.Spawn();
		spawner.Init();
		return friend;
	}

	/// <summary>A guard of the level, a mercenary, as his spawner brings him in.</summary>
	static GameObject Guard(Vector3 position)
	{
		AISpawnerMercenaryFrench spawner = Spawner<AISpawnerMercenaryFrench>(position);
		spawner.bindName = "Mercenary";
		GameObject guard = spawner.Spawn();
		spawner.Init();
		return guard;
	}

	/// <summary>An object with its interaction zone around it (the zone is the object's sibling in a frame).</summary>
	internal static T Zoned<T>(Vector3 position, float radius) where T : InteractableObject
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

	/// <summary>An item lying in the level, with its pickup zone as the start's pick-ups have it.</summary>
	static T Pickup<T>(Vector3 position) where T : PickableIObject
	{
		GameObject item = Tagged(typeof(T).Name, "InteractableObject", typeof(PhotonView), typeof(BoxCollider), typeof(T));
		item.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.2f);
		Program.PickupZone(item);
		item.transform.position = position;
		item.SetActive(true);
		return item.GetComponent<T>();
	}

	/// <summary>A flashbang lying in the level, as its spawner places it at the level's start.</summary>
	static void FlashbangLying(Vector3 position)
	{
		GameObject go = Inactive("GadgetSpawner", typeof(GadgetSpawner));
		go.transform.position = position;
		go.GetComponent<GadgetSpawner>().gadgetType = GadgetType.GrenadeFlashbang;
		go.SetActive(true);
	}

	/// <summary>Katya walks up to the point, facing it, a step each frame, and stops half a metre short of it.</summary>
	void WalkUp(Vector3 point)
	{
		point.y = katya.transform.position.y;
		katya.transform.rotation = Quaternion.LookRotation(point - katya.transform.position);
		for (int i = 0; i < 600 && Vector3.Distance(katya.transform.position, point) > 0.5f; i++)
		{
			katya.GetComponent<CharacterController>().Move((point - katya.transform.position).normalized * 0.05f);
			PlayerLoop.RunFrame();
		}
		PlayerLoop.Run(2);
	}

	/// <summary>The prompt the agent HUD shows for what she can do.</summary>
	static string Prompt()
	{
		return PromptManager.instance.promptLabel.text;
	}

	/// <summary>The message the agent HUD shows for what the player cannot do.</summary>
	static string HudMessage()
	{
		return AgentHUDManager.instance.FuckUpMessages.fuckUpMessagesView.GetComponent<UILabel>().text;
	}

	/// <summary>
	/// The level with its objective manager set, as authored, to restart it when Katya dies.
	/// </summary>
	void RespawningField(Action content = null)
	{
		Field(() =>
		{
			InScene<MissionObjectiveManager>().respawnIfDead = true;
			if (content != null)
			{
				content();
			}
		});
	}

	/// <summary>The point on the ground the given distance ahead, in the line of the agent camera's aim.</summary>
	static Vector3 InAim(float distance)
	{
		Transform aim = GameInfoHelper.GetAgentCamera().transform;
		return new Vector3(aim.position.x, 0f, aim.position.z + distance);
	}

	/// <summary>Brings the guard into the agent's aim, sends it away again after the key.</summary>
	static void MarkInAim(GameObject guard)
	{
		guard.transform.position = InAim(10f);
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
		NoExceptions();
	}

	[Fact]
	public void J27_HoldGadgetKeyAims_TabCancels_ATapThrowsEvenWithoutTheAnimationEvent()
	{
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
		NoExceptions();
	}

	[Fact]
	public void J27_ItemKeys_SelectOnlyFilledSlots()
	{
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
		NoExceptions();
	}

	[Fact]
	public void J28_PressInteractAtADoor_OpensIt()
	{
		DoorManager door = null;
		Field(() => door = Door());
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(60);
		Assert.Equal(DoorState.Opened, door.doorState);
		Assert.True(Quaternion.Angle(door.ClosedRotation, door.transform.rotation) > 10f);
		NoExceptions();
	}

	[Fact]
	public void J28_DoorSwungTheNegativeWay_ClosesAndOpensAgain()
	{
		DoorManager door = null;
		Field(() =>
		{
			door = Door();
			door.rotationAngle = -90;
			door.rotationSpeed = 120f;
		});
		PlayerLoop.Run(3);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(90);
		Assert.Equal(DoorState.Opened, door.doorState);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(90);
		Assert.Equal(DoorState.Closed, door.doorState);
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(5);
		Assert.Equal(DoorState.Opened, door.doorState);
		NoExceptions();
	}

	[Fact]
	public void J28_LockedDoor_TapDoesNothingHoldPicksTheLockThenItOpens()
	{
		DoorManager door = null;
		Field(() => door = Door(true));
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
		NoExceptions();
	}

	[Fact]
	public void J28_KeypadCode_WrongIsRefusedRightUnlocksTheSecurityDoor()
	{
		DoorSecurity door = null;
		Field(() =>
		{
			door = Zoned<DoorSecurity>(new Vector3(0f, 0f, 8f), 2f);
			door.tag = "Vault";
			door.gameObject.SetActive(true);
			SecurityKeyPad keypad = Zoned<SecurityKeyPad>(new Vector3(1f, 1f, 0.5f), 3f);
			keypad.eventTag = "Vault";
			keypad.keypadCode = "1234";
			keypad.gameObject.SetActive(true);
		});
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
		NoExceptions();
	}

	[Fact]
	public void J29_PickUpAGrenade_PutsItInTheHotbar()
	{
		Field(() => FlashbangLying(new Vector3(0f, 0.2f, 4f)));
		FlashbangGrenadePickableIObject grenade = UnityEngine.Object.FindObjectOfType<FlashbangGrenadePickableIObject>();
		WalkUp(grenade.transform.position);
		Assert.Equal("Pick up flashbang grenade", Prompt());
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(grenade == null);
		Assert.Equal(1, Inventory.instance.GetAmountGadget(GadgetType.GrenadeFlashbang));
		Assert.Equal(GadgetType.GrenadeFlashbang, HotbarManager.instance.slot2Hotbar.GadgetType);
		Assert.Equal(GadgetType.GrenadeFlashbang, GadgetController.instance.CurrentGadget.gadgetType);
		NoExceptions();
	}

	[Fact]
	public void J29_HealthKit_TakenOnlyWhenHurt()
	{
		// The medkit a dead drop brings, walked up to at a slant.
		Field();
		DeadDropLogic.SpawnHealth(new Vector3(3f, 0f, 3f));
		HealthPickableIObject kit = UnityEngine.Object.FindObjectOfType<HealthPickableIObject>();
		WalkUp(kit.transform.position);
		Assert.Equal("Pick up health kit", Prompt());
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(kit != null);
		Assert.Equal("You are already at full health.", HudMessage());

		katya.GetComponent<PlayerHealth>().health = 40f;
		PlayerLoop.PressKey(KeyCode.E);
		PlayerLoop.Run(3);
		Assert.True(kit == null);
		Assert.Equal(100f, katya.GetComponent<PlayerHealth>().health);
		NoExceptions();
	}

	[Fact]
	public void J29_GrenadeWithFullInventory_SwapsItForTheSelectedGadget()
	{
		GadgetType frag = GadgetType.GrenadeFragmentation;
		Field(() => FlashbangLying(new Vector3(0f, 0.2f, 1f)), frag, frag, frag, frag, frag, frag);
		FlashbangGrenadePickableIObject flashbang = UnityEngine.Object.FindObjectOfType<FlashbangGrenadePickableIObject>();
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
		NoExceptions();
	}

	[Fact]
	public void J30_MarkEnemy_TagsItOnTheMap()
	{
		Field();
		GameObject guard = Guard(InAim(10f));
		PlayerLoop.Run(2);
		PlayerLoop.PressKey(KeyCode.F);
		PlayerLoop.Run(2);
		Assert.Contains(guard.GetComponent<AIKnowledge>(), HackerTagTool.instance.TaggedAis);
		Assert.True(guard.GetComponent<MissionCtrlElements>().missionCtrlTagMarker.activeSelf);
		NoExceptions();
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
		NoExceptions();
	}

	[Fact]
	public void J31_KatyaFallsToHerDeath_LevelReloadsFromTheMissionStart()
	{
		RespawningField();
		PlayerLoop.Run(2);

		katya.transform.position = new Vector3(0f, -101f, 0f);
		PlayerLoop.Run(2);
		Assert.False(katya.GetComponent<PlayerHealth>().IsConscious());
		Assert.True(MissionDoneScreenManager.instance.screen.activeSelf);
		PlayerLoop.Run(150);
		Assert.Equal("Katya was killed", MissionDoneScreenManager.instance.label.text);
		Assert.Equal(1, loads);
		RunUntil(() => loads == 2, 400);
		Assert.Equal(SaveManager.GameLoading.MissionStartData, MissionFlowManager.LoadingType);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		GameObject again = GameInfoHelper.GetMyAvatar();
		Assert.True(again.GetComponent<PlayerHealth>().IsConscious());
		Assert.Equal(0f, again.transform.position.x);
		Assert.Equal(0f, again.transform.position.z);
		NoExceptions();
	}

	[Fact]
	public void J31_Damage_BulletsScaleWithDifficultyAndArmour_AirfoilToTheHeadAndFallsHurt()
	{
		Field();
		PlayerHealth health = katya.GetComponent<PlayerHealth>();
		Joints joints = katya.GetComponent<Joints>();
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
		NoExceptions();
	}

	[Fact]
	public void J31_ArrestedAfterACheckpoint_ReloadsFromTheCheckpoint()
	{
		// A story level (a challenge map always restarts from its start): the finale, with its two
		// ways in, their doors and their transitions, which its script looks up.
		Field("Mission10_Russia", () =>
		{
			foreach (string entrance in new[] { "MainEntrance", "SecretEntrance" })
			{
				DoorSecurity door = Zoned<DoorSecurity>(new Vector3(entrance == "MainEntrance" ? -5f : 5f, 0f, 20f), 2f);
				door.tag = entrance == "MainEntrance" ? "MainEntranceDoor" : "DoorSecretEntrance";
				door.gameObject.SetActive(true);
				LevelTransitionIObject transition = Zoned<LevelTransitionIObject>(door.transform.position + new Vector3(0f, 0f, 1f), 2f);
				transition.tag = "LevelTransition" + entrance;
				transition.gameObject.AddComponent<LevelSelector>().options = new[] { "Mission10_EchoHotel" };
				transition.gameObject.SetActive(true);
			}
			GameObject checkpoint = Tagged("Checkpoint", "Checkpoint", typeof(BoxCollider), typeof(CheckPoint));
			checkpoint.transform.position = new Vector3(3f, 0.5f, 3f);
			checkpoint.GetComponent<BoxCollider>().isTrigger = true;
			checkpoint.SetActive(true);
		});
		katya.transform.position = new Vector3(3f, 0f, 3f);
		PlayerLoop.Run(3);
		katya.transform.position = Vector3.zero;
		GameObject guard = Guard(new Vector3(0f, 0f, 3f));
		PlayerLoop.Run(2);

		katya.GetComponent<ArrestController>().StartArrest(guard);
		PlayerLoop.Run(2);
		Assert.True(MissionDoneScreenManager.instance.screen.activeSelf);
		PlayerLoop.Run(150);
		Assert.Equal("Katya was arrested", MissionDoneScreenManager.instance.label.text);
		RunUntil(() => loads == 2, 400);
		Assert.Equal(SaveManager.GameLoading.MissionProgressData, MissionFlowManager.LoadingType);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		GameObject again = GameInfoHelper.GetMyAvatar();
		Assert.Equal(3f, again.transform.position.x, 1);
		Assert.Equal(3f, again.transform.position.z, 1);
		NoExceptions();
	}
}
