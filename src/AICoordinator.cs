/*
 * Keeps the lists of spawned AI and runs shared investigations for them. Noises and visual events
 * are passed to each active AI whose sensors pick them up, and the Request methods start an
 * investigation, gather investigators and hand each one an order through AIKnowledge. FixedUpdate
 * counts the current investigation down and stops it when time runs out or no investigator is
 * conscious. In Exfiltrate missions outside the tutorial, Init turns on a perpetual investigation
 * that restarts after every stop. Other code reaches the coordinator through the static instance
 * set in Awake and registers AI with AddAI before they can sense or be ordered.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class AICoordinator : MonoBehaviour {
	/// <summary>
	/// Set in Awake; the static members such as AddAI and SpawnReinforcements read it, so they
	/// cannot work before Awake has run.
	/// </summary>
	public static AICoordinator instance;
	public delegate void AIFullAwarenessEventHandler(GameObject ai);
	public delegate void AIFleeEventHandler(GameObject ai);
	public event AIFullAwarenessEventHandler AIFullAwarenessEvent;
	public event AIFleeEventHandler AIFleeEvent;
	HeatMapManager heatMapManager;

	/// <summary>
	/// Set by Init; makes FixedUpdate start a new perpetual investigation after each stop, and
	/// makes StopInvestigation re-task all enemies instead of clearing the list.
	/// </summary>
	bool perpetualInvestigation;

	[HideInInspector]
	public InvestigationType currentInvestigation = InvestigationType.None;

	//the list of ai that are investigating. Might be null, don't rely on this for calculations
	[HideInInspector]
	public List<GameObject> investigators;

	/// <summary>
	/// AI that can sense and receive orders; RemoveAI takes an AI out of this list but leaves it in
	/// allAI, which only DespawnAI trims.
	/// </summary>
	public List<GameObject> activeAI {get; private set;}
	public List<GameObject> allAI {get; private set;}

	[HideInInspector]
	public float investigationTimeLeft;
	[HideInInspector]
	public Vector3 currentInvestigationPosition;

	public string investigationMessage {
		get {
			// Perpetual investigations show no countdown; otherwise 12.3 seconds left is shown as
			// "13 s left".
			string timeLeft = currentInvestigation == InvestigationType.PerpetualInvestigation ? String.Empty : Mathf.Ceil(investigationTimeLeft) + " s left";
			return "Investigation: " + currentInvestigation + " / " + timeLeft + " / "
				+ investigators.Count + " participants";
		}
	}

	[HideInInspector]
	public GameObject selecectedAI;
	[HideInInspector]
	public List<GameObject> investigatedDeadBodies;
	public AISpawnerEnemy[] enemySpawners;

	void Awake() {
		instance = this;
		activeAI = new List<GameObject>();
		allAI = new List<GameObject>();
		// Multiplayer clients stop here, so spawners, heatMapManager and investigatedDeadBodies
		// are set only on the server or in single player.
		if(!GameInfo.isServer && !GameInfo.IsSingle()) return;
		instance.enemySpawners = FindObjectsOfType<AISpawnerEnemy>();
		heatMapManager = this.GetComponent<HeatMapManager>() as HeatMapManager;
		investigatedDeadBodies = new List<GameObject>();
		GameObject[] despawners = GameObject.FindGameObjectsWithTag("AIDespawner");
		if(despawners.Length == 0)
			Debug.LogError("No despawners found in scene");
	}

	/// <summary>
	/// Called separately after Awake; only an Exfiltrate mission that is not the tutorial switches
	/// on the perpetual investigation.
	/// </summary>
	public void Init() {
		if(IsExfiltrate() && !GameInfo.IsTutorial()) {
			perpetualInvestigation = true;
			StartPerpetualInvestigation();
		}
	}

	void OnGUI() {
		// Debug overlay, centred at the top of the screen, shown only while an investigation runs.
		if(!CheatManager.instance.debuggingMode) return;
		if(currentInvestigation==InvestigationType.None) return;
		GUIContent label = new GUIContent(investigationMessage);
		Vector2 size = GUIStyles.Debugging.CalcSize(label);
		GUI.Label(new Rect(Screen.width/2f - size.x/2f, 10, size.x, 18f), label, GUIStyles.Debugging);
	}

	void FixedUpdate() {
		if(this.currentInvestigation != InvestigationType.None) {
			// Once the 60 s set by StartInvestigation run out the investigation stops, and a
			// perpetual one is restarted at once with a fresh 60 s.
			if(this.investigationTimeLeft <= 0) {
				StopInvestigation();
				if(perpetualInvestigation) {
					StartPerpetualInvestigation();
				}
			} else {
				this.investigationTimeLeft -= Time.deltaTime;
			}
		}
		// Checked again because the stop above may have reset the type; an empty investigator list
		// also finds no conscious AI and ends the investigation.
		if(this.currentInvestigation != InvestigationType.None) {
			if(investigators.Find(o => o.GetComponent<AIHealth>().IsConscious()) == null) {
				this.StopInvestigation();
			}
		}
	}

	/// <summary>
	/// Ignored before the mission starts. Each active AI except the noise's source whose sensors
	/// can hear it at this range processes it, using the first audio zone within 0.5 units of the
	/// source.
	/// </summary>
	public void ReportNoise(Vector3 position, GameObject character, float range, NoiseType noiseType) {
		if(!MissionFlowManager.gameHasStarted)
			return;
		Noise noice = new Noise(position, character, range, noiseType);
		bool noiceHeard = false;
		List<GameObject> listeningAI = new List<GameObject>();
		AudioZone firstAudioZoneInRadius = AudioZoneManager.GetFirstAudioZoneInRadius(position, 0.5f);
		for(int i = 0; i < activeAI.Count; i++) {
			//Check if AI is not the one that produced it or the noise was reported directly from the AI
			if(activeAI[i] == noice.character) {
				continue;
			}
			var sensors = activeAI[i].GetComponent<AISensors>();
			if(sensors.CheckListening(noice.position, noice.range, firstAudioZoneInRadius)) {
				sensors.ProcessNoise(noice);
				noiceHeard = true;
				listeningAI.Add(activeAI[i]);
			}
		}
		// Any alarming noise that someone heard adds 5 investigation heat at its source.
		if(noiceHeard && noice.noiseType == NoiseType.Alarming) {
			heatMapManager.AddInvestigationHeat(noice.position, 5);
		}
		// For a suspicious noise only the listener nearest by path length investigates; civilians
		// and listeners whose path length comes back zero or negative are skipped. With listeners
		// at 8 and 5 the one at 5 is picked; on equal lengths the later one wins.
		if(noiceHeard && noice.noiseType == NoiseType.Suspicious) {
			GameObject closestAI = null;
			float closestDistance = float.MaxValue;
			for(int i = 0; i < listeningAI.Count; i++) {
				if (listeningAI[i].GetComponent<AIKnowledge>().aiType == AIType.Civilian) {
					continue;
				}
				Vector3 agentLocation = listeningAI[i].transform.position;
				float distance = MiscUtils.PathLength(agentLocation, position, AISensors.soundLayerMask);
				if (distance <= 0) {
					continue;
				}
				if(distance > closestDistance) {
					continue;
				}
				closestDistance = distance;
				closestAI = listeningAI[i];
			}
			if(closestAI != null) {
				RequestSuspiciousINoiseInvestigation(closestAI, noice);
			}
		}
	}

	/// <summary>
	/// No source character, so no AI is excluded from hearing it.
	/// </summary>
	public void ReportNoise(Vector3 position, float range, NoiseType noiseType) {
			ReportNoise(position, null, range, noiseType);
	}

	/// <summary>
	/// Each active AI except the character that can see the character processes the event; green
	/// and red debug lines show who saw it for one second.
	/// </summary>
	public void ReportVisualEvent(VisualEventContext visualEventContext, GameObject character) {
		if(!MissionFlowManager.gameHasStarted)
			return;
		VisualEvent visualEvent = new VisualEvent(visualEventContext, character);
		for(int i = 0; i < activeAI.Count; i++) {
			//Check if AI is not the one that produced it
			if(activeAI[i] == character) {
				continue;
			}
			if(activeAI[i].GetComponent<AISensors>().SeeCharacter(character)) {
				Debug.DrawLine(activeAI[i].transform.position+Vector3.up * 1.5f, character.transform.position + Vector3.up * 1.5f, Color.green, 1f);
				activeAI[i].GetComponent<AISensors>().ProcessVisualEvent(visualEvent, character);
			} else {
				Debug.DrawLine(activeAI[i].transform.position+Vector3.up * 1.5f, character.transform.position + Vector3.up * 1.5f, Color.red, 1f);
			}
		}
	}

	/// <summary>
	/// Handled by the chosen AI alone: it is not added to investigators and currentInvestigation is
	/// left as it is.
	/// </summary>
	public void RequestSuspiciousINoiseInvestigation(GameObject ai, Noise noise) {
		AIKnowledge knowledge = ai.GetComponent<AIKnowledge>();
		knowledge.StartSuspiciousInvestigation(noise.position);
	}

	/// <summary>
	/// The first AI runs to the noise and then continues with the heat-map order; every other
	/// investigator not already running to a point gets a heat-map order of its own.
	/// </summary>
	public void RequestAlarmingNoiseInvestigation(GameObject ai, Noise noise) {
		HeatMapInvestigationOrder hmio = new HeatMapInvestigationOrder();
		
		RunToOrder runToOrder = new RunToOrder(noise.position, hmio, 2f);
		StartInvestigation(InvestigationType.AlarmingNoise, noise.position);
		AddInvestigator(ai);

		AIKnowledge knowledge = ai.GetComponent<AIKnowledge>();
		knowledge.GiveOrder(runToOrder);

		for (int i = 0; i < investigators.Count; i++)
		{
			var investigator = investigators[i];
			AIKnowledge aik = investigator.GetComponent<AIKnowledge>();
			if(aik.HasOrder(typeof(RunToOrder))) continue;
			aik.GiveOrder(new HeatMapInvestigationOrder());
		}
	}

	/// <summary>
	/// Centres the investigation on the object tagged Player, and every investigator, including
	/// ones from earlier investigations, gets a fresh heat-map order.
	/// </summary>
	public void RequestPostStunInvestigation(GameObject ai) {
		var playerGo = GameObject.FindGameObjectWithTag("Player");
		Vector3 investigationPoint = playerGo.transform.position;

		StartInvestigation(InvestigationType.PostStun, investigationPoint);
		AddInvestigator(ai);

		for (int i = 0; i < investigators.Count; i++)
		{
			var investigator = investigators[i];
			AIKnowledge aik = investigator.GetComponent<AIKnowledge>();
			HeatMapInvestigationOrder hmio = new HeatMapInvestigationOrder();
			aik.GiveOrder(hmio);
		}
	}

	/// <summary>
	/// Only one enemy approaches a lost target's last known position at a time; if another already
	/// has that order, this AI gets overwatch and no new investigation starts, though it is still
	/// added as an investigator.
	/// </summary>
	public void RequestLostTargetInvestigation(GameObject ai) {
		var knowledge = ai.GetComponent<AIKnowledge>();
		AddInvestigator(ai);
		if(!SomeoneIsApprochingLostTarget()) {
			CharacterMemory memory = ai.GetComponent<AIKnowledge>().target;
			HeatMapInvestigationOrder hmio = new HeatMapInvestigationOrder();
			ApproachLostTargetOrder ap = new ApproachLostTargetOrder(hmio);
			StartInvestigation(InvestigationType.LostTarget, memory.lastKnownPosition);
			AddInvestigator(ai);
			knowledge.GiveOrder(ap);
		} else {
			HeatMapInvestigationOrder hmio = new HeatMapInvestigationOrder();
			OverwatchOrder overwatchOrder = new OverwatchOrder(hmio);
			knowledge.GiveOrder(overwatchOrder);
		}
	}
	public bool SomeoneIsApprochingLostTarget() {
		List<GameObject> ais = GetEnemies();
		
		return ais.Find(o => o.GetComponent<AIKnowledge>().HasOrder(typeof(ApproachLostTargetOrder))) != null;
	}

	/// <summary>
	/// Each body is handled once; a body already in the list is ignored, so repeat sightings do
	/// nothing.
	/// </summary>
	public void RequestDeadBodyInvestigationPhase1(GameObject deadBody, GameObject ai) {
		if(investigatedDeadBodies.Contains(deadBody)) {
			return;
		}
		investigatedDeadBodies.Add(deadBody);
		StartInvestigation(InvestigationType.DeadBody, deadBody.transform.position);
		AddInvestigator(ai);
		// A body within 2 units of one already investigated skips walking to the body and goes
		// straight to phase 2.
		if(IsDeadBodyIsNearOtherDeadBody(deadBody)) {
			Debug.Log("Dead body too close to other deadbody. Skipping phase 1");
			RequestDeadBodyInvestigationPhase2(ai);
		} else {
			HeatMapInvestigationOrder hmio = new HeatMapInvestigationOrder();
			DeadBodyInvestigationOrder dbio = new DeadBodyInvestigationOrder(deadBody.transform.position, hmio);
			ai.GetComponent<AIKnowledge>().GiveOrder(dbio);
		}
	}

	/// <summary>
	/// Adds up to three enemies near the AI, then gives every investigator a heat-map order.
	/// </summary>
	public void RequestDeadBodyInvestigationPhase2(GameObject ai) {
		List<GameObject> closestAIs = FindClosestAIs(ai.transform.position, 3);
		AddInvestigators(closestAIs);
		for (int i = 0; i < investigators.Count; i++)
		{
			var investigator = investigators[i];
			AIKnowledge aik = investigator.GetComponent<AIKnowledge>();
			aik.GiveOrder(new HeatMapInvestigationOrder());
		}
	}

	/// <summary>
	/// The body itself is skipped because phase 1 adds it to the list first; any exception while
	/// reading positions is logged and the answer falls back to false.
	/// </summary>
	bool IsDeadBodyIsNearOtherDeadBody(GameObject deadBody) {
		try {
			for (int i = 0; i < investigatedDeadBodies.Count; i++)
			{
				if(investigatedDeadBodies[i] == deadBody) {
					continue;
				}
				if(MiscUtils.WithinDistance(investigatedDeadBodies[i].transform.position, deadBody.transform.position, 2)) {
					return true;
				}
			}
		} catch (Exception e) {
			Debug.LogError(e);
		}
		return false;
	}

	/// <summary>
	/// Reinforcements and enemies whose nav-mesh path from the alarm is between 0 and 10 units join
	/// the investigators, and each one quickly unholsters. Whoever is first in the list, possibly
	/// an AI from an earlier investigation, gets the triggered-alarm order chain. Reinforcements
	/// and chasers are forced onto the Player target, and anyone else gets a heat-map order.
	/// </summary>
	public void RequestAlarmInvestigation(AlarmInteractable alarm) {
		DateTime start = System.DateTime.Now;
		StartInvestigation(InvestigationType.AlarmSetOff, alarm.transform.position);
		List<GameObject> reinforcements = SpawnReinforcements(alarm);
		AddInvestigators(reinforcements);
		// Samples the nav mesh within 4 units of the alarm so that path lengths start from a
		// walkable point.
		Vector3 alarmNavMeshSample = MiscUtils.SampleNavMesh(alarm.transform.position, 4, AILocomotionController.navLayerMask);
		List<GameObject> chasers = GetEnemies().FindAll(ai => {
			float dist = MiscUtils.PathLength(alarmNavMeshSample, ai.transform.position, AILocomotionController.navLayerMask);
			return dist > 0 && dist < 10;
		});
		AddInvestigators(chasers);
		for (int i = 0; i < investigators.Count; i++) {
			var investigator = investigators[i];
			if (investigator == null) {
				continue;
			}
			var animCtrl = investigator.GetComponent<AIAnimationController>();
			var weaponCtrl = investigator.GetComponent<AIWeaponController>();
			if(weaponCtrl.IsHolstered) {
				animCtrl.FastUnholster();
			}
			AIKnowledge aik = investigator.GetComponent<AIKnowledge>();
			if(i == 0) {
				aik.GiveOrder(Order.CreateTriggeredAlarmOrderChainA(alarm));
			} else if (chasers.Contains(investigator) || reinforcements.Contains(investigator)) {
				var sensors = investigator.GetComponent<AISensors>();
				sensors.ForceTarget(GameObject.FindGameObjectWithTag("Player"), false);
			} else {
				aik.GiveOrder(new HeatMapInvestigationOrder());
			}
		}
		Debug.Log("Time spawning reinforcemnts: " + (System.DateTime.Now - start));
	}

	public void RequestSuspiciousContextInvestigation() {
		Debug.Log("Requesting SUSPICIOUS CONTEXT investigation");
	}

	public void RequestAlarmingContextInvestigation() {
		Debug.Log("Requesting ALARMING CONTEXT investigation");
	}

	/// <summary>
	/// Only one arrest at a time: if any active AI is approaching or performing an arrest, the
	/// request is dropped. Otherwise the chain is given and the AI's BehaviourController is
	/// interrupted.
	/// </summary>
	public void RequestArrest(GameObject ai) {
		var aiKnowledge = ai.GetComponent<AIKnowledge>();
		var otherArrester = activeAI.Find(x => {
			var otherKnowledge = x.GetComponent<AIKnowledge>();
			return otherKnowledge.HasOrder(typeof(ApproachArrestOrder)) || otherKnowledge.HasOrder(typeof(PerformArrestOrder));
		});
		if(otherArrester) {
			return;
		}
		Order orderChain = Order.CreateArrestOrderChain(ai);
		aiKnowledge.GiveOrder(orderChain);
		ai.GetComponent<BehaviourController>().ManualInterrupt();
	}

	/// <summary>
	/// Static, so spawners can register AI through the instance; the AI goes into both the active
	/// and the all lists.
	/// </summary>
	public static void AddAI(GameObject ai) {
		instance.activeAI.Add(ai);
		instance.allAI.Add(ai);
	}

    /// <summary>
    /// Keeps the AI in allAI, so SpawnReinforcements still counts it if it is a conscious
    /// reinforcement.
    /// </summary>
    public void RemoveAI(GameObject ai) {
        investigators.Remove(ai);
        activeAI.Remove(ai);
    }

    /// <summary>
    /// Destroys the AI's detectometer and removes it from every active AI's known characters,
    /// re-sorting them. It then drops the AI from all lists and hacker tags, and destroys it over
    /// Photon in multiplayer or locally otherwise.
    /// </summary>
    public void DespawnAI(GameObject ai) {
        AISensors aiSenors = ai.GetComponent<AISensors>();
        aiSenors.detectometer.Destroy();
        for (int i = 0; i < activeAI.Count; i++) {
            GameObject AIGameObject = activeAI[i];
            AIKnowledge aiKnowlege = AIGameObject.GetComponent<AIKnowledge>();
            aiKnowlege.knownCharacters.RemoveAll(x => x.gameObject == ai);
            aiKnowlege.SortKnowCharacters();
        }
        allAI.Remove(ai);
        RemoveAI(ai);

		HackerTagTool.instance.TryRemoveTagFromAi(ai);
		if (GameInfo.IsMulti())	{
			PhotonNetwork.Destroy(ai);
		} else {
        	Destroy(ai);
		}
    }

    protected void DespawnAllAI() {
        // Copies the list first because DespawnAI removes entries from activeAI during the loop.
        GameObject[] activeAI_ = activeAI.ToArray();
        for (int i = 0; i < activeAI_.Length; i++) {
            DespawnAI(activeAI_[i]);
        }
    }

    /// <summary>
    /// Returns up to x enemies within baked distance 30 of the point, unsorted. The first x in
    /// range are taken as they come. After that, a candidate replaces the first kept entry that is
    /// farther than it: with x = 2, kept 10 and 20, a candidate at 15 replaces 20, giving 10 and
    /// 15.
    /// </summary>
    public List<GameObject> FindClosestAIs(Vector3 point, int x) {
		List<GameObject> ais = GetEnemies();
		List<GameObject> closestAIs = new List<GameObject>();
		for (int i = 0; i < ais.Count; i++)
		{
			float aiDistance = heatMapManager.BakedDistance(ais[i].transform.position, point);
			if(aiDistance > 30) {
				continue;
			}
			if(closestAIs.Count < x) {
				closestAIs.Add(ais[i]);
				continue;
			}
			for (int j = 0; j < closestAIs.Count; j++)
			{
				float closest_jAIDistance = heatMapManager.BakedDistance(closestAIs[j].transform.position, point);
				float closest_iAIDistance = heatMapManager.BakedDistance(ais[i].transform.position, point);
				if(closest_iAIDistance >= closest_jAIDistance) {
					continue;
				}
				closestAIs[j] = ais[i];
				break;
			}
		}
		return closestAIs;
	}

	/// <summary>
	/// With x = 1 this is the nearest enemy within 30, or null.
	/// </summary>
	public GameObject FindClosestAI(Vector3 point) {
		List<GameObject> closestAIs = FindClosestAIs(point, 1);
		return closestAIs.Count > 0 ? closestAIs[0] : null;
	}

	/// <summary>
	/// Creates the investigator list on first use; adds the AI without a duplicate check and gives
	/// it the order.
	/// </summary>
	public void AddAIToHeatMapInvestigationOrder(GameObject ai, HeatMapInvestigationOrder hmio) {
		if(investigators == null) {
			investigators = new List<GameObject>();
		}
		investigators.Add(ai);
		AIKnowledge aiKnowledge = ai.GetComponent<AIKnowledge>();
		aiKnowledge.GiveOrder(hmio);
	}

	/// <summary>
	/// Each start overwrites the type and position and resets the timer to 60 s, but keeps the
	/// current investigators.
	/// </summary>
	void StartInvestigation(InvestigationType type, Vector3 position) {
		this.currentInvestigation = type;
		this.currentInvestigationPosition = position;
		this.investigationTimeLeft = 60f;
	}

	void StartPerpetualInvestigation() {
		var perpetualInvestigationPoint = GetPerpetualInvestigationPoint();
		StartInvestigation(InvestigationType.PerpetualInvestigation, perpetualInvestigationPoint);
	}

	/// <summary>
	/// Returns early if no investigator list exists yet. In perpetual mode every enemy becomes an
	/// investigator again: non-reinforcements get a new heat-map order, reinforcements have their
	/// orders cleared, and the type stays perpetual. Otherwise all orders are cleared, the list is
	/// emptied and the type becomes None. The heat-map rings and investigation heat are reset in
	/// both cases.
	/// </summary>
	public void StopInvestigation() {
		if(investigators == null) {
			return;
		}
		if(perpetualInvestigation) {
			investigators = GetEnemies();
			for (int i = 0; i < investigators.Count; i++)
			{
				var investigator = investigators[i];
				if(investigator == null) {
					continue;
				}
				var aiKnowledge = investigator.GetComponent<AIKnowledge>();
				if(!aiKnowledge.reinforcement) {
					aiKnowledge.GiveOrder(new HeatMapInvestigationOrder());
				} else {
					aiKnowledge.ClearOrder();
				}
			}
			this.currentInvestigation = InvestigationType.PerpetualInvestigation;
		} else {
			for (int i = 0; i < investigators.Count; i++)
			{
				var investigator = investigators[i];
				if(investigator == null) {
					continue;
				}
				var aiKnowledge = investigator.GetComponent<AIKnowledge>();
				aiKnowledge.ClearOrder();
			}
			this.investigators.Clear();
			this.currentInvestigation = InvestigationType.None;
		}
		heatMapManager.ResetRings();
		heatMapManager.ResetInvestigationHeatMap();
	}

	/// <summary>
	/// Uses the object named PerpetualInvestigationPoint, otherwise the spawner tagged
	/// AgentOwnedSpawner with a warning, and otherwise Vector3.zero.
	/// </summary>
	static Vector3 GetPerpetualInvestigationPoint() {
		GameObject perpetualInvestigationGO = GameObject.Find("PerpetualInvestigationPoint");
		Vector3 perpetualInvestigationPoint = Vector3.zero;
		if(perpetualInvestigationGO != null) {
			perpetualInvestigationPoint = perpetualInvestigationGO.transform.position;
		} else {
			GameObject AgentOwnedSpawner = GameObject.FindGameObjectWithTag("AgentOwnedSpawner");
			if(AgentOwnedSpawner == null) return perpetualInvestigationPoint;
			Debug.LogWarning("Didn't find a PerpetualInvestigationPoint. Using agent spawner position. ");
			perpetualInvestigationPoint = AgentOwnedSpawner.transform.position;
		}
		return perpetualInvestigationPoint;
	}

	/// <summary>
	/// Reads the mission type from the InfoLevel-tagged object; if it is missing or reading it
	/// throws, an error is logged and the mission counts as not Exfiltrate.
	/// </summary>
	static bool IsExfiltrate() {
		try {
			var infoLevel = GameObject.FindGameObjectWithTag("InfoLevel");
			if(infoLevel != null) {
				return infoLevel.GetComponent<InfoLevel>().missionType == Objective.MissionType.Exfiltrate;
			}
		} catch(Exception e) {
			Debug.LogException(e);
		}
		Debug.LogError("Could not find mission type. ");
		return false;
	}

	void AddInvestigator(GameObject ai) {
		if(!investigators.Contains(ai)) {
			investigators.Add(ai);
		}
	}

	void AddInvestigators(List<GameObject> aiList) {
		for (int i = 0; i < aiList.Count; i++)
		{
			var ai = aiList[i];
			AddInvestigator(ai);
		}
	}

	/// <summary>
	/// Marks the AI as a footprint witness before raising the event.
	/// </summary>
	public void FireAIFullAwarenessEvent(GameObject ai) {
		FootprintManager.instance.SetWitness(ai);
		if(AIFullAwarenessEvent != null) {
			AIFullAwarenessEvent(ai);
		}
	}

	public void FireAIFleeEvent(GameObject ai) {
		if(AIFleeEvent != null) {
			AIFleeEvent(ai);
		}
	}

	public bool IsAIArresting() {
		return activeAI.Find(ai => {
			var aiKnowledge = ai.GetComponent<AIKnowledge>();
			return aiKnowledge.IsArresting();
		}) != null;
	}

	/// <summary>
	/// Builds a new list on each call with only the active enemies, leaving out civilians.
	/// </summary>
	public List<GameObject> GetEnemies() {
		return activeAI.FindAll(ai => ai.GetComponent<AIKnowledge>().aiType == AIType.Enemy);
	}

	public static AISpawnerEnemy[] OnMissionEventSpawners() {
		return Array.FindAll(instance.enemySpawners, spawner => spawner.spawnerType == EnemySpawnerType.OnMissionEvent);
	}

	public static AISpawnerEnemy[] OnReinforcementsSpawners() {
		return Array.FindAll(instance.enemySpawners, spawner => spawner.spawnerType == EnemySpawnerType.OnReinforcements);
	}

	/// <summary>
	/// Tops the count of conscious reinforcements in allAI up to 3; with one alive, two are
	/// spawned, and with three or more none are. The spawner's Init runs after each Spawn. A null
	/// spawn is logged and skipped, so the result can hold fewer than three.
	/// </summary>
	public static List<GameObject> SpawnReinforcements(AlarmInteractable alarm) {
		AISpawnerEnemy reinforcementSpawner = alarm.reinforcementSpawner;
		List<GameObject> existingReinforcements = instance.allAI.FindAll(ai => {
			var knowledge = ai.GetComponent<AIKnowledge>();
			var health = ai.GetComponent<AIHealth>();
			return knowledge.reinforcement && health.IsConscious();
		});
		List<GameObject> reinforcements = new List<GameObject>(existingReinforcements);
		int numEnemies = 3;
		for (int i = 0, len = numEnemies - existingReinforcements.Count; i < len; i++) {
			GameObject ai = reinforcementSpawner.Spawn();
			reinforcementSpawner.Init();
			if(ai == null) {
				Debug.LogError("AI was null");
				continue;
			}
			if(ai.GetComponent<AIKnowledge>() == null) {
				Debug.LogError("AIKnowledge was null");
			}
			ai.GetComponent<AIKnowledge>().reinforcement = true;
			reinforcements.Add(ai);
		}
		return reinforcements;
	}

	/// <summary>
	/// Picks the reinforcement spawner with the shortest nav-mesh path from the point, and logs a
	/// warning when the path length comes back negative. If no spawner is reachable, it falls back
	/// to straight-line distance.
	/// </summary>
	public static AISpawnerEnemy GetNearestReinforcementSpawner(Vector3 point) {
		AISpawnerEnemy[] spawners = OnReinforcementsSpawners();
		if(spawners.Length == 0) {
			Debug.LogError("No reinforcement spawners found in the scene");
			return null;
		}
		AISpawnerEnemy closestSpawner = null;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < spawners.Length; i++)
		{
			AISpawnerEnemy spawner = spawners[i];
			Vector3 pointNavMeshSample = MiscUtils.SampleNavMesh(point, 4, AILocomotionController.navLayerMask);
			Vector3 spawnerNavMeshSample = MiscUtils.SampleNavMesh(spawner.transform.position, 4, AILocomotionController.navLayerMask);
			float d = MiscUtils.PathLength(pointNavMeshSample, spawnerNavMeshSample, AILocomotionController.navLayerMask);
			if(d < 0) {
				Debug.LogWarning("Could not find a path between " + point + " and " + spawner.transform.position);
			}
			if(d < 0 || d >= closestDistance) {
				continue;
			}
			closestSpawner = spawners[i];
			closestDistance = d;
		}
		if(closestSpawner == null) {
			Debug.LogWarning("Couldn't find one by pathfinding. Using closest by euclidian distance instead.");
			foreach (AISpawnerEnemy spawner in spawners) {
				float d = Vector3.Distance(point, spawner.transform.position);
				if(d < 0 || d >= closestDistance) {
					continue;
				}
				closestSpawner = spawner;
				closestDistance = d;
			}
		}

		if (closestSpawner == null) {
			Debug.LogError(spawners.Length == 0 ? "No reinforcement spawners found in the scene" : "Could not find reinforcement spawner");
		}

		return closestSpawner;
	}


	/// <summary>
	/// Debug shortcut: keypad multiply despawns every active AI.
	/// </summary>
	void Update() {
		if(!CheatManager.instance.debuggingMode) return;
		if(Input.GetKeyDown(KeyCode.KeypadMultiply)) {
			DespawnAllAI();
		}
	}

	/// <summary>
	/// Civilians are disengaged too, since this walks every active AI.
	/// </summary>
	public void DisengageAll() {
		foreach (GameObject enemyAi in activeAI) {
			var enemyKnowledge = enemyAi.GetComponent<AIKnowledge>();
			enemyKnowledge.Disengage();
		}
	}

	/// <summary>
	/// Measures to the hip's horizontal position at the root's height, so how high the hip sits
	/// does not count.
	/// </summary>
	public GameObject[] GetAIInArea(Vector3 position, float range) {
		return activeAI.FindAll(x => {
			Joints joints = x.GetComponent<Joints>();
			Vector3 position2D = joints.hip.position;
			position2D.y = joints.transform.position.y;
			return MiscUtils.WithinDistance(position, position2D, range);
		}).ToArray();
	}

	/// <summary>
	/// Uses the full 3D distance to the hip, unlike GetAIInArea.
	/// </summary>
	public List<GameObject> GetAIInRadius(Vector3 position, float range) {
		return activeAI.FindAll(aiGo => {
			Joints aiJoints = aiGo.GetComponent<Joints>();
			return MiscUtils.WithinDistance(position, aiJoints.hip.position, range);
		});
	}
}
