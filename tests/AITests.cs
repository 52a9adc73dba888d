/*
 * Tests the guards' and civilians' AI end to end. World and Level pass the level's content to Solo
 * as a callback, so every spawner, waypoint and despawner exists before the game spawns anything.
 * Each test then steps the player loop and checks the AI's components, orders and positions. AIAt
 * finds a spawned AI afterwards by its position, and Within runs frames until a condition holds or
 * a frame limit is used up. The player field is shared state that World sets, and every test ends
 * with NoException, which fails if anything logged looks like an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>F: the guards' and civilians' AI.</summary>
public class AITests : GameTest
{
	/// <summary>
	/// The agent's avatar in the current game, set by World; tests compare an AI's target against
	/// it.
	/// </summary>
	GameObject player;

	/// <summary>
	/// A solo game of a challenge map whose level is a floor in an area of that security, the
	/// agent's spawn point at agentAt, and the job's content (guards come in from their spawners
	/// when the mission starts).
	/// </summary>
	GameObject World(Vector3 agentAt, SecurityLevel security, Action content)
	{
		Solo("CM_Corporate", () => Level(agentAt, security, content));
		// Read only after Solo has returned, so it is the avatar of the game just set up.
		player = GameInfoHelper.GetMyAvatar();
		return player;
	}

	/// <summary>The level's content: its floor, its area's security, its agent spawn point, the job's content.</summary>
	static void Level(Vector3 agentAt, SecurityLevel security, Action content)
	{
		// The box is 100 by 1 by 100 and centred at y -0.5, so its top face is at y 0, the height
		// every position in these tests uses.
		var floor = new GameObject("Floor", typeof(BoxCollider));
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		floor.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
		// The tests pick Public or LowSecurity here, and that choice decides whether seeing the
		// agent is expected to lead to an arrest or to combat.
		GameObject.FindWithTag("InfoLevel").GetComponent<InfoLevel>().ambientSecurityLevel = security;
		// The tests put her at z -40 to keep her out of the guards' sight, or at small z to put
		// her in front of or behind a guard facing yaw 0, which looks along +z.
		GameObject.Find("AgentSpawner").transform.position = agentAt;
		// Runs after the floor and the spawner are set, so the content can rely on both.
		content();
	}

	/// <summary>A guard's spawner in the level, him facing yaw, his patrol starting at the waypoint of that name.</summary>
	static void Guard(Vector3 position, float yaw = 0f, string firstWaypoint = null)
	{
		AISpawnerTantalus spawner = Spawner<AISpawnerTantalus>(position, yaw);
		// GameObject.Find runs now, so any Waypoints call that creates this name must come earlier
		// in the same content. A null name leaves the guard with no first waypoint.
		spawner.firstWaypoint = firstWaypoint == null ? null : GameObject.Find(firstWaypoint);
		spawner.bindName = "Tantalus";
	}

	/// <summary>A civilian's spawner and the model it is made with.</summary>
	static void Civilian(Vector3 position, AICivilianType type)
	{
		Spawner<AISpawnerCivilian>(position).civType = type;
	}

	/// <summary>A loop of waypoints, WP0, WP1 ...</summary>
	static void Waypoints(params Vector3[] positions)
	{
		// Built in two passes because a waypoint can only link to the next one once every waypoint
		// exists.
		var points = new GameObject[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			points[i] = new GameObject("WP" + i, typeof(Waypoint));
			points[i].tag = "Waypoint";
			points[i].transform.position = positions[i];
			points[i].GetComponent<Waypoint>().waitSeconds = 0.5f;
		}
		for (int i = 0; i < positions.Length; i++)
		{
			// The (i + 1) % Length closes the loop: with two points WP0 links to WP1 and WP1 back
			// to WP0. A single point links to itself.
			points[i].GetComponent<Waypoint>().connectedWaypointsOrder = new[] { points[(i + 1) % positions.Length] };
		}
	}

	/// <summary>A point of the level where the AI leaves it.</summary>
	static void Despawner(Vector3 position)
	{
		// Both the component and the tag are set, and the reinforcement and fleeing tests expect
		// the AI to leave through this point.
		var go = new GameObject("Despawner", typeof(AIDespawner));
		go.tag = "AIDespawner";
		go.transform.position = position;
	}

	/// <summary>The AI the game spawned nearest that point.</summary>
	static GameObject AIAt(Vector3 position)
	{
		GameObject nearest = null;
		// A linear scan over every AI the coordinator knows, keeping the one closest in 3D.
		foreach (GameObject ai in AICoordinator.instance.allAI)
		{
			if (nearest == null || Vector3.Distance(ai.transform.position, position) < Vector3.Distance(nearest.transform.position, position))
			{
				nearest = ai;
			}
		}
		// Fails the test if even the nearest AI is 0.5 or more away, for example when a spawner
		// spawned nothing there. With no AI at all, nearest stays null and Near throws on it.
		Assert.True(Near(nearest, position));
		return nearest;
	}

	static bool Near(GameObject go, Vector3 point, float distance = 0.5f)
	{
		// Measured in 3D, so height counts. The default radius is 0.5.
		return Vector3.Distance(go.transform.position, point) < distance;
	}

	static bool Within(Func<bool> condition, int maxFrames)
	{
		RunUntil(condition, maxFrames);
		// The condition is evaluated again after RunUntil, so the caller gets false when the frame
		// limit ran out. It must have no side effects, since it runs at least once more.
		return condition();
	}

	/// <summary>No exception was logged (thrown out of a script, or caught and logged as an error).</summary>
	void NoException()
	{
		// Multiline makes ^ match at every line start of the accumulated errors, so one matching
		// line anywhere fails the test, with the whole log as the message.
		Assert.False(Regex.IsMatch(errors.ToString(), "^(Exception: |Error: System\\.)", RegexOptions.Multiline), errors.ToString());
	}

	[Fact]
	public void J43_NobodyAround_GuardPatrolsHisWaypoints()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () =>
		{
			Waypoints(new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f));
			Guard(Vector3.zero, 0f, "WP0");
		});
		GameObject guard = AIAt(Vector3.zero);

		// Reaching WP0, then WP1, then WP0 again shows that the patrol loops, with up to 120
		// frames allowed for each leg.
		Assert.True(Within(() => Near(guard, new Vector3(0f, 0f, 3f)), 120));
		Assert.True(Within(() => Near(guard, new Vector3(3f, 0f, 3f)), 120));
		Assert.True(Within(() => Near(guard, new Vector3(0f, 0f, 3f)), 120));
		Assert.Equal(AIState.Patrolling, guard.GetComponent<AIKnowledge>().state);
		// Exactly 0, because the agent stays 40 units behind him the whole time.
		Assert.Equal(0f, guard.GetComponent<AISensors>().playerAwareness);
		NoException();
	}

	[Fact]
	public void J43_AgentInSightInRestrictedArea_GuardBecomesAwareAndTargetsHim()
	{
		// She spawns 5 units straight ahead of a guard facing +z.
		World(new Vector3(0f, 0f, 5f), SecurityLevel.LowSecurity, () => Guard(Vector3.zero));
		GameObject guard = AIAt(Vector3.zero);
		AIKnowledge knowledge = guard.GetComponent<AIKnowledge>();

		PlayerLoop.Run(20);
		float awareness = guard.GetComponent<AISensors>().playerAwareness;
		// After 20 frames awareness must be partway, which shows it builds up over time rather
		// than jumping to 1.
		Assert.InRange(awareness, 0.01f, 0.99f);
		Assert.True(Within(() => knowledge.target != null, 300));
		Assert.Equal(1f, guard.GetComponent<AISensors>().playerAwareness);
		Assert.Same(player, knowledge.target.gameObject);
		Assert.Equal(ThreatLevel.Hostile, knowledge.target.threatLevel);
		// Two more frames pass before the check, because the state is expected to follow the new
		// target only after a frame or two.
		PlayerLoop.Run(2);
		Assert.Equal(AIState.Combat, knowledge.state);
		// The guard who saw her is expected to be the one surviving witness.
		Assert.Equal(1, FootprintManager.instance.SurvivingWitnessCount);
		NoException();
	}

	[Fact]
	public void J43_AgentBehindGuardOrGuardBribed_StaysUnnoticed()
	{
		World(new Vector3(0f, 0f, 5f), SecurityLevel.LowSecurity, () =>
		{
			// This guard is at z 10 facing +z, so the agent at z 5 is behind him. The second
			// guard, at (2,0,0), faces her but is bribed before any frame runs.
			Guard(new Vector3(0f, 0f, 10f));
			Guard(new Vector3(2f, 0f, 0f));
		});
		GameObject facingAway = AIAt(new Vector3(0f, 0f, 10f));
		GameObject bribed = AIAt(new Vector3(2f, 0f, 0f));
		// Bribed before PlayerLoop.Run, so his awareness never starts to rise.
		bribed.GetComponent<AIKnowledge>().BribeSmall();

		PlayerLoop.Run(120);
		foreach (GameObject guard in new[] { facingAway, bribed })
		{
			Assert.Equal(0f, guard.GetComponent<AISensors>().playerAwareness);
			Assert.Equal(AIState.Patrolling, guard.GetComponent<AIKnowledge>().state);
		}
		NoException();
	}

	[Fact]
	public void J43_SuspiciousNoise_NearestGuardGoesToLook()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () =>
		{
			Guard(new Vector3(0f, 0f, 0f));
			Guard(new Vector3(8f, 0f, 0f));
		});
		GameObject near = AIAt(Vector3.zero);
		GameObject far = AIAt(new Vector3(8f, 0f, 0f));

		// The noise is about 3.6 units from the guard at the origin (the square root of 9 plus 4)
		// and about 11.2 from the one at (8,0,0), so only the nearer one is expected to go.
		Vector3 noise = new Vector3(-3f, 0f, 2f);
		AICoordinator.instance.ReportNoise(noise, 20f, NoiseType.Suspicious);
		Assert.True(Within(() => Near(near, noise), 120));
		Assert.Equal(AIState.Investigating, near.GetComponent<AIKnowledge>().state);
		Assert.Null(far.GetComponent<AIKnowledge>().suspiciousInvestigation);
		// The far guard is still within 0.5 of his spawn point, so he never moved.
		Assert.True(Near(far, new Vector3(8f, 0f, 0f)));
		NoException();
	}

	[Fact]
	public void J43_NewNoiseDuringInvestigation_GuardGoesToTheNewOne()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () => Guard(Vector3.zero));
		GameObject guard = AIAt(Vector3.zero);

		AICoordinator.instance.ReportNoise(new Vector3(-3f, 0f, 2f), 20f, NoiseType.Suspicious);
		// Twenty frames let the first investigation start before the second noise replaces it.
		PlayerLoop.Run(20);
		Vector3 second = new Vector3(3f, 0f, 3f);
		AICoordinator.instance.ReportNoise(second, 20f, NoiseType.Suspicious);
		// The guard must reach the newer noise, not the first, within 180 frames.
		Assert.True(Within(() => Near(guard, second), 180));
		NoException();
	}

	[Fact]
	public void J43_GuardShotDead_GuardWhoSawItRunsThereAndSearches()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () =>
		{
			Guard(Vector3.zero);
			// The victim stands 4 units ahead along +z, in view of the witness facing that way.
			Guard(new Vector3(0f, 0f, 4f));
		});
		GameObject witness = AIAt(Vector3.zero);
		GameObject victim = AIAt(new Vector3(0f, 0f, 4f));

		victim.GetComponent<AIHealth>().Kill(IncapacitationType.ShotDead);
		AIKnowledge knowledge = witness.GetComponent<AIKnowledge>();
		// No frame runs between Kill and these checks, so the order, the investigation and the
		// heat map must all be set during the Kill call itself.
		Assert.IsType<RunToOrder>(knowledge.order);
		Assert.Equal(InvestigationType.AlarmingNoise, AICoordinator.instance.currentInvestigation);
		Assert.Contains(1f, HeatMapManager.instance.investigationHeatMap);
		Assert.True(Within(() => knowledge.order is HeatMapInvestigationOrder, 120));
		// He is expected to end up searching within 2.1 units of the body.
		Assert.True(Near(witness, victim.transform.position, 2.1f));
		Assert.Equal(AIState.Investigating, knowledge.state);
		NoException();
	}

	[Fact]
	public void J47_SpawnerSpawnsGuards_EachNetworkedWithModelWeaponAndOwnId()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () =>
		{
			Guard(Vector3.zero);
			Guard(new Vector3(5f, 0f, 0f));
		});
		GameObject first = AIAt(Vector3.zero);
		GameObject second = AIAt(new Vector3(5f, 0f, 0f));

		foreach (GameObject guard in new[] { first, second })
		{
			// A view id above 0 shows that each guard got its own network identity.
			Assert.True(guard.GetPhotonView().viewID > 0);
			Assert.NotNull(guard.GetComponent<TantalusSpawnController>());
			Assert.Equal(AIType.Enemy, guard.GetComponent<AIKnowledge>().aiType);
			Assert.NotNull(guard.transform.Find("Tantalus(Clone)"));
			// The weapon starts in the holster joint, not in a hand.
			Assert.Same(guard.GetComponent<Joints>().holster, guard.GetComponent<AIWeaponController>().currentWeapon.transform.parent);
			Assert.True(guard.GetComponent<AIHealth>().HeadArmor);
			Assert.Contains(guard, AICoordinator.instance.activeAI);
		}
		Assert.NotEqual(first.GetComponent<AIKnowledge>().id, second.GetComponent<AIKnowledge>().id);
		// The object's name starts with "<AI_", the id, then "> ".
		Assert.StartsWith("<AI_" + second.GetComponent<AIKnowledge>().id + "> ", second.name);
		NoException();
	}

	[Fact]
	public void J47_ReinforcementWithNothingToDo_LeavesThroughTheNearestDespawner()
	{
		Vector3 exit = new Vector3(8f, 0f, 0f);
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, () =>
		{
			Despawner(exit);
			Guard(new Vector3(5f, 0f, 0f));
		});
		GameObject guard = AIAt(new Vector3(5f, 0f, 0f));
		// Set after the spawn, with no order given, so the guard has nothing to do but leave; the
		// exit is 3 units from him.
		guard.GetComponent<AIKnowledge>().reinforcement = true;

		// The wait also accepts an already destroyed guard, since he may reach the exit and be
		// removed within the same window.
		Assert.True(Within(() => guard == null || Near(guard, exit, 1f), 240));
		Assert.True(Within(() => guard == null, 240));
		Assert.Empty(AICoordinator.instance.allAI);
		NoException();
	}

	/// <summary>An alarm, a reinforcement spawner near it and a guard.</summary>
	static void AlarmLevel()
	{
		// OnReinforcements keeps this spawner idle until the alarm calls it. It sits 12 units
		// across from the alarm at (6,0,6).
		AISpawnerTantalus spawner = Spawner<AISpawnerTantalus>(new Vector3(-6f, 0f, 6f));
		spawner.spawnerType = EnemySpawnerType.OnReinforcements;
		var go = new GameObject("Alarm", typeof(PhotonView), typeof(Light), typeof(AlarmInteractable));
		go.transform.position = new Vector3(6f, 0f, 6f);
		AlarmInteractable alarm = go.GetComponent<AlarmInteractable>();
		// The light and the spawner are wired into the alarm by hand, through its fields as named.
		alarm.alarmligth = go.GetComponent<Light>();
		alarm.reinforcementSpawner = spawner;
		Guard(Vector3.zero);
	}

	[Fact]
	public void J44_CameraRaisesAlarm_ItSoundsAndThreeReinforcementsCome()
	{
		World(new Vector3(0f, 0f, -40f), SecurityLevel.Public, AlarmLevel);
		AlarmInteractable alarm = UnityEngine.Object.FindObjectOfType<AlarmInteractable>();
		GameObject guard = AIAt(Vector3.zero);

		alarm.TriggerAction();
		// TriggerAction makes the alarm flash immediately; it is expected to be fully On within
		// 200 frames.
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		Assert.True(Within(() => alarm.alarmstate == AlarmInteractable.AlarmStates.On, 200));
		Assert.Equal(InvestigationType.AlarmSetOff, AICoordinator.instance.currentInvestigation);
		var reinforcements = AICoordinator.instance.allAI.FindAll(ai => ai.GetComponent<AIKnowledge>().reinforcement);
		// The alarm is expected to bring exactly three reinforcements.
		Assert.Equal(3, reinforcements.Count);
		// The alarm is expected to give the guard the agent as his target even though she is 40
		// units away.
		Assert.Same(player, guard.GetComponent<AIKnowledge>().target.gameObject);
		Assert.IsType<RunToOrder>(reinforcements[0].GetComponent<AIKnowledge>().order);
		// The first reinforcement runs to the alarm first, and turning it off is queued as the
		// follow-up order.
		Assert.IsType<TurnOffAlarmOrder>(reinforcements[0].GetComponent<AIKnowledge>().order.followUpOrder);
		// The follow-up becomes the current order within 300 frames, once he arrives within 1 unit
		// of the alarm.
		Assert.True(Within(() => reinforcements[0].GetComponent<AIKnowledge>().order is TurnOffAlarmOrder, 300));
		Assert.True(Near(reinforcements[0], alarm.transform.position, 1f));
		NoException();
	}

	/// <summary>
	/// The solo game Solo sets up, run only until the agent is in the level: the mission intro is
	/// still on and the level has not started, so its dialogue folder is not loaded yet.
	/// </summary>
	static void SoloUntilSpawned(string level, Action content)
	{
		StartSolo(level, content);
		// Stops as soon as the avatar exists, so the test can act before the mission starts.
		RunUntil(() => GameInfoHelper.GetMyAvatar() != null);
	}

	[Fact]
	public void J44_AlarmTaggedBeforeTheDialogueLoads_IsCanceledWithoutItsBark()
	{
		// The alarm flashes while the mission intro runs, before the level's start loads its
		// dialogue folder, and the agent tags it.
		SoloUntilSpawned("CM_Corporate", () => Level(new Vector3(0f, 0f, -40f), SecurityLevel.Public, AlarmLevel));
		PlayerLoop.Run(2);
		Assert.False(MissionFlowManager.gameHasStarted);
		AlarmInteractable alarm = UnityEngine.Object.FindObjectOfType<AlarmInteractable>();
		alarm.TriggerAction();
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		string reason;
		// Tagging is allowed even before the level's dialogue folder is loaded.
		Assert.True(alarm.CanBeTagged(out reason));

		alarm.OnTagged();
		Assert.Equal(AlarmInteractable.AlarmStates.Canceled, alarm.alarmstate);
		Assert.Equal(2, HackerController.instance.AvailableSocialEngineer);

		// Once the mission starts the canceled alarm goes off, and no reinforcements come.
		RunUntil(() => MissionFlowManager.gameHasStarted);
		// Within 10 frames of the start, the canceled alarm is expected to turn Off.
		Assert.True(Within(() => alarm.alarmstate == AlarmInteractable.AlarmStates.Off, 10));
		// Two hundred more frames show that it stays Off and calls no reinforcements.
		PlayerLoop.Run(200);
		Assert.Equal(AlarmInteractable.AlarmStates.Off, alarm.alarmstate);
		Assert.DoesNotContain(AICoordinator.instance.allAI, ai => ai.GetComponent<AIKnowledge>().reinforcement);
		NoException();
	}

	[Fact]
	public void J44_AlarmTaggedWithNoSocialEngineerLeft_ShowsWhyNot()
	{
		// Cyprus, whose start leaves the hacker no assets, and an alarm on the wall ahead of the agent.
		AlarmInteractable alarm = null;
		Solo("Mission09_KBEHQ", () =>
		{
			MissionFlowTests.StoryLevel("Mission09_KBEHQ");
			var go = new GameObject("Alarm", typeof(PhotonView), typeof(Light), typeof(BoxCollider), typeof(AlarmInteractable));
			// The alarm hangs 3 units ahead of the agent at height 1.5. Its 2 by 2 by 0.5 collider
			// gives the agent's interaction something to hit.
			go.transform.position = new Vector3(0f, 1.5f, 3f);
			go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
			alarm = go.GetComponent<AlarmInteractable>();
			alarm.alarmligth = go.GetComponent<Light>();
		});
		// Turns the avatar to face +z, toward the alarm.
		GameInfoHelper.GetMyAvatar().transform.rotation = Quaternion.LookRotation(Vector3.forward);
		alarm.TriggerAction();
		PlayerLoop.Run(10);
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);

		// The agent tags it (F).
		PlayerLoop.PressKey(KeyCode.F);
		// Two frames let the key press be handled and the refusal message be shown.
		PlayerLoop.Run(2);
		Assert.Equal("There is no social engineer left to call off the alarm.", AgentHUDManager.instance.FuckUpMessages.fuckUpMessagesView.GetComponent<UILabel>().text);
		// A refused tag leaves the alarm flashing.
		Assert.Equal(AlarmInteractable.AlarmStates.Flashing, alarm.alarmstate);
		NoException();
	}

	[Fact]
	public void J45_ArmedAgentInPublicArea_GuardWalksUpAndArrestsHer()
	{
		GameObject agent = World(new Vector3(0f, 0f, 5f), SecurityLevel.Public, () => Guard(Vector3.zero));
		GameObject guard = AIAt(Vector3.zero);
		AIKnowledge knowledge = guard.GetComponent<AIKnowledge>();
		var reasons = new List<MissionDoneScreenManager.ScreenReason>();
		// Records every reason a mission-done screen is opened for, so the arrest can be checked.
		MissionDoneScreenManager.instance.OnDoneScreenInitiated = (screen, reason) => reasons.Add(reason);

		// She draws her gun (the key, then the animation's unholster event).
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		agent.SendMessage("WeaponUnholster");
		// She counts as armed only after the unholster message, not after the key press alone.
		Assert.True(agent.GetComponent<AgentWeaponController>().isArmed);

		Assert.True(Within(() => knowledge.order is ApproachArrestOrder, 300));
		// A drawn gun in a Public area makes her Threatening rather than Hostile.
		Assert.Equal(ThreatLevel.Threatening, knowledge.target.threatLevel);
		// The arrest ends the mission with a done screen within 200 frames.
		Assert.True(Within(() => reasons.Count > 0, 200));
		Assert.Equal(MissionDoneScreenManager.ScreenReason.KatyaArrested, reasons[0]);
		Assert.IsType<PerformArrestOrder>(knowledge.order);
		Assert.True(Near(guard, agent.transform.position, 2f));
		NoException();
	}

	[Fact]
	public void J45_ShotBehindGuard_HeDrawsTurnsAndFiresAtHer()
	{
		// She starts 4 units behind a guard who faces +z.
		GameObject agent = World(new Vector3(0f, 0f, -4f), SecurityLevel.Public, () => Guard(Vector3.zero));
		GameObject guard = AIAt(Vector3.zero);
		Weapon gun = guard.GetComponent<AIWeaponController>().currentWeapon;
		// The magazine count before the fight, compared at the end to prove he fired.
		int rounds = gun.currentMagazine.currentBulletCount;
		// His model's animator, which plays his animations and sends their events.
		Animator model = guard.GetComponentInChildren<Animator>();

		// Behind his back she draws (the key, her unholster event), aims (the button held until her
		// animator strafes) and fires.
		PlayerLoop.PressKey(KeyCode.Alpha1);
		PlayerLoop.Run(2);
		agent.SendMessage("WeaponUnholster");
		PlayerLoop.HoldKey(KeyCode.Mouse1, true);
		// The aim button is held for 60 frames before the strafe state is forced and the shot is
		// fired.
		PlayerLoop.Run(60);
		PlayerLoop.SetAnimatorState(agent.GetComponent<Animator>(), 0, "Walk.Stand Strafe", "");
		PlayerLoop.PressKey(KeyCode.Mouse0);
		PlayerLoop.Run(2);
		PlayerLoop.HoldKey(KeyCode.Mouse1, false);
		// He is in combat right after hearing the shot, before any of his animations run.
		Assert.Equal(AIState.Combat, guard.GetComponent<AIKnowledge>().state);
		Assert.True(model.GetBool("EnterCombatNoise"));

		// His animator enters the draw, whose event puts the gun in his hand, then aims.
		PlayerLoop.SetAnimatorState(model, 0, "Unarmed Layer.Enter Combat Noise", "Unholster");
		PlayerLoop.Run(2);
		model.gameObject.SendMessage("UnholsterEvent");
		Assert.Same(guard.GetComponent<Joints>().rightHand, gun.transform.parent);
		PlayerLoop.SetAnimatorState(model, 0, "Aim.Stand Aim", "Aim");
		// One frame lets the animation controller see the aim state and mark the draw as Done.
		PlayerLoop.RunFrame();
		Assert.Equal(AnimationSequence.Done, guard.GetComponent<AIAnimationController>().unholsterSequence);

		// Where he stops he turns on the spot to face her, the turn's root motion turning him.
		Assert.True(Within(() => model.GetBool("TurnOnTheSpot"), 120));
		PlayerLoop.SetAnimatorState(model, 0, "Aim.Aim Turn On The Spot", "");
		// The root-motion rotation is the angle his animator asked to turn, and 60 frames of it
		// must bring him to face her. The root motion is reset to zero afterwards so the turn
		// stops.
		PlayerLoop.SetRootMotion(model, Vector3.zero, new Vector3(0f, model.GetFloat("TurnOnTheSpotAngle"), 0f));
		PlayerLoop.Run(60);
		PlayerLoop.SetRootMotion(model, Vector3.zero, Vector3.zero);
		PlayerLoop.SetAnimatorState(model, 0, "Aim.Stand Aim", "Aim");
		// Facing her means within 5 degrees of the direction from him to her.
		Assert.InRange(Vector3.Angle(guard.transform.forward, agent.transform.position - guard.transform.position), 0f, 5f);

		// He fires at her, and hits her.
		Assert.True(Within(() => agent.GetComponent<PlayerHealth>().health < 100f, 120));
		// Fewer rounds than at the start shows that the hit came from his gun firing.
		Assert.True(gun.currentMagazine.currentBulletCount < rounds);
		NoException();
	}

	[Fact]
	public void J46_Gunshot_OnlyGenericCivilianFleesAndLeavesTheLevel()
	{
		GameObject agent = World(new Vector3(0f, 0f, -3f), SecurityLevel.Public, () =>
		{
			Despawner(new Vector3(-4f, 0f, 0f));
			Civilian(new Vector3(0f, 0f, 2f), AICivilianType.Generic);
			Civilian(new Vector3(2f, 0f, 2f), AICivilianType.Special);
		});
		GameObject generic = AIAt(new Vector3(0f, 0f, 2f));
		GameObject special = AIAt(new Vector3(2f, 0f, 2f));
		var fled = new List<GameObject>();
		// Collects every AI that flees, in the order the event is raised.
		AICoordinator.instance.AIFleeEvent += fled.Add;

		AICoordinator.instance.ReportNoise(agent.transform.position, agent, 20f, NoiseType.Alarming);
		// Checked with no frame run, so the flee is decided inside ReportNoise, and only the
		// generic civilian flees.
		Assert.Equal(new[] { generic }, fled);
		Assert.True(generic.GetComponent<AIKnowledge>().Fleeing);
		Assert.True(Within(() => generic == null, 240));
		Assert.False(special.GetComponent<AIKnowledge>().Fleeing);
		// Once the generic civilian has left, only the special one is still active.
		Assert.Equal(new[] { special }, AICoordinator.instance.activeAI);
		NoException();
	}

	[Fact]
	public void J47_SavedGuard_ComesBackWhereHeWasAsAwareAndWithHisOrders()
	{
		// The agent at (0,0,5) is about 5.4 units ahead of the guard at (2,0,0) (the square root
		// of 4 plus 25), close enough for his awareness to start rising within 10 frames.
		World(new Vector3(0f, 0f, 5f), SecurityLevel.LowSecurity, () =>
		{
			Waypoints(new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 3f));
			Guard(new Vector3(2f, 0f, 0f), 0f, "WP0");
		});
		GameObject guard = AIAt(new Vector3(2f, 0f, 0f));
		PlayerLoop.Run(10);
		float awareness = guard.GetComponent<AISensors>().playerAwareness;
		Assert.InRange(awareness, 0.01f, 0.5f);
		int id = guard.GetComponent<AIKnowledge>().id;
		// A shot heard behind him: he runs there to search.
		AICoordinator.instance.ReportNoise(new Vector3(3f, 0f, -3f), 20f, NoiseType.Alarming);
		Assert.IsType<RunToOrder>(guard.GetComponent<AIKnowledge>().order);
		Vector3 position = guard.transform.position;
		awareness = guard.GetComponent<AISensors>().playerAwareness;
		// Saved with one order and a partial awareness in place, so both can be checked after the
		// reload.
		SaveManager.instance.SaveMissionData(false);
		Assert.Single(SaveManager.instance.missionProgressSaveData.enemiesInfo);

		// The game reloads the level from that save.
		LevelTransition.instance.ReloadFromLastSave();
		// The reload first clears gameHasStarted, so waiting only for it to be true could return
		// before the reload has happened.
		RunUntil(() => !MissionFlowManager.gameHasStarted);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Single(AICoordinator.instance.allAI);
		guard = AICoordinator.instance.allAI[0];
		// He must come back within 0.1 of where he was when the save was made.
		Assert.True(Near(guard, position, 0.1f));
		// As aware as he was, and growing again while she is in his sight.
		Assert.InRange(guard.GetComponent<AISensors>().playerAwareness, awareness, awareness + 0.05f);
		// The id, the first waypoint and the orders below are all expected to survive the save and
		// reload unchanged.
		Assert.Equal(id, guard.GetComponent<AIKnowledge>().id);
		Assert.Equal("WP0", guard.GetComponent<WaypointController>().initialWaypoint.name);
		Order order = guard.GetComponent<AIKnowledge>().order;
		Assert.IsType<RunToOrder>(order);
		// The search queued behind the run survives as the follow-up order.
		Assert.IsType<HeatMapInvestigationOrder>(order.followUpOrder);
		NoException();
	}
}
