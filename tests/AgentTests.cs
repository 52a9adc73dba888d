using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>D: the agent in the field: move, cover, climb, takedown, weapons.</summary>
public class AgentTests : GameTest, IDisposable
{
	StringWriter errors;
	TextWriter oldError;

	GameObject player;

	public AgentTests()
	{
		oldError = Console.Error;
		errors = new StringWriter();
		Console.SetError(errors);
	}

	void IDisposable.Dispose()
	{
		Console.SetError(oldError);
		Dispose();
	}

	static GameObject Hud(string name, params Type[] components)
	{
		GameObject go = Inactive(name, components);
		foreach (Type type in components)
		{
			Wire(go.GetComponent(type), go.transform, 2);
		}
		return go;
	}

	static GameObject Tagged(string tag, params Type[] components)
	{
		GameObject go = Inactive(tag, components);
		go.tag = tag;
		return go;
	}

	static readonly string[] bones =
	{
		"skin_jt_m_spine02", "skin_jt_m_spine03", "skin_jt_m_spine04", "skin_jt_m_spine05", "skin_jt_m_spine06",
		"skin_jt_r_shoulder01", "skin_jt_l_shoulder01", "skin_jt_r_elbow01", "skin_jt_l_elbow01", "skin_jt_r_hand01", "skin_jt_l_hand01",
		"skin_jt_r_index02", "skin_jt_r_secWpn01", "skin_jt_r_thigh01", "skin_jt_l_thigh01", "skin_jt_r_knee_a01", "skin_jt_l_knee_a01",
		"skin_jt_r_foot01", "skin_jt_l_foot01"
	};

	/// <summary>A character's rig: the hip one metre up, the other bones under it.</summary>
	static void Rig(GameObject character)
	{
		var hip = new GameObject("skin_jt_m_spine01").transform;
		hip.parent = character.transform;
		hip.localPosition = Vector3.up;
		hip.localRotation = Quaternion.Euler(90f, 0f, 0f);
		foreach (string bone in bones)
		{
			var t = new GameObject(bone).transform;
			t.parent = hip;
			t.localPosition = Vector3.up * 0.3f;
		}
	}

	/// <summary>
	/// A solo mission with Katya: the managers the field scripts find, the agent HUD,
	/// the agent camera and the avatar, initialised as AgentInit.InitAgent does.
	/// </summary>
	GameObject Scene()
	{
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.gameMode = GameMode.Single;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
		GameInfo.MCGameView = MCView.Normal;
		GameInfo.IsLoadingFromKBE = false;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		MissionFlowManager.gameHasStarted = true;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);

		Application.LoadLevel("Mission02_London");
		PlayerLoop.RunFrame();
		var all = new List<GameObject>();
		all.Add(Inactive("AudioManager", typeof(AudioManager), typeof(AudioBusManager)));
		all.Add(Tagged("MissionControllerCamera", typeof(Camera), typeof(OptionsCamera)));
		all.Add(Inactive("SetupDefaultKeys", typeof(SetupDefaultKeys)));
		all.Add(LocalizationObject());
		all.Add(Tagged("InfoLevel", typeof(PhotonView), typeof(InfoLevel), typeof(CheatManager), typeof(CC_ChannelMixer), typeof(CC_Levels), typeof(Tonemapping), typeof(GlobalFog)));
		all.Add(Inactive("GameOptions", typeof(GameOptions)));
		all.Add(Tagged("AIDespawner"));
		GameObject aiManager = Tagged("AIManager", typeof(PhotonView), typeof(HeatMapGenerator), typeof(HeatMapManager), typeof(AICoordinator));
		aiManager.GetComponent<HeatMapGenerator>().size = new Vector2(24f, 24f);
		aiManager.GetComponent<HeatMapGenerator>().cellSize = 4f;
		all.Add(aiManager);
		GameObject objectives = Inactive("MissionObjectiveManager", typeof(PhotonView), typeof(MissionObjectiveManager));
		objectives.GetComponent<MissionObjectiveManager>().missionEvaluationHUD = Inactive("EvaluationHUD", typeof(PhotonView), typeof(MissionEvaluationManager));
		all.Add(objectives);
		all.Add(Inactive("ConversationHandler", typeof(PhotonView), typeof(ConversationHandler)));
		all.Add(Inactive("GameParametersReader", typeof(GameParametersReader)));
		all.Add(Inactive("Managers", typeof(PhotonView), typeof(FootprintManager), typeof(TrajectorySimulation)));
		all.Add(Hud("Prompts", typeof(PromptManager)));
		GameObject decals = Tagged("DecalManager", typeof(BloodSplatterDecalManager));
		GameObject decalsPrefab = Inactive("Decals", typeof(Edelweiss.DecalSystem.DS_Decals));
		PlayerLoop.RegisterAsset("Decals", decalsPrefab);
		decalsPrefab.SetActive(true);
		decals.GetComponent<BloodSplatterDecalManager>().bloodSplatterDecalsPrefab = decalsPrefab;
		all.Add(decals);

		GameObject hud = Hud("AgentHUD", typeof(HotbarManager), typeof(AgentHUDManager), typeof(FuckUpMessagesController));
		hud.tag = "AgentHUDElements";
		new GameObject("HUDCamera", typeof(Camera)).transform.parent = hud.transform;
		var messages = hud.GetComponent<FuckUpMessagesController>();
		messages.fuckUpMessagesView = new GameObject("Messages", typeof(FuckUpMessagesViewSpy)).GetComponent<FuckUpMessagesViewSpy>();
		messages.fuckUpMessagesView.transform.parent = hud.transform;
		typeof(AgentHUDManager).GetField("fuckUpMessages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hud.GetComponent<AgentHUDManager>(), messages);
		all.Add(hud);
		all.Add(Tagged("PlayerControls", typeof(PlayerControls)));
		GameObject conversationHud = Hud("ConversationHUD", typeof(ConversationHUDManager));
		Wire(conversationHud.GetComponent<ConversationHUDManager>().OptionsWheelGameobj.AddComponent<OptionsWheelController>(), conversationHud.transform, 1);
		all.Add(conversationHud);
		GameObject pcLogin = Hud("PCLoginHUD", typeof(PCLoginHUD));
		pcLogin.GetComponent<PCLoginHUD>().emailManager.inbox.AddComponent<UITable>();
		all.Add(pcLogin);
		all.Add(Hud("LockPickingHUD", typeof(LockPickingHUD)));
		all.Add(Hud("KeyPadHUD", typeof(KeyPadNumHUDHandler)));
		all.Add(Hud("LevelTransitionPopup", typeof(LevelTransitionAgentPopup)));
		all.Add(Hud("ReadablePopUp", typeof(ReadableIObjectPopUp)));
		all.Add(Hud("AgentChat", typeof(AgentTextChatManager)));
		all.Add(Hud("ObjectivesHUD", typeof(ObjectiveMessageScreen)));
		GameObject hackingTools = Tagged("HackingTools");
		new GameObject("EmailClient", typeof(EmailClientReferences)).transform.parent = hackingTools.transform;
		hackingTools.transform.GetChild(0).gameObject.SetActive(false);
		all.Add(hackingTools);
		all.Add(Inactive("NetworkViewLogic", typeof(NetworkViewLogic)));
		all.Add(Tagged("AgentCamera", typeof(Camera), typeof(OptionsCamera), typeof(AgentCameraController), typeof(ZoomController),
			typeof(ForwardXZ), typeof(CrossHair), typeof(DepthOfFieldController)));

		player = Tagged("Player", typeof(PhotonView), typeof(CharacterController), typeof(Animator), typeof(Joints),
			typeof(AgentInit), typeof(PlayerHealth), typeof(ArrestController), typeof(AgentPromptController),
			typeof(AgentAnimationController), typeof(AgentLocomotionController), typeof(AgentCoverController),
			typeof(AgentWeaponController), typeof(Inventory), typeof(ClimbController), typeof(TakedownController),
			typeof(GadgetController), typeof(FallingController), typeof(NavMeshAgent), typeof(NavMeshObstacle));
		player.layer = LayerMask.NameToLayer("Player");
		player.GetComponent<NavMeshAgent>().enabled = false;
		var capsule = player.GetComponent<CharacterController>();
		capsule.center = new Vector3(0f, 0.9f, 0f);
		capsule.height = 1.8f;
		capsule.radius = 0.4f;
		Rig(player);
		all.Add(player);
		foreach (GameObject go in all)
		{
			go.SetActive(true);
		}
		player.GetComponent<PhotonView>().RPC("SpawnSetupRPC", PhotonTargets.AllBuffered);
		MiscUtils.CallInits(player);
		AgentInit.CameraInitFunctions();
		PlayerControls.instance.Init();
		PlayerLoop.Run(3);
		return player;
	}

	AgentLocomotionController Locomotion
	{
		get { return player.GetComponent<AgentLocomotionController>(); }
	}

	Animator PlayerAnimator
	{
		get { return player.GetComponent<Animator>(); }
	}

	string Message
	{
		get { return AgentHUDManager.instance.FuckUpMessages.fuckUpMessagesView.GetComponent<UILabel>().text; }
	}

	static GameObject Box(string name, Vector3 center, Vector3 size, string layer = "Default")
	{
		GameObject go = Active(name, typeof(BoxCollider));
		go.transform.position = center;
		go.GetComponent<BoxCollider>().size = size;
		go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	AgentCoverController Cover
	{
		get { return player.GetComponent<AgentCoverController>(); }
	}

	string Prompt
	{
		get { return PromptManager.instance.promptLabel.gameObject.activeSelf ? PromptManager.instance.promptLabel.text : ""; }
	}

	TakedownController Takedown
	{
		get { return player.GetComponent<TakedownController>(); }
	}

	AgentWeaponController Weapons
	{
		get { return player.GetComponent<AgentWeaponController>(); }
	}

	/// <summary>The animation event of that name, which the agent's animator sends to her scripts.</summary>
	void AnimationEvent(string name, object argument = null)
	{
		if (argument == null)
		{
			player.SendMessage(name);
		}
		else
		{
			player.SendMessage(name, argument);
		}
		PlayerLoop.RunFrame();
	}

	[Fact]
	public void J22_MoveKeysAndMouse_DriveAnimatorAndCamera()
	{
		Scene();
		PlayerLoop.HoldKey(KeyCode.W, true);
		PlayerLoop.Run(30);
		Assert.InRange(Locomotion.speed, 0.95f, 1.01f);
		Assert.InRange(PlayerAnimator.GetFloat("Speed"), 0.95f, 1.01f);
		Assert.Equal((int)PlayerModeMode.Walk, PlayerAnimator.GetInteger("MoveMode"));
		PlayerLoop.HoldKey(KeyCode.W, false);
		PlayerLoop.HoldKey(KeyCode.D, true);
		PlayerLoop.Run(30);
		Assert.InRange(Locomotion.direction, 89f, 91f);

		Transform camera = AgentCameraController.instance.transform;
		PlayerLoop.HoldKey(KeyCode.D, false);
		PlayerLoop.SetAxis("Mouse X", 3f);
		PlayerLoop.Run(10);
		Assert.InRange(camera.eulerAngles.y, 29f, 31f);
		PlayerLoop.SetAxis("Mouse X", 0f);
		Assert.Equal(LeftRight.Right, AgentCameraController.instance.currentCameraMode.shoulder);
		PlayerLoop.PressKey(KeyCode.V);
		PlayerLoop.Run(2);
		Assert.Equal(LeftRight.Left, AgentCameraController.instance.currentCameraMode.shoulder);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J22_CrouchKey_TogglesCrouch_NotUpUnderLowCeiling()
	{
		Scene();
		var capsule = player.GetComponent<CharacterController>();
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Assert.True(Locomotion.isCrouching);
		Assert.Equal(AgentLocomotionController.crouchCCHeight, capsule.height);
		Assert.True(PlayerAnimator.GetBool("IsCrouching"));
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Assert.False(Locomotion.isCrouching);
		Assert.Equal(1.8f, capsule.height);

		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Box("Ceiling", new Vector3(0f, 1.5f, 0f), new Vector3(4f, 0.2f, 4f));
		PlayerLoop.PressKey(KeyCode.C);
		PlayerLoop.Run(2);
		Assert.True(Locomotion.isCrouching);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J22_HoldShift_SprintsForSixSecondsThenRecovers()
	{
		Scene();
		PlayerLoop.HoldKey(KeyCode.W, true);
		PlayerLoop.HoldKey(KeyCode.LeftShift, true);
		PlayerLoop.Run(10);
		Assert.False(Locomotion.isSprinting);
		PlayerLoop.Run(10);
		Assert.True(Locomotion.isSprinting);
		Assert.Equal(PlayerModeMode.Run, Locomotion.moveMode);
		Assert.True(PlayerAnimator.GetBool("IsSprinting"));
		Time.timeScale = 4f;
		PlayerLoop.Run(90);
		Assert.False(Locomotion.isSprinting);
		Assert.True(Locomotion.isRecuperating);
		PlayerLoop.HoldKey(KeyCode.LeftShift, false);
		PlayerLoop.Run(30);
		Assert.True(Locomotion.isRecuperating);
		PlayerLoop.Run(20);
		Assert.False(Locomotion.isRecuperating);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J22_TapShift_TogglesRunAndWalk_InjuredCannotSprint()
	{
		Scene();
		PlayerLoop.PressKey(KeyCode.LeftShift);
		PlayerLoop.Run(3);
		Assert.Equal(PlayerModeMode.Run, Locomotion.moveMode);
		Assert.False(Locomotion.isSprinting);
		PlayerLoop.PressKey(KeyCode.LeftShift);
		PlayerLoop.Run(3);
		Assert.Equal(PlayerModeMode.Walk, Locomotion.moveMode);

		player.GetComponent<PlayerHealth>().health = 40f;
		PlayerLoop.HoldKey(KeyCode.LeftShift, true);
		PlayerLoop.Run(30);
		Assert.False(Locomotion.isSprinting);
		Assert.Equal("You are too hurt to sprint.", Message);
		Assert.Equal("", errors.ToString());
	}

	/// <summary>The agent at the origin facing a wall of the cover layer one metre ahead.</summary>
	GameObject CoverScene(float wallHeight, bool coverPoint = false)
	{
		Scene();
		if (coverPoint)
		{
			GameObject point = Inactive("LeftCoverPoint", typeof(CoverPoint));
			point.transform.position = new Vector3(0.3f, 0f, 0.55f);
			point.GetComponent<CoverPoint>().highCover = true;
			point.SetActive(true);
		}
		Tagged("CoverManager", typeof(CoverManager)).SetActive(true);
		return Box("Wall", new Vector3(0f, wallHeight / 2f, 1.2f), new Vector3(4f, wallHeight, 0.4f), "Cover");
	}

	[Fact]
	public void J23_CoverKeyAtHighWall_EntersStandingCover()
	{
		CoverScene(2f);
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		CoverLocation location = Cover.enterCoverLocation;
		Assert.NotNull(location);
		Assert.True(location.highCover);
		Assert.InRange(location.position.z, 0.55f, 0.57f);
		Assert.Equal(new Vector3(0f, 0f, -1f), location.normal);
		Assert.True(PlayerAnimator.GetBool("EnterCover"));
		Assert.False(PlayerAnimator.GetBool("EnterCoverCrouch"));
		Assert.False(Locomotion.isCrouching);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J23_CoverKeyNearCoverPoint_EntersAtItsCorner()
	{
		CoverScene(2f, true);
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		Assert.True(Cover.enterCoverLocation.isCoverPoint);
		Assert.Equal(new Vector3(0.3f, 0f, 0.55f), Cover.enterCoverLocation.position);
		Assert.True(Cover.atLeftCorner);
		Assert.True(Cover.lookingLeft);
		Assert.False(PlayerAnimator.GetBool("EnterCoverRight"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J23_LowWallCrouches_LongPressIgnored_OpenGroundRefused()
	{
		GameObject wall = CoverScene(1f);
		PlayerLoop.HoldKey(KeyCode.Space, true);
		PlayerLoop.Run(40);
		PlayerLoop.HoldKey(KeyCode.Space, false);
		PlayerLoop.Run(2);
		Assert.Null(Cover.enterCoverLocation);

		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		Assert.False(Cover.enterCoverLocation.highCover);
		Assert.True(Locomotion.isCrouching);
		Assert.True(PlayerAnimator.GetBool("EnterCoverCrouch"));

		UnityEngine.Object.Destroy(wall);
		PlayerLoop.RunFrame();
		PlayerLoop.PressKey(KeyCode.Space);
		PlayerLoop.Run(2);
		Assert.Equal("There is no cover here.", Message);
		Assert.Equal("", errors.ToString());
	}

	/// <summary>The agent on a floor, facing an obstacle one metre ahead.</summary>
	ClimbController ClimbScene(float height, float depth)
	{
		Scene();
		Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f), "Ground");
		Box("Obstacle", new Vector3(0f, height / 2f, 1f + depth / 2f), new Vector3(4f, height, depth));
		PlayerLoop.Run(2);
		return player.GetComponent<ClimbController>();
	}

	[Fact]
	public void J24_ClimbKeyAtLowWall_VaultsOverIt()
	{
		ClimbController climb = ClimbScene(1f, 0.3f);
		int low = 0;
		climb.LowObstacleClimbingEvent += () => low++;
		Assert.Contains("Vault", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.True(climb.IsClimbing);
		Assert.Equal(1, low);
		Assert.False(player.GetComponent<CharacterController>().enabled);
		Assert.True(PlayerAnimator.GetBool("Vault"));
		Assert.Equal(1f, PlayerAnimator.GetFloat("ClimbHeight"));
		PlayerLoop.Run(101);
		Assert.False(climb.IsClimbing);
		Assert.True(player.GetComponent<CharacterController>().enabled);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J24_ClimbKeyAtHighBlock_MantlesOntoIt()
	{
		ClimbController climb = ClimbScene(1.5f, 2f);
		int high = 0;
		climb.HighObstacleClimbingEvent += () => high++;
		Assert.Contains("Climb", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.True(climb.IsClimbing);
		Assert.Equal(1, high);
		Assert.True(PlayerAnimator.GetBool("Mantle"));
		Assert.False(PlayerAnimator.GetBool("Vault"));
		Assert.Equal(1.5f, PlayerAnimator.GetFloat("ClimbHeight"));
		Assert.False(Locomotion.isCrouching);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J24_WallTooHigh_NoClimbAndMessage()
	{
		ClimbController climb = ClimbScene(3f, 0.3f);
		Assert.Equal("", Prompt);
		PlayerLoop.PressKey(KeyCode.Q);
		PlayerLoop.Run(2);
		Assert.False(climb.IsClimbing);
		Assert.Equal("There is nothing to climb here.", Message);
		Assert.Equal("", errors.ToString());
	}

	/// <summary>The knife prefab and a guard standing 1.5 m ahead of the agent, facing away, as the AI spawner registers him.</summary>
	GameObject TakedownScene(float guardYaw = 0f)
	{
		Scene();
		GameObject knife = Inactive("KnifeKatya", typeof(PhotonView), typeof(Animation), typeof(Knife));
		Wire(knife.GetComponent<Knife>(), knife.transform, 0);
		new GameObject("jt_Lhand").transform.parent = knife.transform;
		new GameObject("Blade", typeof(SkinnedMeshRenderer)).transform.parent = knife.transform;
		PlayerLoop.RegisterAsset("Items/Weapons/KnifeKatya", knife);
		knife.SetActive(true);

		GameObject guard = Inactive("Guard", typeof(PhotonView), typeof(CharacterController), typeof(NavMeshAgent), typeof(Animator), typeof(Joints),
			typeof(AIKnowledge), typeof(AIHealth), typeof(AIAnimationController), typeof(AILocomotionController));
		guard.tag = "AI";
		guard.layer = LayerMask.NameToLayer("AI");
		guard.transform.position = new Vector3(0f, 0f, 1.5f);
		guard.transform.rotation = Quaternion.Euler(0f, guardYaw, 0f);
		guard.GetComponent<AIKnowledge>().takedownable = true;
		Rig(guard);
		guard.SetActive(true);
		guard.GetComponent<Joints>().ReferenceJoints();
		guard.GetComponent<AIAnimationController>().ReferenceAnimator();
		MiscUtils.CallInits(guard);
		AICoordinator.AddAI(guard);
		PlayerLoop.Run(2);
		return guard;
	}

	[Fact]
	public void J25_ClickBehindGuard_KnocksHimOut()
	{
		GameObject guard = TakedownScene();
		int nonLethal = 0;
		GameObject over = null;
		Takedown.NonLethalTakeDownEvent += () => nonLethal++;
		Takedown.TakeDownOverEvent += victim => over = victim;
		Assert.Contains("Knock out", Prompt);
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.True(Takedown.inTakedown);
		Assert.Equal(1, nonLethal);
		Assert.False(guard.GetComponent<AIHealth>().IsConscious());
		Assert.DoesNotContain(guard, AICoordinator.instance.activeAI);
		Assert.True(PlayerAnimator.GetBool("NonlethalTakedown"));
		Assert.True(guard.GetComponent<Animator>().GetBool("NonlethalTakedown"));
		Assert.Equal(0f, PlayerAnimator.GetFloat("TakedownMode"));
		Renderer blade = Takedown.KnifeGO.GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.False(blade.enabled);
		AnimationEvent("TakedownPullKnife", 0);
		Assert.True(blade.enabled);
		AnimationEvent("TakedownHideKnife");
		Assert.False(blade.enabled);
		Assert.False(Locomotion.enabled);
		Time.timeScale = 5f;
		PlayerLoop.Run(61);
		Assert.False(Takedown.inTakedown);
		Assert.Same(guard, over);
		Assert.True(Locomotion.enabled);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J25_HoldAtGuardsLeft_KillsHimFromTheSide()
	{
		GameObject guard = TakedownScene(-90f);
		int lethal = 0, left = 0;
		Takedown.LethalTakeDownEvent += () => lethal++;
		Takedown.LeftTakeDownEvent += () => left++;
		PlayerLoop.HoldKey(KeyCode.Mouse0, true);
		PlayerLoop.Run(25);
		Assert.False(Takedown.inTakedown);
		PlayerLoop.Run(10);
		Assert.True(Takedown.inTakedown);
		PlayerLoop.HoldKey(KeyCode.Mouse0, false);
		PlayerLoop.Run(2);
		Assert.Equal(1, lethal);
		Assert.Equal(1, left);
		Assert.Equal(1f, PlayerAnimator.GetFloat("TakedownMode"));
		Assert.True(PlayerAnimator.GetBool("LethalTakedown"));
		Assert.False(PlayerAnimator.GetBool("NonlethalTakedown"));
		Assert.Equal(0f, guard.GetComponent<AIHealth>().health);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J25_GuardFacingAgentOrBehindGlass_NoTakedown()
	{
		GameObject guard = TakedownScene(180f);
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.Equal("", Prompt);
		Assert.False(Takedown.inTakedown);

		guard.transform.rotation = Quaternion.identity;
		GameObject glass = Box("Glass", new Vector3(0f, 1f, 0.75f), new Vector3(2f, 2f, 0.05f), "Glass");
		PlayerLoop.Run(2);
		Assert.Equal("", Prompt);
		UnityEngine.Object.Destroy(glass);
		PlayerLoop.Run(3);
		Assert.Contains("Knock out", Prompt);
		Assert.True(guard.GetComponent<AIHealth>().IsConscious());
		Assert.Equal("", errors.ToString());
	}

	/// <summary>
	/// The gun prefab (one model for each weapon type, each with its pickable part) and a floor;
	/// the agent is given a holstered Ruger as AgentInit.InitAgent gives it.
	/// </summary>
	Weapon WeaponScene()
	{
		Scene();
		Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
		ProfileManager.CreateNewCurrentProfile("Katya");
		Tagged("SaveManager", typeof(SaveManager)).SetActive(true);
		GameObject gun = Inactive("Gunprefab", typeof(PhotonView), typeof(Weapon));
		Weapon weapon = gun.GetComponent<Weapon>();
		weapon.handAttachmentJoint = new GameObject("Hand").transform;
		weapon.handAttachmentJoint.parent = gun.transform;
		weapon.barrelEndJoint = weapon.handAttachmentJoint;
		weapon.weaponControllers = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject model = new GameObject(((WeaponType)i).ToString(), typeof(GunAttachments));
			model.transform.parent = gun.transform;
			GunAttachments parts = model.GetComponent<GunAttachments>();
			parts.gunModel = new GameObject("Model");
			parts.gunModel.transform.parent = model.transform;
			parts.pickableGun = new GameObject("Pickable");
			parts.pickableGun.transform.parent = model.transform;
			parts.pickableGun.AddComponent<BoxCollider>();
			parts.pickableGun.AddComponent<WeaponPickableIObject>();
			weapon.weaponControllers[i] = model;
		}
		PlayerLoop.RegisterAsset("Items/Weapons/Gunprefab", gun);
		gun.SetActive(true);
		player.GetComponent<Inventory>().AssignWeaponAndInventory("RugerMKII", false);
		PlayerLoop.Run(2);
		return player.GetComponent<Inventory>().holster.GetComponent<Weapon>();
	}

	[Fact]
	public void J26_DrawKey_UnholstersGun_HolsterKeyPutsItBack()
	{
		Weapon gun = WeaponScene();
		Inventory inventory = player.GetComponent<Inventory>();
		Assert.Null(Weapons.currentWeapon);
		Assert.Equal(6, inventory.AllMagazines.Count);
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		Assert.True(PlayerAnimator.GetBool("Unholster"));
		AnimationEvent("WeaponUnholster");
		Assert.Same(gun, Weapons.currentWeapon);
		Assert.Null(inventory.holster);
		Assert.Same(player.GetComponent<Joints>().rightHand, gun.transform.parent);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		Assert.Equal(9, gun.currentMagazine.currentBulletCount);
		Assert.Same(gun.currentMagazine, inventory.AllMagazines[0]);

		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		Assert.True(PlayerAnimator.GetBool("Holster"));
		AnimationEvent("WeaponHolster");
		Assert.Null(Weapons.currentWeapon);
		Assert.Same(gun.gameObject, inventory.holster);
		Assert.Same(player.GetComponent<Joints>().holster, gun.transform.parent);
		Assert.Equal("", errors.ToString());
	}

	/// <summary>The gun drawn (key, then the animation's unholster event), a few seconds into the level.</summary>
	Weapon DrawnGun()
	{
		Weapon gun = WeaponScene();
		Time.timeScale = 10f;
		PlayerLoop.Run(15);
		Time.timeScale = 1f;
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		AnimationEvent("WeaponUnholster");
		return gun;
	}

	void Reload()
	{
		AnimationEvent("ReleaseMagazineEvent");
		AnimationEvent("MagazineInsertEvent");
		AnimationEvent("SlideActionEvent");
	}

	[Fact]
	public void J26_AimButton_AimsOnlyWithGunDrawn()
	{
		WeaponScene();
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		PlayerLoop.Run(3);
		Assert.True(AgentCameraController.instance.GetComponent<ZoomController>().isZooming);
		Assert.False(Weapons.isAiming);
		PlayerLoop.HoldKey(KeyCode.Mouse1, false);
		PlayerLoop.Run(2);

		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		AnimationEvent("WeaponUnholster");
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		PlayerLoop.Run(20);
		Assert.True(Weapons.isAiming);
		Assert.True(PlayerAnimator.GetBool("IsAiming"));
		Assert.IsType<AgentStrafe>(Locomotion.state);
		Assert.IsType<ZoomCameraMode>(AgentCameraController.instance.currentCameraMode);
		PlayerLoop.HoldKey(KeyCode.Mouse1, false);
		PlayerLoop.Run(2);
		Assert.False(Weapons.isAiming);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J26_ReloadKey_LoadsTheFullestMagazine()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine loaded = gun.currentMagazine;
		Magazine full = inventory.AllMagazines[2];
		int reloads = 0;
		Weapons.ReloadingEvent += () => reloads++;
		PlayerLoop.HoldKey(KeyCode.R, true);
		PlayerLoop.Run(3);
		Assert.Equal(2, Weapons.selectedMagazineIndex);
		PlayerLoop.HoldKey(KeyCode.R, false);
		PlayerLoop.Run(2);
		Assert.Equal(1, reloads);
		Assert.True(Weapons.IsReloading);
		Assert.True(PlayerAnimator.GetBool("Reload"));
		Assert.Same(full, gun.currentMagazine);
		Assert.Same(full, inventory.AllMagazines[0]);
		Assert.Same(loaded, inventory.AllMagazines[2]);
		Assert.Equal(9, loaded.currentBulletCount);
		Reload();
		Assert.False(Weapons.IsReloading);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		Assert.Equal(10, gun.currentMagazine.currentBulletCount);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J26_ReloadAndWheel_LoadsTheChosenMagazine()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine airfoil = inventory.AllMagazines[3];
		PlayerLoop.HoldKey(KeyCode.R, true);
		PlayerLoop.Run(2);
		PlayerLoop.SetAxis("Mouse ScrollWheel", 1f);
		PlayerLoop.RunFrame();
		PlayerLoop.SetAxis("Mouse ScrollWheel", 0f);
		PlayerLoop.RunFrame();
		Assert.Equal(3, Weapons.selectedMagazineIndex);
		PlayerLoop.HoldKey(KeyCode.R, false);
		PlayerLoop.Run(2);
		Reload();
		Assert.Same(airfoil, gun.currentMagazine);
		Assert.Equal(AmmunitionType.Airfoil, gun.currentMagazine.ammoType);
		Assert.Equal(AmmunitionType.Ball, gun.chamberedRound);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J26_DropKey_DropsGunToTheFloor_PickUpTakesItBack()
	{
		Weapon gun = DrawnGun();
		GameObject pickable = gun.CurrentWeaponController.GetComponent<GunAttachments>().pickableGun;
		PlayerLoop.PressKey(KeyCode.Tab);
		PlayerLoop.Run(2);
		Assert.True(PlayerAnimator.GetBool("DropWeapon"));
		AnimationEvent("DropGunEvent");
		PlayerLoop.Run(30);
		Assert.Null(Weapons.currentWeapon);
		Assert.Null(gun.transform.parent);
		Assert.InRange(gun.transform.position.y, -0.01f, 0.01f);
		Assert.True(pickable.activeSelf);
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		Assert.Equal("You have no weapon to draw.", Message);

		pickable.GetComponent<WeaponPickableIObject>().Action();
		PlayerLoop.RunFrame();
		Assert.True(PlayerAnimator.GetBool("PickUp"));
		AnimationEvent("Pickup");
		Assert.Same(gun, Weapons.currentWeapon);
		Assert.Same(player.GetComponent<Joints>().rightHand, gun.transform.parent);
		Assert.False(pickable.activeSelf);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J26_FireWithNoAmmoLeft_PostsNoAmmoMessage()
	{
		DrawnGun();
		foreach (Magazine magazine in player.GetComponent<Inventory>().AllMagazines)
		{
			magazine.currentBulletCount = 0;
		}
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		Assert.Equal("No ammunition left for this weapon.", Message);
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void J26_SaveThenLoad_GivesBackGunInHandAndMagazines()
	{
		Weapon gun = DrawnGun();
		Inventory inventory = player.GetComponent<Inventory>();
		Magazine loaded = gun.currentMagazine;
		loaded.currentBulletCount = 4;
		var data = new MissionSaveData();
		Weapons.SaveData(ref data);
		inventory.SaveData(ref data);

		Weapons.LoadData(data);
		inventory.LoadData(data);
		PlayerLoop.Run(2);
		Weapon restored = Weapons.currentWeapon;
		Assert.NotSame(gun, restored);
		Assert.Equal(WeaponType.RugerMKII, restored.weaponType);
		Assert.Equal(AmmunitionType.Ball, restored.chamberedRound);
		Assert.Equal(4, restored.currentMagazine.currentBulletCount);
		Assert.Same(restored.currentMagazine, inventory.AllMagazines[0]);
		Assert.Equal(6, inventory.AllMagazines.Count);
		Assert.Equal(AmmunitionType.Airfoil, inventory.AllMagazines[5].ammoType);
		Assert.Null(inventory.holster);
		Assert.Equal("", errors.ToString());
	}
}
