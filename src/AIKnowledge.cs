/*
 * Keeps one AI's memory of known characters, its current target, order, investigations and status
 * flags, and derives its AIState from them. The owning instance recomputes the state every frame
 * and sends changes to other peers through the SyncState RPC; other peers only receive it. The
 * target is stored as an index into knownCharacters found by binary search, so the list must stay
 * sorted, and any re-sort should go through SortKnowCharacters. SaveData and LoadData write and
 * read flat key/value entries, and loading rebuilds the list before the target. Awake caches
 * health, locomotion and behaviour components only on the server.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using EnumOptimization;

public class AIKnowledge : Photon.MonoBehaviour {
	public const int ALNEVAN_AI_ID = -1;

	private static System.Predicate<CharacterMemory> ko;

	public AIState state;
	private AIState prevState;
	public AIType aiType;
	public AICivilianType civType;

	public bool waitingForConversation;

	public bool takedownable;

	public bool hasMarker;

	public bool beenInCombat;

	public int id;

	[HideInInspector]public float relocateTimeStamp;
	public List<CharacterMemory> knownCharacters;

	public SuspiciousInvestigation suspiciousInvestigation;
	public bool curiousInvestigation;

	public bool reinforcement;

	public bool ignoreCuriousInvestigations;

	public Faction faction = Faction.Police;

	/// <summary>
	/// Index of the current target in knownCharacters; any negative value means no target.
	/// </summary>
	private int _targetIndex = -1;

	public CharacterMemory target {
		get {
			// An index past the end can occur if the list shrank after the target was set; the
			// getter resets it to -1 and returns null.
			if (_targetIndex >= knownCharacters.Count) {
				Debug.LogError(prefix + "had a target index of someone who didn't exist in character memory. Setting target index to -1.");
				_targetIndex = -1;
			}
			return _targetIndex >= 0 ? knownCharacters[_targetIndex] : null;
		}
		set {
			if (!beenInCombat && value != null) {
				// the first time we are targetting someone, they might drop a conversation so do nothing until this
				beenInCombat = true;
				waitingForConversation = false;
			}
			// BinarySearch uses CharacterMemory's own comparison, so the list must already be
			// sorted by that order; a miss yields a negative index, which the getter reads as no
			// target.
			_targetIndex = knownCharacters.BinarySearch(value);
			// Builds a debug listing of every known character, with whether it equals the assigned
			// value, for the error logged below.
			string knownCharacterString = string.Empty;
			foreach (CharacterMemory kc in knownCharacters) {
				knownCharacterString += "[" + kc.name + " " + (kc == value) + "]";
			}
			if (_targetIndex == -1 && value != null) {
				Debug.LogError(prefix + "TARGETINDEX is -1. value: " + value.name + " kcs: " + knownCharacterString);
			}
		}
	}

	public bool Fleeing { get; private set; }
	public bool bribed { get; private set; }
	public Order order { get; set; }

	private AIHealth health = null;
	private AILocomotionController locomotionController = null;
	private BehaviourController behaviourController = null;

	public string prefix {
		get { return "<AI_" + id + "> "; }
	}

	void Awake () {
		bribed = false;
		if (GameInfo.isServer) {
			health = GetComponent<AIHealth>();
			behaviourController = GetComponent<BehaviourController>();
			locomotionController = GetComponent<AILocomotionController>();
		}
	}

	public void Init() {
		gameObject.name = prefix + gameObject.name;
	}

	void Update() {
		// Only the photon owner decides the state. The priority is combat (any target), then
		// investigating (own suspicious investigation, or registered with the coordinator as an
		// investigator), then patrolling.
		if (photonView.isMine) {
			if (target != null) {
                state = AIState.Combat;
			} else if (suspiciousInvestigation != null || AICoordinator.instance.investigators.Contains(gameObject)) {
                state = AIState.Investigating;
			} else {
                state = AIState.Patrolling;
			}

            // The RPC is sent only when the state changes, not every frame.
            if (state != prevState) {
				photonView.RPC("SyncState", PhotonTargets.Others, (int)state);
			}

			prevState = state;
		}

		if (suspiciousInvestigation != null) {
			MiscUtils.DrawDebugCircle(suspiciousInvestigation.position, 0.4f, Color.white);
		}

		// Exact type checks: subclasses of these order types do not count as player
		// investigations.
		bool playerInvestigation = order != null &&
			(order.GetType() == typeof(HeatMapInvestigationOrder) ||
			 order.GetType() == typeof(DeadBodyInvestigationOrder) ||
			 order.GetType() == typeof(ApproachLostTargetOrder));
		if (playerInvestigation) {
			MiscUtils.DrawDebugCircle(AICoordinator.instance.currentInvestigationPosition, 0.4f, Color.green);
		}

		if (playerInvestigation) {
			MiscUtils.DrawDebugCircle(AICoordinator.instance.currentInvestigationPosition, 0.4f, Color.black);
		}
	}

	void OnDrawGizmos() {
		// The server check comes first because health is assigned only on the server in Awake.
		if (GameInfo.isServer && MissionFlowManager.gameHasStarted && health.IsConscious() && target != null) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawRay(target.lastKnownPosition, Vector3.up * 2);
			MiscUtils.DrawDebugCircle(target.lastKnownPosition, 0.4f, Gizmos.color);
		}
	}

	public bool HasOrder() {
		return order != null;
	}

	/// <summary>
	/// Matches the exact runtime type only; an order derived from orderType returns false.
	/// </summary>
	public bool HasOrder(Type orderType) {
		return order != null && orderType == order.GetType();
	}

	public void GiveOrder(Order newOrder) {
		order = newOrder;
	}

	public void ClearOrder() {
		order = null;
	}

	public void BribeSmall() {
		bribed = true;
	}

	public CharacterMemory GetVisibleHostile() {
		// Find returns the first match in list order, so the sort order of knownCharacters decides
		// which hostile is picked.
		return knownCharacters.Find(x => x.threatLevel == ThreatLevel.Hostile && x.isVisible && x.isConscious && x.faction != faction);
	}

	public CharacterMemory GetVisibleArrest() {
		return knownCharacters.Find(x => x.threatLevel == ThreatLevel.Threatening && x.isVisible && x.isConscious && x.faction != faction);
	}

	public CharacterMemory GetRecentCriminal() {
		// Matches characters seen within the last 10 seconds, e.g. last seen at 95 s with
		// Time.time at 104 s gives 9, which qualifies.
		return knownCharacters.Find(x => (x.lockpicking || x.trespassing) && Time.time - x.timeLastSeen < 10 && x.isConscious && x.faction != faction);
	}

	// if someone who's in combat knows about someone also in combat, get them
	// (who's target is visible)
	public CharacterMemory GetFriendlyTarget() {
		// Each match must be a same-faction ally whose own AIKnowledge target is visible; the
		// ally's target is returned, not the ally.
		var enemyKnowledge = knownCharacters.Find(x => x.isVisible && x.isConscious && x.isInCombat && x.faction == faction && x.gameObject.GetComponent<AIKnowledge>().target != null && x.gameObject.GetComponent<AIKnowledge>().target.isVisible);
		return enemyKnowledge != null ? enemyKnowledge.gameObject.GetComponent<AIKnowledge>().target : null;
	}

	public bool IsInCombat() {
		return state == AIState.Combat;
	}

	public bool IsArresting() {
		// Non-owner instances always report false.
		return photonView.isMine ? target != null && target.threatLevel == ThreatLevel.Threatening : false;
	}

	public bool IsInvestigating() {
		return state == AIState.Investigating;
	}

	public CharacterMemory GetPlayerMemory() {
		return knownCharacters.Find(x => x.gameObject.CompareTag("Player"));
	}

	public float SecsSincePlayerSeen() {
		CharacterMemory playerMemory = GetPlayerMemory();
		if (playerMemory == null) {
			// Returning float.MaxValue makes any "seen within N seconds" comparison fail when the
			// player is unknown.
			return float.MaxValue;
		}
		return Time.time - playerMemory.timeLastSeen;
	}

	public void StartCuriousInvestigation(Vector3 point) {
		if (ignoreCuriousInvestigations) { return; }
		// Uses locomotionController and behaviourController, which Awake sets only on the server.
		Vector3 investigationDirection = MiscUtils.NormalizeXZ(point - transform.position);
		locomotionController.TurnTo(investigationDirection);
		curiousInvestigation = true;
		behaviourController.ManualInterrupt();
	}

	public void StartSuspiciousInvestigation(Vector3 point) {
		suspiciousInvestigation = new SuspiciousInvestigation(point);
		behaviourController.ManualInterrupt();
	}

	public void Flee() {
		Debug.Log("Flee()");
		Fleeing = true;
		// Replaces whatever order was held with a new flee order chain before notifying the
		// coordinator.
		Order order = Order.CreateFleeOrderChain(this.gameObject);
		GiveOrder(order);

		AICoordinator.instance.FireAIFleeEvent(gameObject);
	}

	public void SortKnowCharacters() {
		// Sorting moves entries, so the stored index would point at a different memory; the target
		// reference is captured first and searched again afterwards.
		CharacterMemory target = this.target;
		knownCharacters.Sort();
		if (target != null) {
			this.target = target;
		}
	}

	[RPC] void SyncState(int stateInt) {
		state = (AIState)stateInt;
	}

	/// <summary>
	/// Member names serve as save keys via ToString, so renaming a member changes the keys that
	/// LoadData looks up.
	/// </summary>
	private enum SavedAIKnowledgeData {
		faction,
		bribed,
		state,
		knownCharactersCount,
		knownCharacters,
		target,
		beenInCombat,
		curiousInvestigation
	}
	
	public void SaveData(ref MissionSaveData dataObject) {
		StringBuilder serializer = SaveSerialization.GetNewSerializer();
		
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.faction.ToString(), faction);
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.bribed.ToString(), bribed);
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.state.ToString(), state);
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.beenInCombat.ToString(), beenInCombat);
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.curiousInvestigation.ToString(), curiousInvestigation);
		
		// known characters saving.
		SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.knownCharactersCount.ToString(), knownCharacters.Count);
		for(int i = 0; i < knownCharacters.Count; i++) {
			// Each memory is written under its own numbered key, e.g. knownCharacters0,
			// knownCharacters1.
			CharacterMemory.SerializeCharacterMemory(ref serializer, knownCharacters[i], SavedAIKnowledgeData.knownCharacters.ToString() + i);
		}
		// The target entry is written as a flag first, followed by a full copy of the memory under
		// the same key name.
		if(target != null) {
			SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.target.ToString(), "true");
			CharacterMemory.SerializeCharacterMemory(ref serializer, target, SavedAIKnowledgeData.target.ToString());
		} else {
			SaveSerialization.Append(ref serializer, SavedAIKnowledgeData.target.ToString(), "null");
		}
		
		SaveManager.instance.AppendToLastAI(ref dataObject, serializer.ToString());
	}
		
	public void LoadData(params object[] data) {
		SaveDictionary dictionary = SaveSerialization.DecodeSaveData(data[0]);
		
		faction = (Faction)Enum.Parse(typeof(Faction), dictionary[SavedAIKnowledgeData.faction.ToString()]);
		state = (AIState)Enum.Parse(typeof(AIState), dictionary[SavedAIKnowledgeData.state.ToString()]);
		beenInCombat = Boolean.Parse(dictionary[SavedAIKnowledgeData.beenInCombat.ToString()]);
		curiousInvestigation = Boolean.Parse(dictionary[SavedAIKnowledgeData.curiousInvestigation.ToString()]);
		
		string bribedString = dictionary[SavedAIKnowledgeData.bribed.ToString()];
		if(bribedString == "true") {
			BribeSmall();
		}
		
		// Fetched directly because the behaviourController field is filled only on the server.
		BehaviourController behaviourController = GetComponent<BehaviourController>();
		behaviourController.ManualInterrupt();
		
		// The list has to be fully rebuilt before the target is assigned, because the setter
		// binary-searches it.
		knownCharacters.Clear();
		int kcCount = int.Parse(dictionary[SavedAIKnowledgeData.knownCharactersCount.ToString()]);
		for(int i = 0; i < kcCount; i++) {
			CharacterMemory kc = CharacterMemory.DeserializeCharacterMemory(SavedAIKnowledgeData.knownCharacters.ToString() + i, dictionary);
			knownCharacters.Add(kc);
		}
		
		//now set target with the knowncharacters we just loaded (BinarySearching it oo)
		string targetString = dictionary[SavedAIKnowledgeData.target.ToString()];
		if(targetString != "null") {
			// The deserialized copy is a new object; the setter finds it in the list by
			// comparison, not by reference.
			target = CharacterMemory.DeserializeCharacterMemory(SavedAIKnowledgeData.target.ToString(), dictionary);
		} else {
			target = null;
		}
	}

	public void Disengage() {
		Debug.Log(prefix + "Disengaging");
		// The behaviour controller is interrupted only if at least one thing was actually cleared.
		bool notify = false;
		if (target != null) {
			target = null;
			notify = true;
		}
		if (order != null) {
			order = null;
			notify = true;
		}
		if (suspiciousInvestigation != null) {
			suspiciousInvestigation = null;
			notify = true;
		}
		if (curiousInvestigation) {
			curiousInvestigation = false;
			notify = true;
		}
		if (AICoordinator.instance.investigators.Contains(gameObject)) {
			AICoordinator.instance.investigators.Remove(gameObject);
			notify = true;
			// When the last investigator leaves, the coordinator's shared investigation is
			// stopped.
			if (AICoordinator.instance.investigators.Count == 0) {
				AICoordinator.instance.StopInvestigation();
			}
		}
		if (notify) {
			behaviourController.ManualInterrupt();
		}
	}
}
