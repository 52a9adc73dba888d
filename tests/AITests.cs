using System;
using UnityEngine;
using Xunit;

/// <summary>F: the guards' and civilians' AI.</summary>
public class AITests : GameTest, IDisposable
{
	void IDisposable.Dispose()
	{
		MissionFlowManager.gameHasStarted = false;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		Dispose();
	}

	/// <summary>The mission scene around the AI: managers, the baked heat map and the agent.</summary>
	GameObject World(Vector3 playerPosition)
	{
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
		MissionFlowManager.gameHasStarted = true;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);

		GameObject level = Inactive("InfoLevel", typeof(InfoLevel));
		level.tag = "InfoLevel";
		level.GetComponent<InfoLevel>().ambientSecurityLevel = SecurityLevel.Public;
		level.GetComponent<InfoLevel>().enabled = false;
		level.SetActive(true);
		GameObject managers = Inactive("Managers", typeof(SetupDefaultKeys), typeof(GameOptions), typeof(CheatManager), typeof(LockPickingHUD), typeof(ConversationHandler), typeof(SecurityZoneManager));
		managers.GetComponent<CheatManager>().enabled = false;
		managers.GetComponent<GameOptions>().enabled = false;
		managers.GetComponent<LockPickingHUD>().enabled = false;
		managers.SetActive(true);
		Active("CoverManager", typeof(CoverManager)).tag = "CoverManager";
		Active("AgentCamera").tag = "AgentCamera";
		GameObject decals = Inactive("DecalManager", typeof(BloodSplatterDecalManager));
		decals.tag = "DecalManager";
		decals.GetComponent<BloodSplatterDecalManager>().enabled = false;
		decals.SetActive(true);
		Active("FootprintManager", typeof(FootprintManager));
		Active("HackerTagTool", typeof(PhotonView), typeof(HackerTagTool));
		GameObject exit = Active("Despawner", typeof(AIDespawner));
		exit.tag = "AIDespawner";
		exit.transform.position = new Vector3(-4f, 0f, 0f);

		GameObject manager = Inactive("AIManager", typeof(HeatMapGenerator), typeof(HeatMapManager), typeof(AICoordinator));
		manager.tag = "AIManager";
		manager.GetComponent<HeatMapGenerator>().size = new Vector2(24f, 24f);
		manager.GetComponent<HeatMapGenerator>().cellSize = 4f;
		manager.SetActive(true);

		GameObject player = Inactive("Agent", typeof(PhotonView), typeof(CharacterController), typeof(Joints), typeof(AgentInit), typeof(AgentLocomotionController), typeof(AgentWeaponController), typeof(AgentCoverController), typeof(TakedownController), typeof(CharacterDataController));
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.GetComponent<PhotonView>().ownerId = 99;
		player.transform.position = playerPosition;
		Rig(player);
		player.SetActive(true);
		player.GetComponent<Joints>().ReferenceJoints();
		Active("SpawnManager", typeof(PhotonView), typeof(SpawnManager));
		Prefabs();
		return player;
	}

	/// <summary>The bones the joints and hit boxes are found by; the head's -up axis looks forward.</summary>
	static void Rig(GameObject character)
	{
		Transform hip = Bone(character.transform, "skin_jt_m_spine01", new Vector3(0f, 1f, 0f));
		Transform chest = Bone(hip, "skin_jt_m_spine03", new Vector3(0f, 0.3f, 0f));
		Bone(chest, "skin_jt_m_spine06", new Vector3(0f, 0.3f, 0f)).localRotation = Quaternion.Euler(-90f, 0f, 0f);
		foreach (string side in new[] { "l", "r" })
		{
			Bone(Bone(chest, "skin_jt_" + side + "_shoulder01", Vector3.zero), "skin_jt_" + side + "_elbow01", Vector3.zero);
			Bone(Bone(hip, "skin_jt_" + side + "_thigh01", Vector3.zero), "skin_jt_" + side + "_knee_a01", Vector3.zero);
		}
		Bone(hip, "skin_jt_r_secWpn01", Vector3.zero);
	}

	static Transform Bone(Transform parent, string name, Vector3 localPosition)
	{
		var bone = new GameObject(name).transform;
		bone.SetParent(parent, false);
		bone.localPosition = localPosition;
		return bone;
	}

	/// <summary>The prefabs a spawner instantiates: the enemy template, the Tantalus model and the gun.</summary>
	static void Prefabs()
	{
		Template("AI/AITemplateEnemy", typeof(AIWeaponController), typeof(AICoverController), typeof(AISensorsEnemy));
		Template("AI/AITemplateCivilian", typeof(AISensorsCivilian));
		GameObject civilian = Inactive("Civilian", typeof(Animator));
		Rig(civilian);
		PlayerLoop.RegisterAsset("AI/Models/Civilian", civilian);
		civilian.SetActive(true);

		GameObject model = Inactive("Tantalus", typeof(Animator));
		Rig(model);
		Bone(model.transform, "Night_vision_scope", Vector3.zero);
		Bone(model.transform, "tape", Vector3.zero);
		PlayerLoop.RegisterAsset("AI/Models/Tantalus", model);
		model.SetActive(true);

		GameObject gun = Inactive("Gunprefab", typeof(PhotonView), typeof(Weapon));
		Weapon weapon = gun.GetComponent<Weapon>();
		weapon.handAttachmentJoint = Bone(gun.transform, "Hand", Vector3.zero);
		weapon.weaponControllers = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			Transform type = Bone(gun.transform, ((WeaponType)i).ToString(), Vector3.zero);
			GunAttachments parts = type.gameObject.AddComponent<GunAttachments>();
			parts.gunModel = Bone(type, "Model", Vector3.zero).gameObject;
			parts.pickableGun = Bone(type, "Pickable", Vector3.zero).gameObject;
			weapon.weaponControllers[i] = type.gameObject;
		}
		PlayerLoop.RegisterAsset("Items/Weapons/Gunprefab", gun);
		gun.SetActive(true);
	}

	/// <summary>The networked AI template: what every guard or civilian carries, and the given parts.</summary>
	static void Template(string path, params Type[] parts)
	{
		GameObject template = Inactive(path.Substring(3), typeof(PhotonView), typeof(CharacterController), typeof(NavMeshAgent), typeof(Joints), typeof(AIHealth), typeof(AIKnowledge), typeof(AIAnimationController), typeof(AILocomotionController), typeof(BehaviourController), typeof(WaypointController), typeof(PersonalHeatMapController), typeof(BarkController), typeof(AIConversationInfo), typeof(AudioZoneActor), typeof(CharacterDataController), typeof(HeadLookController), typeof(MissionCtrlElements));
		foreach (Type part in parts)
			template.AddComponent(part);
		template.tag = "AI";
		template.layer = LayerMask.NameToLayer("AI");
		CharacterController body = template.GetComponent<CharacterController>();
		body.center = new Vector3(0f, 0.9f, 0f);
		body.height = 1.8f;
		body.radius = 0.3f;
		MissionCtrlElements hackerView = template.GetComponent<MissionCtrlElements>();
		hackerView.missionCtrlTagMarker = Bone(template.transform, "TagMarker", Vector3.zero).gameObject;
		hackerView.nguiAnimationPanel = Bone(template.transform, "Panel", Vector3.zero).gameObject;
		PlayerLoop.RegisterAsset(path, template);
		template.SetActive(true);
	}

	static GameObject Civilian(Vector3 position, AICivilianType type)
	{
		GameObject go = Inactive("CivilianSpawner", typeof(AISpawnerCivilian));
		Bone(go.transform, "Gizmo", Vector3.zero);
		go.transform.position = position;
		AISpawnerCivilian spawner = go.GetComponent<AISpawnerCivilian>();
		spawner.prefab = (GameObject)Resources.Load("AI/Models/Civilian");
		spawner.civType = type;
		go.SetActive(true);
		GameObject civilian = spawner.Spawn();
		spawner.Init();
		return civilian;
	}

	/// <summary>A guard as the level's spawner brings him in (MissionFlowManager.InstantiateSpawners/InitSpawners).</summary>
	static GameObject Guard(Vector3 position, GameObject firstWaypoint = null)
	{
		GameObject go = Inactive("Spawner", typeof(AISpawnerTantalus));
		Bone(go.transform, "Gizmo", Vector3.zero);
		go.transform.position = position;
		AISpawnerTantalus spawner = go.GetComponent<AISpawnerTantalus>();
		spawner.firstWaypoint = firstWaypoint;
		spawner.initialWeapon = WeaponType.RugerMKII;
		spawner.bindName = "Tantalus";
		go.SetActive(true);
		GameObject guard = spawner.Spawn();
		spawner.Init();
		return guard;
	}

	static GameObject Waypoints(params Vector3[] positions)
	{
		var points = new GameObject[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			points[i] = Inactive("WP" + i, typeof(Waypoint));
			points[i].tag = "Waypoint";
			points[i].transform.position = positions[i];
			points[i].GetComponent<Waypoint>().waitSeconds = 0.5f;
		}
		for (int i = 0; i < positions.Length; i++)
		{
			points[i].GetComponent<Waypoint>().connectedWaypointsOrder = new[] { points[(i + 1) % positions.Length] };
			points[i].SetActive(true);
		}
		return points[0];
	}

	static bool Near(GameObject go, Vector3 point, float distance = 0.5f)
	{
		return Vector3.Distance(go.transform.position, point) < distance;
	}

	static bool RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return true;
			PlayerLoop.RunFrame();
		}
		return condition();
	}

	[Fact]
	public void J43_NobodyAround_GuardPatrolsHisWaypoints()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject first = Waypoints(new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f));
		GameObject guard = Guard(Vector3.zero, first);

		Assert.True(RunUntil(() => Near(guard, new Vector3(0f, 0f, 3f)), 120));
		Assert.True(RunUntil(() => Near(guard, new Vector3(3f, 0f, 3f)), 120));
		Assert.True(RunUntil(() => Near(guard, new Vector3(0f, 0f, 3f)), 120));
		Assert.Equal(AIState.Patrolling, guard.GetComponent<AIKnowledge>().state);
		Assert.Equal(0f, guard.GetComponent<AISensors>().playerAwareness);
	}

	[Fact]
	public void J43_AgentInSightInRestrictedArea_GuardBecomesAwareAndTargetsHim()
	{
		GameObject player = World(new Vector3(0f, 0f, 5f));
		InfoLevel.instance.ambientSecurityLevel = SecurityLevel.LowSecurity;
		GameObject guard = Guard(Vector3.zero);
		AIKnowledge knowledge = guard.GetComponent<AIKnowledge>();

		PlayerLoop.Run(20);
		float awareness = guard.GetComponent<AISensors>().playerAwareness;
		Assert.InRange(awareness, 0.01f, 0.99f);
		Assert.True(RunUntil(() => knowledge.target != null, 120));
		Assert.Equal(1f, guard.GetComponent<AISensors>().playerAwareness);
		Assert.Same(player, knowledge.target.gameObject);
		Assert.Equal(ThreatLevel.Hostile, knowledge.target.threatLevel);
		PlayerLoop.Run(2);
		Assert.Equal(AIState.Combat, knowledge.state);
		Assert.Equal(1, FootprintManager.instance.SurvivingWitnessCount);
	}

	[Fact]
	public void J43_AgentBehindGuardOrGuardBribed_StaysUnnoticed()
	{
		World(new Vector3(0f, 0f, 5f));
		InfoLevel.instance.ambientSecurityLevel = SecurityLevel.LowSecurity;
		GameObject facingAway = Guard(new Vector3(0f, 0f, 10f));
		GameObject bribed = Guard(new Vector3(2f, 0f, 0f));
		bribed.GetComponent<AIKnowledge>().BribeSmall();

		PlayerLoop.Run(120);
		foreach (GameObject guard in new[] { facingAway, bribed })
		{
			Assert.Equal(0f, guard.GetComponent<AISensors>().playerAwareness);
			Assert.Equal(AIState.Patrolling, guard.GetComponent<AIKnowledge>().state);
		}
	}

	[Fact]
	public void J43_SuspiciousNoise_NearestGuardGoesToLook()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject near = Guard(new Vector3(0f, 0f, 0f));
		GameObject far = Guard(new Vector3(8f, 0f, 0f));
		PlayerLoop.Run(2);

		Vector3 noise = new Vector3(-3f, 0f, 2f);
		AICoordinator.instance.ReportNoise(noise, 20f, NoiseType.Suspicious);
		Assert.True(RunUntil(() => Near(near, noise), 120));
		Assert.Equal(AIState.Investigating, near.GetComponent<AIKnowledge>().state);
		Assert.Null(far.GetComponent<AIKnowledge>().suspiciousInvestigation);
		Assert.True(Near(far, new Vector3(8f, 0f, 0f)));
	}

	[Fact]
	public void J43_NewNoiseDuringInvestigation_GuardGoesToTheNewOne()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject guard = Guard(Vector3.zero);
		PlayerLoop.Run(2);

		AICoordinator.instance.ReportNoise(new Vector3(-3f, 0f, 2f), 20f, NoiseType.Suspicious);
		PlayerLoop.Run(20);
		Vector3 second = new Vector3(3f, 0f, 3f);
		AICoordinator.instance.ReportNoise(second, 20f, NoiseType.Suspicious);
		Assert.True(RunUntil(() => Near(guard, second), 180));
	}

	[Fact]
	public void J43_GuardShotDead_GuardWhoSawItRunsThereAndSearches()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject witness = Guard(Vector3.zero);
		GameObject victim = Guard(new Vector3(0f, 0f, 4f));
		PlayerLoop.Run(2);

		victim.GetComponent<AIHealth>().Kill(IncapacitationType.ShotDead);
		AIKnowledge knowledge = witness.GetComponent<AIKnowledge>();
		Assert.IsType<RunToOrder>(knowledge.order);
		Assert.Equal(InvestigationType.AlarmingNoise, AICoordinator.instance.currentInvestigation);
		Assert.Contains(1f, HeatMapManager.instance.investigationHeatMap);
		Assert.True(RunUntil(() => knowledge.order is HeatMapInvestigationOrder, 120));
		Assert.True(Near(witness, victim.transform.position, 2.1f));
		Assert.Equal(AIState.Investigating, knowledge.state);
	}

	[Fact]
	public void J47_SpawnerSpawnsGuards_EachNetworkedWithModelWeaponAndOwnId()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject first = Guard(Vector3.zero);
		GameObject second = Guard(new Vector3(5f, 0f, 0f));

		foreach (GameObject guard in new[] { first, second })
		{
			Assert.True(guard.GetPhotonView().viewID > 0);
			Assert.NotNull(guard.GetComponent<TantalusSpawnController>());
			Assert.Equal(AIType.Enemy, guard.GetComponent<AIKnowledge>().aiType);
			Assert.NotNull(guard.transform.Find("Tantalus(Clone)"));
			Assert.Same(guard.GetComponent<Joints>().holster, guard.GetComponent<AIWeaponController>().currentWeapon.transform.parent);
			Assert.True(guard.GetComponent<AIHealth>().HeadArmor);
			Assert.Contains(guard, AICoordinator.instance.activeAI);
		}
		Assert.NotEqual(first.GetComponent<AIKnowledge>().id, second.GetComponent<AIKnowledge>().id);
		Assert.StartsWith("<AI_" + second.GetComponent<AIKnowledge>().id + "> ", second.name);
	}

	[Fact]
	public void J47_ReinforcementWithNothingToDo_LeavesThroughTheNearestDespawner()
	{
		World(new Vector3(0f, 0f, -40f));
		GameObject guard = Guard(Vector3.zero);
		guard.GetComponent<AIKnowledge>().reinforcement = true;

		Assert.True(RunUntil(() => guard == null, 240));
		Assert.Empty(AICoordinator.instance.allAI);
	}

	[Fact]
	public void J44_CameraRaisesAlarm_ItSoundsAndThreeReinforcementsCome()
	{
		GameObject player = World(new Vector3(0f, 0f, -40f));
		GameObject controls = Inactive("PlayerControls", typeof(PlayerControls));
		controls.GetComponent<PlayerControls>().enabled = false;
		Active("AgentHUD").tag = "AgentHUDElements";
		controls.SetActive(true);
		Active("KeyPadHUD", typeof(KeyPadNumHUDHandler));
		GameObject alarms = Inactive("AlarmsManager", typeof(AlarmsManager));
		alarms.GetComponent<AlarmsManager>().enabled = false;
		alarms.SetActive(true);
		GameObject spawner = Inactive("ReinforcementSpawner", typeof(AISpawnerTantalus));
		Bone(spawner.transform, "Gizmo", Vector3.zero);
		spawner.transform.position = new Vector3(-6f, 0f, 6f);
		spawner.GetComponent<AISpawnerTantalus>().spawnerType = EnemySpawnerType.OnReinforcements;
		spawner.SetActive(true);
		GameObject go = Inactive("Alarm", typeof(PhotonView), typeof(AlarmInteractable));
		go.transform.position = new Vector3(6f, 0f, 6f);
		AlarmInteractable alarm = go.GetComponent<AlarmInteractable>();
		alarm.alarmligth = go.AddComponent<Light>();
		alarm.reinforcementSpawner = spawner.GetComponent<AISpawnerTantalus>();
		go.SetActive(true);
		GameObject guard = Guard(Vector3.zero);
		PlayerLoop.Run(2);

		alarm.TriggerAction();
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		Assert.True(RunUntil(() => alarm.alarmstate == AlarmInteractable.AlarmStates.On, 200));
		Assert.Equal(InvestigationType.AlarmSetOff, AICoordinator.instance.currentInvestigation);
		var reinforcements = AICoordinator.instance.allAI.FindAll(ai => ai.GetComponent<AIKnowledge>().reinforcement);
		Assert.Equal(3, reinforcements.Count);
		Assert.Same(player, guard.GetComponent<AIKnowledge>().target.gameObject);
		Assert.IsType<RunToOrder>(reinforcements[0].GetComponent<AIKnowledge>().order);
		Assert.IsType<TurnOffAlarmOrder>(reinforcements[0].GetComponent<AIKnowledge>().order.followUpOrder);
		Assert.True(RunUntil(() => reinforcements[0].GetComponent<AIKnowledge>().order is TurnOffAlarmOrder, 300));
		Assert.True(Near(reinforcements[0], go.transform.position, 1f));
	}

	[Fact]
	public void J45_ArmedAgentInPublicArea_GuardWalksUpAndArrestsHim()
	{
		GameObject player = World(new Vector3(0f, 0f, 5f));
		player.AddComponent<NavMeshObstacle>();
		player.AddComponent<ArrestController>().Init();
		Weapon gun = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, WeaponType.Grishin1911).GetComponent<Weapon>();
		player.GetPhotonView().RPC("ReferenceWeaponOnClient", PhotonNetwork.player, gun.photonView.viewID);
		LocalizationObject().SetActive(true);
		GameObject done = Inactive("MissionDoneScreen", typeof(MissionDoneScreenManager));
		done.GetComponent<MissionDoneScreenManager>().screen = Inactive("Screen");
		done.GetComponent<MissionDoneScreenManager>().label = Active("Label", typeof(UILabel)).GetComponent<UILabel>();
		done.SetActive(true);
		var reasons = new System.Collections.Generic.List<MissionDoneScreenManager.ScreenReason>();
		MissionDoneScreenManager.instance.OnDoneScreenInitiated = (screen, reason) => reasons.Add(reason);
		GameObject guard = Guard(Vector3.zero);
		AIKnowledge knowledge = guard.GetComponent<AIKnowledge>();

		Assert.True(RunUntil(() => knowledge.order is ApproachArrestOrder, 300));
		Assert.Equal(ThreatLevel.Threatening, knowledge.target.threatLevel);
		Assert.True(RunUntil(() => reasons.Count > 0, 200));
		Assert.Equal(MissionDoneScreenManager.ScreenReason.KatyaArrested, reasons[0]);
		Assert.IsType<PerformArrestOrder>(knowledge.order);
		Assert.True(Near(guard, player.transform.position, 2f));
	}

	[Fact]
	public void J46_Gunshot_OnlyGenericCivilianFleesAndLeavesTheLevel()
	{
		GameObject player = World(new Vector3(0f, 0f, -3f));
		GameObject generic = Civilian(new Vector3(0f, 0f, 2f), AICivilianType.Generic);
		GameObject special = Civilian(new Vector3(2f, 0f, 2f), AICivilianType.Special);
		var fled = new System.Collections.Generic.List<GameObject>();
		AICoordinator.instance.AIFleeEvent += fled.Add;
		PlayerLoop.Run(2);

		AICoordinator.instance.ReportNoise(player.transform.position, player, 20f, NoiseType.Alarming);
		Assert.Equal(new[] { generic }, fled);
		Assert.True(generic.GetComponent<AIKnowledge>().Fleeing);
		Assert.True(RunUntil(() => generic == null, 240));
		Assert.False(special.GetComponent<AIKnowledge>().Fleeing);
		Assert.Equal(new[] { special }, AICoordinator.instance.activeAI);
	}

	[Fact]
	public void J47_SavedGuard_ComesBackWhereHeWasAsAwareAndWithHisOrders()
	{
		ProfileManager.CreateNewCurrentProfile("Tester");
		World(new Vector3(0f, 0f, 5f));
		InfoLevel.instance.ambientSecurityLevel = SecurityLevel.LowSecurity;
		SaveScene();
		Waypoints(new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f));
		GameObject guard = Guard(new Vector3(2f, 0f, 0f), GameObject.Find("WP0"));
		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(20);
		Vector3 position = guard.transform.position;
		float awareness = guard.GetComponent<AISensors>().playerAwareness;
		Assert.InRange(awareness, 0.01f, 0.5f);
		int id = guard.GetComponent<AIKnowledge>().id;
		guard.GetComponent<AIKnowledge>().order = new RunToOrder(new Vector3(3f, 0f, 3f), new HeatMapInvestigationOrder());
		SaveManager.instance.SaveMissionData(false);
		Assert.Single(SaveManager.instance.missionProgressSaveData.enemiesInfo);

		PlayerLoop.Reset();
		World(new Vector3(0f, 0f, 5f));
		MissionFlowManager.LoadingType = SaveManager.GameLoading.MissionProgressData;
		SaveScene();
		Waypoints(new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f));
		var loaded = SaveManager.instance.LoadEnemies();
		Assert.Single(loaded);
		guard = loaded[0].Spawn();
		loaded[0].Init();
		loaded[0].InitAfterLoadingFromSave();
		Assert.Equal(position, guard.transform.position);
		Assert.Equal(awareness, guard.GetComponent<AISensors>().playerAwareness);
		Assert.Equal(id, guard.GetComponent<AIKnowledge>().id);
		Assert.Equal("WP0", guard.GetComponent<WaypointController>().initialWaypoint.name);
		Order order = guard.GetComponent<AIKnowledge>().order;
		Assert.IsType<RunToOrder>(order);
		Assert.IsType<HeatMapInvestigationOrder>(order.followUpOrder);
	}

	/// <summary>What saving a mission reads beside the AI.</summary>
	static void SaveScene()
	{
		LocalizationObject().SetActive(true);
		Active("PlayerMessageManager", typeof(PlayerMessageManager));
		Active("SaveManager", typeof(PhotonView), typeof(SaveManager));
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
	}
}
