/*
 * Tracks the mission's objectives on the server and mirrors them to the other players over Photon
 * RPCs, while a per-level objectives script chosen from the level name supplies the mission logic.
 * Awake sets the singleton and collects the scene's triggers. InitObjectivesManager then picks the
 * script and rebuilds objectives from the inspector list, and OnLevelStartServer starts a
 * repeating Timer that updates markers, ticks the script and invokes trigger functions by
 * reflection. Every objective lives in both listObjectives and missionObjectivesDict, and each add
 * or change must update both and raise OnObjectiveAdded or OnObjectiveUpdated. Saving flattens
 * objectives into keyed strings and records finished triggers by guid; loading reverses this and
 * pushes the result to clients.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;

public class MissionObjectiveManager : Photon.MonoBehaviour {

	// CONSTANTS
	public const float TIMER_TICK_TIME = 0.02f;

	// PUBLIC
	public static MissionObjectiveManager instance;
	public GameObject missionEvaluationHUD;						// Reference to the mission evaluation HUD used when evaluating in mission_done
	/// <summary>
	/// Fetched from missionEvaluationHUD in Awake, so the HUD reference must be assigned in the
	/// inspector. It is used by RunEvaluation and by the two MC stat-loading RPCs.
	/// </summary>
	MissionEvaluationManager missionEvaluationManager;
	
	/// <summary>
	/// Read only in InitObjectivesManager, and only for the Agent role, where it hooks the avatar's
	/// death to the mission-done screen and a level restart.
	/// </summary>
	[Tooltip("Respawn the player if she dies to the latest checkpoint")]
	public bool respawnIfDead = false;
	
	/// <summary>
	/// Raised at the end of every CallOnFinished, including the case where no stored fade delegate
	/// was waiting.
	/// </summary>
	public event FadeOutFinishedHandler FadeOutFinished;
	
	// EVENTS
	public delegate void FadeOutFinishedHandler();
	/// <summary>
	/// Raised when an objective first enters the collections, through AddNewObjective on the server
	/// or ReplicateObjective on clients. ReplicateAllObjectivesOnClient and loading from a save add
	/// entries without raising it.
	/// </summary>
	public System.Action<MissionObjectiveManager, Objective> OnObjectiveAdded;
	/// <summary>
	/// Raised only when a status or name actually changes, from SwitchState, ReplicateObjective and
	/// the UpdateGoal RPC handlers. Writes of the same value return early without firing it.
	/// </summary>
	public System.Action<MissionObjectiveManager, Objective> OnObjectiveUpdated;
	
	// PRIVATE
	// We keep a reference to the on fade out finished delegate
	// when an objective's trigger starts a fade we keep it here
	// when it's done we invoke it. It's cleared after so a second
	// invocation only logs an error
	EventDelegate fadeoutDel;
	/// <summary>
	/// Starts as the inspector-authored seed list and is later kept in step with
	/// missionObjectivesDict. Both hold the same Objective instances, so a status written through
	/// one is seen through the other.
	/// </summary>
	public List<Objective> listObjectives;

	/// <summary>
	/// Stays null until InitObjectivesManager runs. Timer, the level start and exit hooks, save,
	/// load and the popup helpers all dereference it, so InitObjectivesManager must come first.
	/// </summary>
	ObjectivesScript objectiveScript;                       	// A reference to the xxxscript attached to this gameobject which contains the coded objectives for this level
	
	// The list of trigger functions ACTIVE in this level/scene
	List<MissionObjectiveTrigger> listActiveTriggers;
	
	// Triggers found in the scene at level start, these will usually contain information about markers but always includes the objectiveID of the trigger
	// so that we can check when to display it and when not to.
	List<InteractableObject> listTriggers;
	
	// The list of trigger functions that have finished. Do not rely on this list to reconfigure stuff like removing markers/icons etc. This list should be used
	// when we want to see which functions have been done for achievements or for saving purposes.
	List<InteractableObject> listRemovedTriggers = new List<InteractableObject>();

	/// <summary>
	/// Keyed by idObjective. AddNewObjective and save loading refuse duplicate ids, and
	/// ReplicateAllObjectivesOnClient swaps in a whole new dictionary.
	/// </summary>
	Dictionary<string, Objective> missionObjectivesDict;    // Dictionary of objectives for lookup by objective ID

	/// <summary>
	/// Found by the "AIManager" tag in Awake, so that tagged object must exist with an
	/// AICoordinator attached.
	/// </summary>
	AICoordinator aiCoordinator;

	[Tooltip("Show or disable the gizmos")]
	public bool showGizmos = true;								// Used to show/hide debug gizmos of trigger functions etc.

	/// <summary>
	/// When set, the next Update calls the script's ExitLevel once and then clears the flag.
	/// </summary>
	public bool debugEndGame = false;
	
	/// <summary>
	/// These properties hand out the live collections, so callers that add or remove entries change
	/// this manager's state directly.
	/// </summary>
	public List<MissionObjectiveTrigger> ListActiveTriggers {
		get { return listActiveTriggers; }
	}

	public List<InteractableObject> ListTriggers {
		get { return listTriggers; }
	}

	public Dictionary<string, Objective> MissionObjectivesDict {
		get { return missionObjectivesDict; }
	}

	public AICoordinator AiCoordinator {
		get { return aiCoordinator; }
	}
	
	/// <summary>
	/// Created only in InitObjectivesManager for single player or a multiplayer server. It stays
	/// null on multiplayer clients, and so does DifficultyTracker.
	/// </summary>
	public PlayStyleTracker PlayStyleTracker { get; private set; }

	public DifficultyTracker DifficultyTracker { get; private set; }
	
	/// <summary>
	/// Runs before InitObjectivesManager. It prepares empty collections, keeps any
	/// inspector-authored objectives, and gathers every MissionObjectiveTrigger in the scene for
	/// marker handling.
	/// </summary>
	void Awake ()
	{
		instance = this;

		if (listObjectives == null)
			listObjectives = new List<Objective>();

		missionObjectivesDict = new Dictionary<string, Objective>();
		listActiveTriggers = new List<MissionObjectiveTrigger>();
		listTriggers = new List<InteractableObject>();

		// Throws if no object carries the "AIManager" tag or it lacks an AICoordinator.
		aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();

		// Obtain the list of triggers that we found and store so we can lookup on ID later when needed to remove/display markers etc.
		listTriggers = MiscUtils.GetInteractableObjectByType(typeof(MissionObjectiveTrigger));
		
		// Multiplayer clients discard the inspector seed, so their objectives arrive only through
		// the server's replication RPCs.
		if (GameInfo.IsMulti() && !GameInfo.isServer) {
			listObjectives.Clear ();
			missionObjectivesDict.Clear ();
		}

		missionEvaluationManager = missionEvaluationHUD.GetComponent<MissionEvaluationManager>();
	}

	/// <summary>
	/// Logs an error and returns null for an unknown id. Callers must null-check the result rather
	/// than relying on an exception.
	/// </summary>
	public Objective GetObjectiveByID(string id)
	{
		Objective obj;
		if(missionObjectivesDict.TryGetValue (id, out obj))
		{
			return obj;
		}
		else
		{
			Debug.LogError("Can't find objective with " + id);
			return null;
		}
	}

	/// <summary>
	/// Returns whether the objective with the given ID exists and is in the Active status.
	/// </summary>
	/// <returns><c>true</c>, if the objective is active, <c>false</c> otherwise.</returns>
	/// <param name="objectiveID">Objective name.</param>
	public bool IsObjectiveActive(string objectiveID) {
		// Returns false when the dictionary is missing or the id is unknown, so an unregistered
		// objective counts as inactive rather than as an error.
		if(missionObjectivesDict != null && missionObjectivesDict.ContainsKey(objectiveID))
			return missionObjectivesDict[objectiveID].status == Objective.Status.Active;
		else
			return false;
	}
	
	/// <summary>
	/// Returns the objective with the specified guid or null if that Objective doesn't exist.
	/// </summary>
	/// <returns>The objective by guid.</returns>
	/// <param name="guid">Guid.</param>
	public Objective GetObjectiveByGuid(string guid) {
		// Linear scan that matches on idObjective, the same key used by GetObjectiveByID. The
		// first match wins, and a miss returns null without logging.
		for (int i = 0; i < listObjectives.Count; i++) {
			if (listObjectives[i].idObjective == guid) {
				return listObjectives[i];
			}
		}
		
		return null;
	}

	public static void RefreshObjectivesHUD()
	{
		ObjectiveMessageScreen.instance.RefreshObjectives();
	}

	/// <summary>
	/// Must run before the level starts. It resolves the objectives script, rebuilds the objectives
	/// from the seed list, refreshes the HUD, optionally wires death-respawn, and creates the
	/// trackers on the authoritative side.
	/// </summary>
	public void InitObjectivesManager()
	{
		objectiveScript = GetCurrentObjectiveScript();

		// A snapshot is taken first because the Agent role clears the list and the dictionary
		// below, and AddObjective then fills them again from this copy.
		Objective[] objs = listObjectives.ToArray();

		if(GameInfo.gameRole == GameRole.Agent)
		{
			listObjectives.Clear ();
			missionObjectivesDict.Clear ();
		}

		for(int i = 0; i < objs.Length; i++)
		{
			Objective objective = objs[i];
			// Skips objectives meant for a different mission type. Because the dictionary fills as
			// objectives are added, a later entry that repeats an id already added from this
			// snapshot is skipped too.
			if(IsValidObjective(objective) && !missionObjectivesDict.ContainsKey(objective.idObjective))
			{
				string missionObjectiveName = string.Empty;
				// A translated name from the level script replaces the inspector text. Otherwise
				// the existing name is kept.
				if(objectiveScript.TryTranslateObjectiveName(objective.idObjective,out missionObjectiveName))
				{
					objective.name = missionObjectiveName;
				}
				// AddObjective does nothing unless this peer is the server, so on other peers the
				// collections are filled only by replication.
				AddObjective(objective.idObjective, objective.name, objective.status, objective.owner, objective.optional, objective.intelPoints, objective.hasMarker, objective.saveOnCompleted, objective.respawnOnFailure, objective.missionType, objective.gameMode);
			}
		}
		
		RefreshObjectivesHUD();

		if ( GameInfo.gameRole == GameRole.Agent ) {
			PlayerHealth ph = GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>();
			// On death the mission-done screen opens with the killed reason, and once that screen
			// reports it has finished the level restarts.
			if (respawnIfDead) {
				ph.PlayerDiesEvent += delegate {
					MissionDoneScreenManager.instance.ScreenHasFinished += delegate {
						LevelTransition.instance.RestartLevel();
					};
					
					MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.KatyaKilled);
				};
			}
		}
		
		// Trackers exist only where the game is authoritative, which means single player or the
		// multiplayer server. They sit on a child object named "Tracking".
		if(GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.isServer)) {
			GameObject tracking = new GameObject("Tracking");
			tracking.transform.parent = transform;
			DifficultyTracker = tracking.AddComponent<DifficultyTracker>();
			PlayStyleTracker = tracking.AddComponent<PlayStyleTracker>();
		}
	}
	
	// Add objective method
	// The visibilityOwner parameter tells us who the objective is visible to, NOTE that it's ALWAYS visible to the MC. Additionally
	// we also need to set who is complimentary of this change in the ObjectivesScript file for the level in the
	// syncLocalStoryInformationToOtherPlayer variable passed to the SwitchObjectiveState function. Be sure to use the same parameters.
	public static void AddObjective(string goalID, string text, Objective.Status status, 
		Objective.Owner visibilityOwner = Objective.Owner.None, bool optional = false, int intelPoints = 0, bool hasMarker = true, bool saveOnCompleted = false, 
		bool respawnOnFailure = false, Objective.MissionType missionType = Objective.MissionType.ALL, Objective.GameMode gameMode = Objective.GameMode.All)
	{
		// Only the server builds objectives. Clients receive them through the
		// ReplicateObjectiveOnClient RPC sent by AddNewObjective and through the display RPC
		// below.
		if (GameInfo.isServer) {
			Objective obj = new Objective();
			obj.idObjective = goalID;
			string prefix = string.Empty;
			// Agent and Hacker owners get a fixed label prefixed to the shown name, and every
			// other owner gets none. For example, a Hacker-owned text ends up as the Hacker label
			// followed by that text.
			switch(visibilityOwner)
			{
			case Objective.Owner.Agent:
				prefix = "(Katya) ";
				break;
			case Objective.Owner.Hacker:
				prefix = "(Alnevan) ";
				break;
			}
			obj.name = prefix + text;
			obj.status = status;
			obj.owner = visibilityOwner;
			obj.optional = optional;
			obj.intelPoints = intelPoints;
			obj.hasMarker = hasMarker;
			obj.saveOnCompleted = saveOnCompleted;
			obj.respawnOnFailure = respawnOnFailure;
			obj.missionType = missionType;
			obj.gameMode = gameMode;
			// The objective is registered before the display call, so the HUD message is requested
			// only for an id that is already present locally.
			instance.AddNewObjective(obj);
			instance.DisplayOrRemoveObjective(goalID,status);
		}
	}

	/// <summary>
	/// Registers locally and then always replicates. Even for a duplicate id the RPC is sent, and
	/// clients' ReplicateObjective treats it as a status update of their existing entry.
	/// </summary>
	private void AddNewObjective(Objective objective)
	{
		if (!MissionObjectivesDict.ContainsKey (objective.idObjective)) {
			MissionObjectivesDict.Add (objective.idObjective, objective);
			listObjectives.Add (objective);
			if (OnObjectiveAdded != null)
				OnObjectiveAdded (this, objective);
		} else {
			Debug.LogError ("ERROR: The id: " + objective.idObjective + " has already been added");
		}

		photonView.RPC ("ReplicateObjectiveOnClient", PhotonTargets.Others, new object[] { MiscUtils.ObjectToByteArray(objective, true) });
	}

	[RPC]
	void ReplicateObjectiveOnClient(byte[] objective)
	{
		// Deserializes the byte payload produced by MiscUtils.ObjectToByteArray back into an
		// Objective and merges it.
		ReplicateObjective (MiscUtils.ByteArrayToObject<Objective>(objective));
	}

	/// <summary>
	/// Merges by id. An unknown id is added to both collections, while a known id copies over only
	/// the status, leaving the name and other fields as they were. The HUD refreshes in both cases.
	/// </summary>
	void ReplicateObjective(Objective objective)
	{
		var foundObjective = listObjectives.FirstOrDefault (x => x.idObjective == objective.idObjective);

		if (foundObjective == null) {
			MissionObjectivesDict.Add (objective.idObjective, objective);
			listObjectives.Add (objective);			
			if (OnObjectiveAdded != null)
				OnObjectiveAdded (this, objective);
		} else {
			if(foundObjective.status != objective.status)
			{
				foundObjective.status = objective.status;
				if (OnObjectiveUpdated != null)
					OnObjectiveUpdated (this, foundObjective);
			}

		}
		RefreshObjectivesHUD();
	}
	
	/// <summary>
	/// Replaces both collections with the deserialized map. The list is rebuilt from the map's
	/// values so the two share instances. No added or updated events fire.
	/// </summary>
	[RPC]
	void ReplicateAllObjectivesOnClient(byte[] objectiveDictionary)
	{
		Dictionary<string, Objective> objMap = MiscUtils.ByteArrayToObject<Dictionary<string,Objective>>(objectiveDictionary);
		missionObjectivesDict = objMap;
		listObjectives = objMap.Values.ToList();

		RefreshObjectivesHUD();
	}

	/// <summary>
	/// An objective is valid when its mission type is ALL or equals the level's mission type.
	/// InfoLevel falls back to a lookup by the "InfoLevel" tag when the singleton is not yet set.
	/// </summary>
	public bool IsValidObjective(Objective obj)
	{
		InfoLevel lvl = InfoLevel.instance;

		if(lvl == null)
			lvl = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>();

		if (obj.missionType != Objective.MissionType.ALL && obj.missionType != lvl.missionType)
			return false;

		return true;
	}

	/// <summary>
	/// Returns the cached script when one exists. Otherwise it builds a fresh instance through the
	/// type's public parameterless constructor on every call, without caching it;
	/// InitObjectivesManager is what stores the result.
	/// </summary>
	public ObjectivesScript GetCurrentObjectiveScript()
	{
		if (objectiveScript != null) 
		{
			return objectiveScript;
		} else {
			System.Type type = GetCurrentObjectiveType();
			ObjectivesScript script = Activator.CreateInstance(type) as ObjectivesScript;
			return script;
		}
	}

	/// <summary>
	/// Maps the current level name to its objectives-script type. Several scene names share one
	/// type, for example "KBEHQ" and "KBEHQSub" both give Mission_KBEHQ, and any unlisted name
	/// falls back to ObjectivesCM.
	/// </summary>
	public static Type GetCurrentObjectiveType()
	{
		Type type = typeof(CM_Loft);
		
		string missionName = string.Empty;
		
		missionName = GameInfo.GetLevelName();
		
		switch(missionName)
		{
		case "CM_Loft":
			type = typeof(CM_Loft);
			break;
		case "CM_ConstructionSite":
			type = typeof(CM_ConstructionSite);
			break;
		case "CM_Corporate":
			type = typeof(CM_Corporate);
			break;
		case "CM_Interpol":
			type = typeof(CM_Interpol);
			break;
		case "KBEHQ":
		case "KBEHQSub":
			type = typeof(Mission_KBEHQ);
			break;
		case "HotelSafehouse":
			type = typeof(Mission_HotelSafehouse);
			break;
		case "Mission00_Mexico":
			type = typeof(Mission00_Mexico);
			break;
		case "Mission01_ConstructionSite":
		case "Mission01_Slotsholmen":
		case "Mission01_Christiansborg":
			type = typeof(Mission01_Copenhagen);
			break;
		case "Mission02_London":
			type = typeof(Mission02_London);
			break;
		case "Mission03_VatkovMansion":
			type = typeof(Mission03_Warsaw);
			break;
		case "Mission05_CeruleanOffices":
		case "Mission05_Spectrum":
			type = typeof(Mission05_California);
			break;
		case "Mission07_Paris":
			type = typeof(Mission07_Paris);
			break;
		case "Mission09_KBEHQ":
		case "Mission09_KBEHQSub":
			type = typeof(Mission09_Cyprus);
			break;
		case "Mission10_Russia" :
		case "Mission10_EchoHotel" :
			type = typeof(Mission10_Russia);
			break;
		default:
			type = typeof(ObjectivesCM);
			break;
		}

		return type;
	}

	/// <summary>
	/// Server-side level start. The level script starts first, then Timer begins immediately with
	/// no delay. Unlike StartTimerExplicitly, this does not cancel a Timer invoke that is already
	/// running.
	/// </summary>
	public void OnLevelStartServer()
	{
		objectiveScript.StartLevel();
		InvokeRepeating("Timer", 0, TIMER_TICK_TIME);
		gameObject.AddComponent<DeathFromBelow>();
	}

	public void OnLevelStartServerClient()
	{
		objectiveScript.StartLevelOnServerAndClient();
	}

	public void StartTimerExplicitly()
	{
		// Cancelling first keeps exactly one repeating Timer, since each InvokeRepeating call adds
		// another schedule.
		CancelInvoke("Timer");
		InvokeRepeating("Timer", 0, TIMER_TICK_TIME);
	}

	public void OnLevelExit()
	{
		objectiveScript.ExitLevel();
	}

	/// <summary>
	/// Does nothing until the mission flow has started. Each tick refreshes markers, ticks the
	/// level script, then handles active triggers.
	/// </summary>
	void Timer()
	{
		if (!MissionFlowManager.gameHasStarted)
			return;

		ManageObjectiveMarkers();
		objectiveScript.Timer();

		if(listActiveTriggers.Count > 0)
		{
			for(int i = 0; i < listActiveTriggers.Count; i++)
			{
				// A trigger whose objective is completed is dropped from the active list. Every
				// other active trigger has its script function invoked again on each tick.
				if(listActiveTriggers.Contains(listActiveTriggers[i]) && IsObjectiveCompleted(listActiveTriggers[i].objectiveId))
				{
					listActiveTriggers.Remove(listActiveTriggers[i]);
				} else {
					TriggerFunction(listActiveTriggers[i]);
				}
			}
		}
	}

	/// <summary>
	/// Only the Agent sees markers. An Active objective shows its trigger's marker once, guarded by
	/// IsShowingObjectiveMarker, and a Failed one removes it. Other statuses and triggers with
	/// unregistered ids are left untouched.
	/// </summary>
	void ManageObjectiveMarkers()
	{
		if(MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.Agent)
		{
			for(int i = 0; i < listTriggers.Count; i++)
			{
				// listTriggers was gathered by MissionObjectiveTrigger type in Awake, which is
				// what this cast relies on.
				MissionObjectiveTrigger trigger = listTriggers[i] as MissionObjectiveTrigger;

				if(missionObjectivesDict.ContainsKey(trigger.objectiveId))
				{
					switch(missionObjectivesDict[trigger.objectiveId].status)
					{
						case Objective.Status.Active :
							if(trigger.hasObjectiveMarker && !trigger.IsShowingObjectiveMarker)
							{
								trigger.ShowMarker(missionObjectivesDict[trigger.objectiveId].optional, missionObjectivesDict[trigger.objectiveId].name);
							}
							break;
						
						case Objective.Status.Failed :
							if(trigger.hasObjectiveMarker && trigger.IsShowingObjectiveMarker)
							{
								trigger.RemoveMarker();
							}
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Queues a trigger for per-tick invocation by Timer. A second add of the same trigger is
	/// rejected with an error log.
	/// </summary>
	public void AddTriggeredFunction(MissionObjectiveTrigger missionObjTrigger)
	{
		if(!listActiveTriggers.Contains(missionObjTrigger))
		{
			listActiveTriggers.Add(missionObjTrigger);
		} else {
			Debug.LogError("_listTriggers already contains trigger function: " + missionObjTrigger.SelectedFunction);
		}
	}

	/// <summary>
	/// Takes the trigger off the per-tick list and records it once in listRemovedTriggers, which
	/// SaveData writes out by guid. It optionally marks the trigger deactivated as well.
	/// </summary>
	public void RemoveTriggeredFunction(MissionObjectiveTrigger missionObjTrigger, bool deactivateTrigger = false)
	{
		Debug.Log("Removing triggered function: " + missionObjTrigger);
		if(listActiveTriggers.Contains(missionObjTrigger))
		{
			listActiveTriggers.Remove(missionObjTrigger);
		}

		if(!listRemovedTriggers.Contains(missionObjTrigger))
		{
			listRemovedTriggers.Add(missionObjTrigger);
		}
		
		if(deactivateTrigger)
		{
			missionObjTrigger.IsDeactivated = true;
		}
		
	}

	/// <summary>
	/// The trigger's SelectedFunction text must name a public method on the level script's type
	/// that takes the trigger as its single argument. If no such method exists, GetMethod returns
	/// null and the Invoke call throws.
	/// </summary>
	public void TriggerFunction(MissionObjectiveTrigger objectiveTrigger)
	{
		string functionName = objectiveTrigger.SelectedFunction.ToString();
		MethodInfo info = objectiveScript.GetType().GetMethod(functionName);
		info.Invoke(objectiveScript, new object[] {objectiveTrigger});
	}

	/// <summary>
	/// Parameterless variant with the same lookup, so the named method must be public and take no
	/// arguments.
	/// </summary>
	public void TriggerFunction(string functionName)
	{
		MethodInfo info = objectiveScript.GetType().GetMethod(functionName);
		info.Invoke(objectiveScript, null);
	}

	/// <summary>
	/// Scans the list by id. It returns false for an unknown id as well as for any status other
	/// than Completed.
	/// </summary>
	public bool IsObjectiveCompleted(string objectiveId)
	{
		for(int i = 0; i < listObjectives.Count; i++)
		{
			if(listObjectives[i].idObjective == objectiveId)
			{
				if(listObjectives[i].status == Objective.Status.Completed)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Switches the objective state.
	/// </summary>
	/// <param name="objectiveId">Objective identifier.</param>
	/// <param name="state">State.</param>
	/// <param name="showPlayerMessage">If set to <c>true</c> show player message.</param>
	public void SwitchObjectiveState(string objectiveId, Objective.Status state, bool showPlayerMessage = true)
	{
		SwitchState (objectiveId, state, showPlayerMessage);
		
		if (GameInfo.IsMulti())
			photonView.RPC("SwitchStateRPC", PhotonTargets.Others, new object[]{objectiveId, state.ToString(), showPlayerMessage});
	}
	
	/// <summary>
	/// Does nothing when the id is unknown or the status is unchanged, which makes repeated or
	/// echoed calls harmless. On Completed it may save, shows the message and clears the HUD entry.
	/// Hidden only clears the HUD entry.
	/// </summary>
	void SwitchState(string objectiveId, Objective.Status state, bool showPlayerMessage = true){

		if (missionObjectivesDict.ContainsKey (objectiveId) && state != missionObjectivesDict [objectiveId].status) {
			missionObjectivesDict [objectiveId].status = state;

			// Both collections are written. First throws if the id is in the dictionary but
			// missing from the list.
			Objective objective = listObjectives.First (o => o.idObjective == objectiveId);
			objective.status=state;
			
			if (state == Objective.Status.Completed) {
				// Only the Agent role saves, and only for objectives flagged saveOnCompleted.
				if (missionObjectivesDict [objectiveId].saveOnCompleted && GameInfo.gameRole == GameRole.Agent) {
					SaveManager.instance.SaveMissionData (false);
				}
				if (showPlayerMessage)
					ShowObjectiveCompleted (objectiveId);
				ObjectiveMessageScreen.instance.DestroyMessage(objectiveId);
			} else if (state == Objective.Status.Hidden) {
				ObjectiveMessageScreen.instance.DestroyMessage(objectiveId);
			}

			if (OnObjectiveUpdated != null)
				OnObjectiveUpdated (this, missionObjectivesDict [objectiveId]);
		}
	}

	void ShowObjectiveCompleted(string objectiveId)
	{
		PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, missionObjectivesDict[objectiveId].name);
	}

	[RPC]
	public void SwitchStateRPC(string objectiveId, string stateString, bool showPlayerMessage)
	{
		// Enum.Parse throws if the received name is not an Objective.Status member.
		Objective.Status state = (Objective.Status)System.Enum.Parse(typeof(Objective.Status), stateString);
		SwitchState(objectiveId, state, showPlayerMessage);
	}

	/// <summary>
	/// Runs only on the server, and only while no "EndMissionHUD" object exists, which stops a
	/// second run. Analytics are sent right away, while the evaluation waits for the mission-done
	/// screen to finish.
	/// </summary>
	public void RunMissionCompleted()
	{
		if (GameInfo.isServer && GameObject.FindGameObjectWithTag ("EndMissionHUD") == null) {
			MissionDoneScreenManager.instance.ScreenHasFinished += delegate {
				// Evaluation runs on the other players through the RPC and then locally, so every
				// peer closes the screen and evaluates.
				photonView.RPC ("RunEvaluation", PhotonTargets.Others);
				RunEvaluation ();
			};

			MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.MissionCompleted);

			Analytics.ClandestineAnalytics.SendEndSceneEvents();
			Analytics.ClandestineAnalytics.SendEndMissionEvents();
		}
	}

	[RPC]
	public void RunEvaluation()
	{
		// The done screen is closed before the evaluation starts.
		MissionDoneScreenManager.instance.DisableScreen();

		missionEvaluationManager.RunEvaluation();
	}

	[RPC]
	public void InitializeFootprintMC(byte[] ftData) {
		// Loads footprint stats from the received bytes and then shows the evaluation. The results
		// payload arrives through InitializeResultsMC and only loads its stats.
		missionEvaluationManager.missionEvaluationFootprints.LoadStatsMC(ftData);
		missionEvaluationManager.DisplayEvaluation();
	}

	[RPC]
	public void InitializeResultsMC(byte[] resultData) {
		missionEvaluationManager.missionEvaluationResults.LoadStatsMC(resultData);
	}

	/// <summary>
	/// Spawns a network marker at the custom position when requested, otherwise at the parent's
	/// position. It is rotated 90 degrees around X, parented, scaled to half size and registered
	/// with the compass.
	/// </summary>
	public GameObject AddObjectiveMarker(GameObject markerParent, MarkerHandler.ObjectiveType type, string tooltip, string objectiveId, bool hasCustomPosition = false, Vector3 pos = default(Vector3))
	{
		
		Vector3 instantiationPosition = hasCustomPosition ? pos : markerParent.transform.position;
		GameObject newObjectiveMarker = PhotonNetwork.Instantiate("ObjectiveMarker", instantiationPosition, Quaternion.Euler(90,0,0),0);
		newObjectiveMarker.transform.parent = markerParent.transform;
		newObjectiveMarker.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		newObjectiveMarker.GetComponent<MarkerHandler>().UpdateToNewValues(type, tooltip, objectiveId);
		
		CompassManager.instance.AddNewMarker(newObjectiveMarker);
		
		return newObjectiveMarker;
	}

	/// <summary>
	/// Counts either only optional objectives or only required ones, never both together.
	/// </summary>
	public int GetObjectiveCount (bool isOptionalObjectives) {
		return listObjectives.Count (objective => objective.optional == isOptionalObjectives);
	}

	/// <summary>
	/// Completed count divided by the count in the chosen group. For example, 3 of 4 required
	/// objectives done gives 0.75, and an empty group gives 0/0 = NaN, which is turned into 0.
	/// </summary>
	public float GetPercentageObjectivesCompleted(bool isOptionalObjectives) {//returns a percentage completed
		Objective[] objs = listObjectives.Where(objective => objective.optional == isOptionalObjectives).ToArray();
		int objectivesCompleted = objs.Count(objectve => objectve.status == Objective.Status.Completed);
		float result = (float)objectivesCompleted /(float)objs.Length;
		
		if (float.IsNaN(result))
			result = 0;
		else if (float.IsInfinity (result))
			result = 1;
		
		return Mathf.Clamp01(result);
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		OnPlayerIsConnected(newPlayer);
	}
	
	/// <summary>
	/// Only the master client answers. It sends every objective one at a time to the new player
	/// only, then lets the level script react.
	/// </summary>
	public void OnPlayerIsConnected(PhotonPlayer newPlayer) {
		if (!PhotonNetwork.isMasterClient)
			return;
		
		for (int i = 0; i < listObjectives.Count; i++) {
			photonView.RPC ("ReplicateObjectiveOnClient", newPlayer, new object[] { MiscUtils.ObjectToByteArray(listObjectives[i], true) });
		}
		
		if(objectiveScript != null)
			objectiveScript.OnPhotonPlayerConnected(newPlayer);
	}
	
	/// <summary>
	/// Only the master client forwards disconnects to the level script.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if(PhotonNetwork.isMasterClient)
			objectiveScript.OnPhotonPlayerDisconnected(otherPlayer);
	}

	/// <summary>
	/// The member names make up the save keys, so renaming or removing a member changes the keys
	/// SaveData writes and CopyObjectivesFromSaveFile reads.
	/// </summary>
	enum SavedObjectiveData {
		missionObjectivesDict,
		description,
		gameMode,
		idObjective,
		intelPoints,
		missionType,
		name,
		optional,
		owner,
		respawnOnFailure,
		saveOnCompleted,
		status
	}

	/// <summary>
	/// Writes the objective count, then each objective's fields under keys built from the
	/// missionObjectivesDict label, the field label and the index. It then appends the removed
	/// triggers' guids and the level script's own data.
	/// </summary>
	public void SaveData(ref MissionSaveData data) {
		StringBuilder sb = new StringBuilder();

		SaveSerialization.Append(ref sb, SavedObjectiveData.missionObjectivesDict + "Count", missionObjectivesDict.Count);

		// The for loop to save all the objective values
		int counter = 0;
		string missionObjectivesDictStr = SavedObjectiveData.missionObjectivesDict.ToString();
		// The counter runs 0 to Count-1 without gaps in dictionary order, which the loading loop
		// depends on when it rebuilds keys from the index.
		foreach (var item in missionObjectivesDict) {
			string counterString = counter.ToString();
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.description), counterString }), item.Value.description);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.gameMode), counterString }), item.Value.gameMode);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.idObjective), counterString }), item.Value.idObjective);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.intelPoints), counterString }), item.Value.intelPoints);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.missionType), counterString }), item.Value.missionType);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.name), counterString }), item.Value.name);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.optional), counterString }), item.Value.optional);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.owner), counterString }), item.Value.owner);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.respawnOnFailure), counterString }), item.Value.respawnOnFailure);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.saveOnCompleted), counterString }), item.Value.saveOnCompleted);
			SaveSerialization.Append(ref sb, MiscUtils.AppendString(new string[] { missionObjectivesDictStr, EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.status), counterString }), item.Value.status);

			counter += 1;
		}

		data.objectives = sb.ToString();

		// Here we gather the collection of removed triggers
		foreach (InteractableObject removedTrigger in listRemovedTriggers) {
			string removedTriggerGuid = SaveManager.GetGuid (removedTrigger);
			if (!string.IsNullOrEmpty (removedTriggerGuid)) {
				data.activeObjectiveTriggers.Add (removedTriggerGuid);
			}
		}

		objectiveScript.SaveData(ref data);
	}

	// Copies the saved objectives into the objective list and dictionary.
	// This can be needed in 2 cases
	// 1) Before bringing up the objectives on screen
	// 2) The clients can need to enquiry without bringing them on screen
	public void CopyObjectivesFromSaveFile(MissionSaveData data) {

		SaveDictionary sd = SaveSerialization.DecodeSaveData( data.objectives );

		// The for loop to read all the objective values
		int missionObjectivesDictCount = int.Parse(sd [SavedObjectiveData.missionObjectivesDict + "Count"]);
		for (int i = 0; i < missionObjectivesDictCount; i++) {

			// Then we read all the saved values passing them on 
			var objective = new Objective(){
				description = 	sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.description) + 	i],
				gameMode = 		EnumOptimization.Generics.Enum<Objective.GameMode>.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.gameMode) + 		i], false, true),
				idObjective = 	sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.idObjective) + 	i],
				intelPoints = 	int.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.intelPoints) + 	i]),
				missionType = 	EnumOptimization.Generics.Enum<Objective.MissionType>.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.missionType) + 	i], false, true),
				name = 			sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.name) + 			i],
				optional = 		bool.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.optional) + 		i]),
				owner = 		EnumOptimization.Generics.Enum<Objective.Owner>.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.owner) + 			i], false, true),
				respawnOnFailure = bool.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.respawnOnFailure) + 	i]),
				saveOnCompleted = 	bool.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.saveOnCompleted) + 		i]),
				status = 		EnumOptimization.Generics.Enum<Objective.Status>.Parse(sd [SavedObjectiveData.missionObjectivesDict + EnumOptimization.Generics.Enum<SavedObjectiveData>.ToString(SavedObjectiveData.status) + 		i], false, true)
			};

			// On a repeated id the first copy is kept, and the later one is logged and dropped.
			if (!missionObjectivesDict.ContainsKey (objective.idObjective)) {
				listObjectives.Add (objective);
				missionObjectivesDict.Add (objective.idObjective, objective);
			} else {
				Debug.LogError ("Is there two objectives with the same ID? This SHOULDN'T happen");
			}
		}
	}
	
	/// <summary>
	/// Optionally clears the current objectives, copies in the saved ones, then restores the
	/// removed triggers, runs the script's load, and in multiplayer has the master push everything
	/// to the other players.
	/// </summary>
	public void LoadData(MissionSaveData data, bool clearExistingObjectives) {
		if (clearExistingObjectives) {
			missionObjectivesDict.Clear ();

			listObjectives.Clear ();
		}

		CopyObjectivesFromSaveFile (data);

		// Saved triggers are restored only when this load is not a level transition, the save is
		// from version 5.1.0 or later, and the list is present.
		if (MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition &&
			(GameVersionUtil.StringToGV (data.gameVersion) >= GameVersion.V5_1_0) && 
		    data.activeObjectiveTriggers!=null) 
			
		{
			List<string> triggers= data.activeObjectiveTriggers;
			for (int i=0;i<triggers.Count;i++) 
			{
				// A guid that no longer resolves is logged and skipped. A resolved component that
				// is not a MissionObjectiveTrigger makes the cast throw.
				var comp=SaveManager.GetGuidComponent(triggers[i]);
				if(comp==null)
				{
					Debug.LogError ("The trigger from the save file hasn't been found in the save manager");
					continue;
				}
				
				listRemovedTriggers.Add((MissionObjectiveTrigger)comp) ;
				
			}
			
			
		}

		objectiveScript.LoadData(data);

		if (GameInfo.IsMulti() && PhotonNetwork.isMasterClient)
		{
			// The whole dictionary is sent in one RPC, which replaces the clients' collections,
			// and it is followed by the MC game-loaded notice.
			photonView.RPC("ReplicateAllObjectivesOnClient", PhotonTargets.Others, new object[]{MiscUtils.ObjectToByteArray(missionObjectivesDict, true)});
			photonView.RPC("NotifyMCGameLoaded", PhotonTargets.Others);
		}

		RefreshObjectivesHUD();
	}

	[RPC]
	public void NotifyMCGameLoaded()
	{
		if(objectiveScript != null)
			objectiveScript.NotifyMCGameLoaded();
	}	

	public void InstantiateChoiceBox(string title, string text, string leftButtonText, string rightButtonText)
	{
		// Title and text are joined by a blank line. The left and right buttons call back into the
		// level script.
		Popup.CreatePopup(PopupButton.Two, title + "\n\n" + text, PopupBlock.Tinted, leftButtonText, objectiveScript.OnLeftButtonClicked, false,
		                                rightButtonText, objectiveScript.OnRightButtonClicked, null, false, false);
	}
	
	public void InstantiateNotificationBox(string title, string text, string leftButtonText)
	{
		Popup.CreatePopup(PopupButton.One, title + "\n\n" + text, PopupBlock.Tinted, leftButtonText, objectiveScript.OnLeftButtonClicked, false, null, null, null, false, false);
	}

	public void ClosePopupWindow(GameObject popUpWindow)
	{
		Destroy(popUpWindow);
	}

	// Update ends the level when the debug flag is set and sends the deferred teleport response once the dialog has finished.
	void Update()
	{
		if(debugEndGame)
		{
			objectiveScript.ExitLevel();
			debugEndGame = false;
		}

		// The answer to the teleport question is held back while a dialog is running, and is sent
		// on the first frame after the dialog ends.
		if (teleportAlnevanAfterDialog && GameInfo.isServer && !ConversationHandler.IsInDialog())
		{
			teleportAlnevanAfterDialog = false;
			photonView.RPC("IsAlnevanTeleportedAfterParis_ServerResponse", PhotonTargets.Others);
		}
	}

	public void NodeHackedEventToServer(string nodeTag)
	{
		// Only the tag crosses the network. Each receiver resolves the node by tag and passes it
		// to its own level script.
		photonView.RPC ("NodeHackedEventRPC", PhotonTargets.Others, new object[] { nodeTag });
	}
	
	[RPC]
	void NodeHackedEventRPC(string nodeTag)
	{
		NetworkViewIconInfo foundNode = NetworkViewLogic.instance.GetNodeByTag(nodeTag);
		if (foundNode != null) {
			objectiveScript.NodeHackedEvent(foundNode);
		} else {
			Debug.LogError ("ERROR: The node with tag " + nodeTag + " could not be found");
		}
	}
	
	public void HighlightNodeNetwork(string nodeTag) {
		// Sent to all peers, but only the MC role acts on it.
		photonView.RPC("HighlightNodeRPC", PhotonTargets.All, new object[]{nodeTag});
	}
	
	[RPC]
	void HighlightNodeRPC(string nodeTag) {
		if(GameInfo.gameRole == GameRole.MC) {
			MissionControllerManager.instance.HighlightIconRemotely(nodeTag);
		}
	}
	
	public void StartFileTransfer(float time, FileTransferTool.FileTransferType transferType, string ID) {
		// The transfer type travels as its enum name and is parsed back, and only the MC role
		// starts the transfer.
		photonView.RPC("StartFileTransferRPC", PhotonTargets.All, new object[]{time,transferType.ToString(),ID});
	}
	
	[RPC]
	void StartFileTransferRPC(float time, string transferType, string ID) {
		if(GameInfo.gameRole == GameRole.MC) {
			FileTransferTool.FileTransferType type = (FileTransferTool.FileTransferType)System.Enum.Parse(typeof(FileTransferTool.FileTransferType), transferType);
			FileTransferManager.instance.CreateOrRunFileTransfer(time,type,ID);
		}
	}
	
	public void DisplayChoiceBoxNetworking(string title, string text, string buttonLeftLabel, string buttonRightLabel) {
		photonView.RPC("DisplayChoiceBoxRPC", PhotonTargets.Others, new object[]{title,text,buttonLeftLabel,buttonRightLabel});
	}
	
	[RPC]
	void DisplayChoiceBoxRPC(string title, string text, string buttonLeftLabel, string buttonRightLabel) {
		objectiveScript.DisplayChoiceBox(title,text,buttonLeftLabel,buttonRightLabel);
	}
	
	public void ModemConnected(string tag) {
		objectiveScript.ModemConnectedEvent(tag);
	}
	
	public void OnFadeOutFinished(UITweener tweener, EventDelegate eventDelegate)
	{
		// Holds only one pending delegate. A second call before the tween finishes replaces the
		// first delegate, and both tweens then end up calling CallOnFinished.
		fadeoutDel = eventDelegate;
		tweener.AddOnFinished (new EventDelegate (CallOnFinished));
	}
	
	public void CallOnFinished()
	{
		// The stored delegate runs at most once and is cleared after running. A later call logs an
		// error instead of running it again.
		if (fadeoutDel != null) {
			fadeoutDel.Execute ();
			fadeoutDel = null;
		} else {
			Debug.LogError ("Don't execute this twice, it's not ready for that! You are probably trying to finish an objective twice.");
		}
		
		if (FadeOutFinished != null)
			FadeOutFinished ();
	}

	/// <summary>
	/// Runs a level-script function by name through the parameterless TriggerFunction overload.
	/// </summary>
	public void ExecuteScriptFunction(string functionName)
	{
		// Worth noting is that we have to execute all the functions that the triggers would have executed, since the triggers will never get the chance to execute.
		TriggerFunction(functionName);
	}
	
	public void NotifyMCTutorialSkipped()
	{
		// OthersBuffered keeps the call in the room buffer, so players who join later also get
		// their UI blockers disabled.
		photonView.RPC ("TutorialSkipped", PhotonTargets.OthersBuffered);
	}
	
	[RPC]
	void TutorialSkipped()
	{
		// Passing true also finds blockers on inactive children, so hidden blockers are disabled
		// too.
		IEnumerable<UIBlocker> blockers = DebugMissionController.instance.GetComponentsInChildren<UIBlocker>(true);
		foreach (var blocker in blockers) {
			blocker.Disable();
		}
	}

	public void SyncAchievedDifficultyLevel(DifficultyLevel difficultyLevel)
	{
		// The level travels as an int and is cast back on the receiver.
		photonView.RPC ("RPC_SyncAchievedDifficultyLevel", PhotonTargets.Others, (int)difficultyLevel);
	}

	[RPC]
	void RPC_SyncAchievedDifficultyLevel(int difficultyLevel)
	{
		// global:: is needed because this class's DifficultyTracker property hides the type name
		// here.
		global::DifficultyTracker.EvaluateAndSave((DifficultyLevel)difficultyLevel);
	}

	/// <summary>
	/// Removes the objective marker.
	/// </summary>
	/// <param name="marker">Marker.</param>
	public void RemoveObjectiveMarker(GameObject marker)
	{
		// The marker is unregistered from the compass before it is destroyed across the network.
		CompassManager.instance.RemoveMarker(marker);
		PhotonNetwork.Destroy (marker);
	}

	/// <summary>
	/// Updates the text and status of the goal in the Goals list on all players.
	/// </summary>
	/// <param name="goalID">Goal I.d.</param>
	/// <param name="text">Text.</param>
	/// <param name="status">Status.</param>
	public void UpdateGoal(string goalID, string text, Objective.Status status)
	{
		// Sent to all players including this one, so local state changes only when the RPC comes
		// back.
		photonView.RPC ("UpdateGoalTextStatusNetwork", PhotonTargets.All, new object[] { goalID, text, status.ToString () });
	}

	/// <summary>
	/// Update the goal that is in the Goals list - Updates the status/color nothing else.
	/// </summary>
	/// <param name="goalID">Goal I.d.</param>
	/// <param name="status">Status.</param>
	public void UpdateGoal(string goalID, Objective.Status status)
	{
		photonView.RPC ("UpdateGoalNetwork", PhotonTargets.All, new object[] { goalID, status.ToString () });
	}

	/// <summary>
	/// Updates the text of the goal in the Goals list on all players.
	/// </summary>
	/// <param name="goalID">Goal I.d.</param>
	/// <param name="text">Text.</param>
	public void UpdateGoal(string goalID, string text)
	{
		photonView.RPC ("UpdateGoalTextNetwork", PhotonTargets.All, new object[] { goalID, text });
	}

	/// <summary>
	/// Applies the change to the objective on the client side from the server
	/// </summary>
	/// <param name="goalID">Goal I.d.</param>
	/// <param name="text">Text.</param>
	/// <param name="statusString">Status to convert into (enum casting).</param>
	[RPC]
	void UpdateGoalTextStatusNetwork(string goalID, string text, string statusString)
	{
		Debug.Log ("UpdateGoalTextStatusNetwork" + goalID + " " + text + " " + statusString);
		Objective.Status status = (Objective.Status)System.Enum.Parse(typeof(Objective.Status), statusString);

		if (MissionObjectivesDict.ContainsKey(goalID)) {
			Objective obj = MissionObjectivesDict[goalID];
			if(obj.name == text && obj.status == status)
			{
				return;
			}
			MissionObjectivesDict[goalID].name = text;
			MissionObjectivesDict[goalID].status = status;
			
			if (OnObjectiveUpdated != null)
				OnObjectiveUpdated (this, obj);
		} else {
			Debug.LogError ("ERROR: The Objective/Goal with id: " + goalID + " has not being added before thus cannot be updated");
		}
	}

	[RPC]
	void UpdateGoalTextNetwork(string goalID, string text)
	{
		Debug.Log ("UpdateGoalTextNetwork" + goalID + " " + text);		
		if (MissionObjectivesDict.ContainsKey(goalID)) {
			Objective obj = MissionObjectivesDict[goalID];
			if(obj.name == text)
			{
				return;
			}
			
			obj.name = text;
			
			if (OnObjectiveUpdated != null)
				OnObjectiveUpdated (this, obj);
		} else {
			Debug.LogError ("ERROR: The Objective/Goal with id: " + goalID + " has not being added before thus cannot be updated");
		}
	}
	
	[RPC]
	void UpdateGoalNetwork(string goalID, string statusString)
	{
		Debug.Log ("UpdateGoalNetwork: " + goalID + " " + statusString);
		Objective.Status status = (Objective.Status)System.Enum.Parse(typeof(Objective.Status), statusString);
		
		if (MissionObjectivesDict.ContainsKey(goalID)) {
			Objective obj = MissionObjectivesDict[goalID];
			if(obj.status != status)
			{
				obj.status = status;
				if (OnObjectiveUpdated != null)
					OnObjectiveUpdated (this, obj);
			}
			DisplayOrRemoveObjective(goalID, status);
		} else {
			Debug.LogError ("ERROR: The Objective/Goal with id: " + goalID + " has not being added before thus cannot be updated");
		}
	}

	/// <summary>
	/// Goes to all players. Active shows the HUD message, and every other status removes it.
	/// </summary>
	public void DisplayOrRemoveObjective(string goalID, Objective.Status status)
	{
		photonView.RPC ("DisplayObjectiveNetworking", PhotonTargets.All, new object[] { goalID, status.ToString() });
	}

	[RPC]
	void DisplayObjectiveNetworking(string goalID, string statusString){
		Objective.Status status = (Objective.Status)System.Enum.Parse(typeof(Objective.Status), statusString);
		switch(status)
		{
			case Objective.Status.Active :
				ObjectiveMessageScreen.instance.ShowObjectiveMessage(goalID);
				break;
				
			default:
				ObjectiveMessageScreen.instance.DestroyMessage(goalID);
				break;
		}
	}

	/// <summary>
	/// Asks the master client whether the teleport applies. The master answers only when the
	/// "Mission07_Done" story flag is set and the current level is the KBEHQ level.
	/// </summary>
	public void IsAlnevanTeleportedAfterParis()
	{
		photonView.RPC("IsAlnevanTeleportedAfterParis_ClientAsk", PhotonTargets.MasterClient);
	}
	
	/// <summary>
	/// Set when the answer has to wait for a dialog to end, and cleared by Update once the response
	/// has been sent.
	/// </summary>
	private bool teleportAlnevanAfterDialog;
	
	[RPC]
	public void IsAlnevanTeleportedAfterParis_ClientAsk()
	{
		Debug.Log("Is Alnevan going to be teleported?");
		if(GlobalStoryDictionary.instance.GetBool("Mission07_Done") && GameInfo.GetLevelName().Equals(GameInfo.KBEHQName))
		{
			Debug.Log("YES, HE IS!");
			
			if (ConversationHandler.IsInDialog()) {
				teleportAlnevanAfterDialog = true;
			}
			else {
				photonView.RPC("IsAlnevanTeleportedAfterParis_ServerResponse", PhotonTargets.Others);
			}
		}
	}

	[RPC]
	public void IsAlnevanTeleportedAfterParis_ServerResponse()
	{
		(objectiveScript as Mission_KBEHQ).TeleportAlnevanAfterParis();
		Debug.Log("IsAlnevanTeleportedAfterParis_ServerResponse ");
	}
	
	
	/// <summary>
	/// Runs on every peer through the RPC sent by CheckStorylineAchievements. Each achievement
	/// value is checked in turn, and story-flag achievements are unlocked only from the server,
	/// which also unlocks them for the client.
	/// </summary>
	[RPC]
	void CheckAchievement() {
		if (AccAchievementsTracking.HasFinishedAllMissionsInPlayStyle(PlayStyle.Anonymous)) {
			ProdLog.Log("Anonymous achievement");
			GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Anonymous);
		}
		
		var achievements = Enum.GetValues(typeof(SteamStatsAndAchievements.Achievement));
		foreach(SteamStatsAndAchievements.Achievement ach in achievements) {
			
			switch(ach) {
				
			case SteamStatsAndAchievements.Achievement.Whisper:
				if (AccAchievementsTracking.HasFinishedAllMissionsWithNoFootprint()) {
					GameAchievements.instance.Unlock(ach);
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.AlphaTeam:
				// Every call in coop records another finished coop mission and saves the profile,
				// whether or not the achievement unlocks.
				if (GameInfo.gameMode == GameMode.MultiCoop) {
					AccAchievementsTracking.FinishedMissionInCoop();
					if (AccAchievementsTracking.HasFinishedAllMissionsInCoop()) {
						GameAchievements.instance.Unlock(ach);
					}
					SaveManager.instance.SaveProfileData();
				}
				break;
				
			// A higher difficulty satisfies the lower achievements: finishing all missions on
			// Insane meets Leon, EthanHunt and JasonBourne, while finishing on Normal meets only
			// JasonBourne.
			case SteamStatsAndAchievements.Achievement.Leon:
				if (global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Insane)) {
					GameAchievements.instance.Unlock(ach);
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.EthanHunt:
				if (global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Hard) || 
				    global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Insane)) {
					GameAchievements.instance.Unlock(ach);
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.JasonBourne:
				if (global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Normal) ||
				    global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Hard) || 
				    global::DifficultyTracker.HasFinishedAllMission(DifficultyLevel.Insane)) {
					GameAchievements.instance.Unlock(ach);
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.Conquistador:
				if (GameInfo.isServer) {
					if (GlobalStoryDictionary.instance.HasKey("Mission00_Done")) {
						UnlockAchievementServerClient(ach);
					}
				}
				break;
			case SteamStatsAndAchievements.Achievement.Viking:
				if (GameInfo.isServer) {
					if (GlobalStoryDictionary.instance.HasKey("Mission01_Done")) {
						UnlockAchievementServerClient(ach);
					}
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.OccupyWallStreet:
				if (GameInfo.isServer) {
					if (GlobalStoryDictionary.instance.HasKey("Mission02_Done")) {
						UnlockAchievementServerClient(ach);
					}
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.LaFemmeNikita:
				if (GameInfo.isServer) {
					if (GlobalStoryDictionary.instance.HasKey("Mission03_Done")) {
						UnlockAchievementServerClient(ach);
					}
				}
				break;
				
			case SteamStatsAndAchievements.Achievement.SetecAstronomy:
				if (GameInfo.isServer) {
					if (GlobalStoryDictionary.instance.HasKey("Mission05_Done")) {
						UnlockAchievementServerClient(ach);
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Unlocks for this player and also asks for the same unlock on the client side.
	/// </summary>
	private void UnlockAchievementServerClient(SteamStatsAndAchievements.Achievement ach)
	{
		Debug.Log ("UnlockAchievementServerClient");
		GameAchievements.instance.Unlock(ach);
		GameAchievements.instance.UnlockAchievementClient(ach);
	}
	
	public void CheckStorylineAchievements(){
		// Any exception is logged and the rest of the checks are skipped, including the
		// CheckAchievement RPC at the end.
		try {


				if (GlobalStoryDictionary.instance 
				    && HasCompletedSocialEngineering()
				    ){
					GameAchievements.instance.UnlockAchievementClient(SteamStatsAndAchievements.Achievement.Sneakers);
				}
				

				if (FootprintManager.instance.TotalFootprintValue == 0){
					UnlockAchievementServerClient(SteamStatsAndAchievements.Achievement.ZeroFootprint);
				}
				// A total footprint of exactly 0 gives ZeroFootprint, and a total of 4000 or more
				// gives OmegaSector.
				if (FootprintManager.instance.TotalFootprintValue >= 4000){
					UnlockAchievementServerClient(SteamStatsAndAchievements.Achievement.OmegaSector);
				}

				int possibleIntelCount = InfoLevel.instance.CollectibleIntelCount;
				int currentIntelCount = FootprintManager.instance.IntelObtained;

				// Requires at least one intel item, so a level with no collectible intel never
				// unlocks this one.
				if (currentIntelCount > 0 && currentIntelCount == possibleIntelCount)
				{
					GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.OneTrueKeeper);
				}

				photonView.RPC("CheckAchievement", PhotonTargets.All);

		} catch (Exception e) {
			Debug.LogError (e);
		}
	}
	
	/// <summary>
	/// The Mission01 and Mission05 checks each accept either of two story keys, while the Mission02
	/// and Mission03 checks each require their own key. All four groups must hold.
	/// </summary>
	private bool HasCompletedSocialEngineering(){
		return (
			(GlobalStoryDictionary.instance.GetBool("Mission01_Copenhagen"+SteamStatsAndAchievements.SOCIALENGINEER_SUFIX) || GlobalStoryDictionary.instance.GetBool("CopenhagenSocialEngineeringSuccess"))
			&& (GlobalStoryDictionary.instance.GetBool("Mission02_London"+SteamStatsAndAchievements.SOCIALENGINEER_SUFIX) && GlobalStoryDictionary.instance.GetBool("Mission03_Warsaw"+SteamStatsAndAchievements.SOCIALENGINEER_SUFIX))
			&& (GlobalStoryDictionary.instance.GetBool("Mission05_California"+SteamStatsAndAchievements.SOCIALENGINEER_SUFIX) || GlobalStoryDictionary.instance.GetBool("CaliforniaSocialEngineeringSuccess")));
	}


}
