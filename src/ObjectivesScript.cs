/*
 * Base class for a mission's objective logic, connecting scene systems to the shared
 * MissionObjectiveManager. The constructor looks up scene objects and singletons and subscribes
 * virtual handlers to their events, and Dispose removes most of those subscriptions again, so each
 * instance must be disposed before it is dropped. Subclasses override the empty handlers and call
 * the protected and public helpers to add, update and complete goals and to place or remove
 * markers. The HashSet of accomplished objective IDs and the id-to-GameObject marker map are the
 * state that SaveData writes and LoadData rebuilds. ExitLevel records the mission as completed
 * once and recalculates the level's best intel score and the game-wide intel total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;
using EnumOptimization;
using EnumOptimization.Generics;
using Analytics;
using Audio;
using Audio.Music;
using LocalisationSystem;

/// <summary>
/// Implements ISaveMissionData through SaveData and LoadData, and IDisposable to detach event
/// handlers that the constructor attached.
/// </summary>
public abstract class ObjectivesScript : IDisposable, ISaveMissionData
{
    protected const string OBJECTIVE_KATYA = "(Katya) ";

    protected const string OBJECTIVE_ALNEVAN = "(Alnevan) ";

	//Marker sources
	private enum MarkerType
	{
		World,
		Node
	};
	
	//Marker sources
	private enum MarkerParent
	{
		Character,
		InteractableObject
	};

    /// <summary>
    /// Each member's ToString() is used as a key in the save strings, so renaming a member makes
    /// existing saves unreadable under that key.
    /// </summary>
    private enum SavedObjScriptData
    {
        hasExitLevel,
        hasStartedLevel,
        objectivesAccomplished,
		markerLocation,
        markerId,
        markerGoal,
		markerParentType,
		markerPos,
		markerIdentifier,
		markerType
    }
    protected bool hasExitLevel = false;

    protected bool hasStartedLevel = false;

    /// <summary>
    /// Filled by ObjectiveAchieved and read by HasAlreadyAccomplished; because it is a set,
    /// completing the same ID twice stores it once.
    /// </summary>
    protected HashSet<string> objectivesAccomplished;           // this list will hold all the objectives already accomplished for the current mission scene

    protected AgentLocomotionController locomotion;
    private MissionObjectiveManager missionObjectiveManager;
    private AICoordinator aiCoordinator;
    public TakedownController takeDownController;
    public FootprintManager footprintManager;

    /// <summary>
    /// Key is a caller-chosen marker id. Value is the marker object returned by the manager for
    /// world markers, or the network node's own GameObject for hacker markers; RemoveGoalMarker and
    /// SaveData tell them apart by whether a NetworkViewIconInfo component is present.
    /// </summary>
    protected Dictionary<int, GameObject> MarkersDictionary;        // used to keep track of the goal and it's icon Marker
    protected CameraEnemyDetection cameraEnemyDetection;

    /// <summary>
    /// Constructor
    /// </summary>
    public ObjectivesScript()
    {
        // save the object here so that you will have them when you need them
        aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
        // FindGameObjectWithTag returns null when no object has the tag, so the GetComponent calls
        // here throw unless tagged "AIManager", "Player" and "FootprintManager" objects exist when
        // a subclass is constructed.
        cameraEnemyDetection = CameraEnemyDetection.instance;
        objectivesAccomplished = new HashSet<string>();
        MarkersDictionary = new Dictionary<int, GameObject>();
        missionObjectiveManager = MissionObjectiveManager.instance;
        takeDownController = GameObject.FindGameObjectWithTag("Player").GetComponent<TakedownController>();

        // adding the events here. During destructor call, if these are not removed, this memory will not be released causing memory leaks
        NetworkViewLogic.instance.AdminSuspiciousEvent += new NetworkViewLogic.AdminSuspiciousHandler(NodeHackedEvent);
        // aiCoordinator must be assigned above before its events can be subscribed.
        MissionControllerManager.instance.FinishedFileTransferEvent += new MissionControllerManager.FinishedFileTransferHandler(OnFinishedFileTransfer);
        aiCoordinator.AIFullAwarenessEvent += new AICoordinator.AIFullAwarenessEventHandler(CharacterHostileEvent);
        aiCoordinator.AIFleeEvent += new AICoordinator.AIFleeEventHandler(AIFleeEvent);
        PlayerControls.instance.HackerSideSwitched += new PlayerControls.HackerSideSwitch(OnHackerSideSwitched);

        // callbacks for the footprint manager
        footprintManager = GameObject.FindGameObjectWithTag("FootprintManager").GetComponent<FootprintManager>();
        // This subscription is not one of those removed in Dispose.
        footprintManager.PickedupIObjectEvent += new FootprintManager.PickedupIObjectHandler(OnPickedUpObject);
    }

    protected virtual void OnPickedUpObject(PickableIObject picked)
    {
    }

    /// <summary>
    /// Removing with a newly created delegate works because delegates compare equal when they have
    /// the same target and method. Each source is checked for null first, so Dispose does not throw
    /// when one of those singletons or the coordinator is no longer available.
    /// </summary>
    public virtual void Dispose()
    {
        // unsubscribe to the events
        if (NetworkViewLogic.instance != null)
        {
            NetworkViewLogic.instance.AdminSuspiciousEvent -= new NetworkViewLogic.AdminSuspiciousHandler(NodeHackedEvent);
        }
        if (MissionControllerManager.instance != null)
        {
            MissionControllerManager.instance.FinishedFileTransferEvent -= new MissionControllerManager.FinishedFileTransferHandler(OnFinishedFileTransfer);
        }
        if (aiCoordinator != null)
        {
            aiCoordinator.AIFullAwarenessEvent -= new AICoordinator.AIFullAwarenessEventHandler(CharacterHostileEvent);
            aiCoordinator.AIFleeEvent -= new AICoordinator.AIFleeEventHandler(AIFleeEvent);
        }
        if (PlayerControls.instance != null)
        {
            PlayerControls.instance.HackerSideSwitched -= new PlayerControls.HackerSideSwitch(OnHackerSideSwitched);
        }
    }

    protected virtual void HackerPlayerDisconnected()
    {
        Debug.Log("Player disconnected. Handleing this on objective script");
    }

    protected virtual void HackerPlayerConnected()
    {
        Debug.Log("Player connected. Handleing this on objective script");
    }

    /// Calls MissionObjectiveManager.RefreshObjectivesHUD when each switch of the hacker side has been done
    protected virtual void OnHackerSideSwitched(bool isHackerViewActive)
    {
        // Called on every hacker-side switch, whichever way it goes; the flag is ignored in this
        // base version.
        MissionObjectiveManager.RefreshObjectivesHUD();
    }

    public virtual void OnFinishedFileTransfer(FileTransferTool.FileTransferType transferType, string ID)
    {
        Debug.Log("Finished transfering file. Type of transfer: " + transferType + " ID: " + ID);
    }

    public virtual void CharacterHostileEvent(GameObject aiGameObject)
    {
    }

    public virtual void AIFleeEvent(GameObject aiGameObject) 
    {   
    }

    /// <summary>
    /// On a client that is not the master, the hacked node's tag is forwarded to the server through
    /// the manager; on the master, this base version only logs.
    /// </summary>
    public virtual void NodeHackedEvent(NetworkViewIconInfo node)
    {
        Debug.Log("node.tag received on NodeHackedEvent: " + node.tag);
        if (!PhotonNetwork.isMasterClient)
        {
            MissionObjectiveManager.instance.NodeHackedEventToServer(node.tag);
        }
    }

    public virtual void Timer()
    {
    }
    
    /// <summary>
    /// Returns the objective's display name, or a fixed error string when the ID was never
    /// registered with the manager, so callers always get a non-null string.
    /// </summary>
    protected virtual string GetObjectiveText(string objectiveID)
    {
		Objective objective;	
		if ( MissionObjectiveManager.instance.MissionObjectivesDict.TryGetValue(objectiveID, out objective) )
		{			
			return objective.name;
		}
		else
		{			
			return "ERROR: Objective not found";
		}
    }

    // activating the objective
    protected virtual void ObjectiveAchieved(string objectiveId, bool showPlayerMessage = true)
    {
        objectivesAccomplished.Add(objectiveId);
        MissionObjectiveManager.instance.SwitchObjectiveState(objectiveId, Objective.Status.Completed, showPlayerMessage);
    }

    /// <summary>
    /// hasExitLevel makes RunMissionCompleted run at most once until StartLevel clears the flag,
    /// but the intel points are recalculated on every call.
    /// </summary>
    public virtual void ExitLevel()
    {
        if (!hasExitLevel)
        {
            hasExitLevel = true;
            MissionObjectiveManager.instance.RunMissionCompleted();
        }

        SetTotalLevelIntelPoints();
    }
    // start level function
    public virtual void StartLevel()
    {
        // Both flags are reset here, so a level that is started again after ExitLevel can report
        // completion again.
        hasStartedLevel = true;
        hasExitLevel = false;

        ConversationHandler.instance.OnDialogueFolderDetermined();

        // Finds the conversation triggers in the scene at the moment the level starts and starts
        // each one; objects created later are not reached by this loop.
        ConversationSceneTrigger[] sceneTriggers = UnityEngine.Object.FindObjectsOfType<ConversationSceneTrigger>();
        foreach (ConversationSceneTrigger sceneTrigger in sceneTriggers)
        {
            sceneTrigger.StartLevel();
        }

        ConversationSceneTriggerChain[] sceneTriggerChains = UnityEngine.Object.FindObjectsOfType<ConversationSceneTriggerChain>();
        foreach (ConversationSceneTriggerChain sceneTriggerChain in sceneTriggerChains)
        {
            sceneTriggerChain.StartLevel();
        }

        if (GameInfo.IsKBEHQ() && MusicController.IsInstantiated)
        {
            KBEHQMusicTrackController musicTrackController = MusicController.Instance.GetMusicTrackController<KBEHQMusicTrackController>();
            if (musicTrackController != null)
            {
                musicTrackController.OnHQTypeDetermined();
            }
        }

        // The scene-start analytics event is sent for a fresh start or a level transition, and not
        // when a saved game is being loaded in any other way.
        if (!MissionFlowManager.IsLoadingFromSave || MissionFlowManager.LoadingType == SaveManager.GameLoading.LevelTransition)
        {
            ClandestineAnalytics.SendOneShotEvent(AnalyticsEvent.SceneStarted,
                                                    ClandestineAnalytics.GetCurrentPlaymode(),
                                                    InfoLevel.instance.missionType,
                                                    GameInfo.GetLevelName(),
                                                    GameInfoHelper.GetMyAvatar().GetComponent<AgentInit>().outfitType.ToString());
        }
    }

    public virtual void StartLevelOnServerAndClient()
    {
    }

    public void Deactivate_EventObjects(MissionObjectiveTrigger objectiveTrigger)
    {
        objectiveTrigger.DeactivateEventObjects();
    }

    public void Activate_EventObjects(MissionObjectiveTrigger objectiveTrigger)
    {
        objectiveTrigger.ActivateEventObjects();
    }

    /// <summary>
    /// Matches exact IDs as added by ObjectiveAchieved or restored by LoadData.
    /// </summary>
    protected bool HasAlreadyAccomplished(string objectiveFunction)
    {
        if (objectivesAccomplished.Contains(objectiveFunction))
        {
            return true;
        }
        return false;
    }

    protected void HighlightEventTagObject(MissionObjectiveTrigger objectiveTrigger)
    {
        InteractableObject interactableObject = objectiveTrigger.GetEventObject();
        if (interactableObject != null)
        {
            interactableObject.HighlightInteractableObject();
        }
        else
        {
            Debug.LogError("cannot highlight as there is no event tag in trigger: " + objectiveTrigger.gameObject.name);
        }
    }

    // called from sync script
    public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }

    /// <summary>
    /// Only a change to Completed has an effect, and it goes through ObjectiveAchieved with the
    /// default message flag; every other status is ignored here.
    /// </summary>
    public virtual void ExternalStateChange(string objectiveId, Objective.Status state) 
    {
        if(state == Objective.Status.Completed)
        {
            ObjectiveAchieved(objectiveId);
        }
    }

    // functions that the objectivesScripts can access
    // goals update

    // A new goal to add to the list of the mission (visible)
    public static void AddGoal(string goalID, string text, Objective.Status status, Objective.Owner visibilityOwner = Objective.Owner.Both, bool optional = false, int intelPoints = 0, bool hasMarker = true)
    {
        MissionObjectiveManager.AddObjective(goalID, text, status, visibilityOwner, optional, intelPoints, hasMarker);
    }

    /// <summary>
    /// Changes text and status, then shows the completed or failed message, then lets the manager
    /// show or hide the goal for the new status.
    /// </summary>
    public void UpdateGoal(string goalID, string text, Objective.Status status)
    {
        MissionObjectiveManager.instance.UpdateGoal(goalID, text, status);
        ShowStatusMessage(goalID, status);
        MissionObjectiveManager.instance.DisplayOrRemoveObjective(goalID, status);
    }

    /// <summary>
    /// Keeps the goal's current status and reads it back from the manager's dictionary to refresh
    /// its visibility; unlike the status-only overload there is no existence check, and no player
    /// message is shown.
    /// </summary>
    public void UpdateGoal(string goalID, string text)
    {
        MissionObjectiveManager.instance.UpdateGoal(goalID, text);
        MissionObjectiveManager.instance.DisplayOrRemoveObjective(goalID, MissionObjectiveManager.instance.MissionObjectivesDict[goalID].status);
    }

    /// <summary>
    /// Only this overload checks that the goal exists; an unknown ID is logged and nothing else
    /// happens.
    /// </summary>
    public void UpdateGoal(string goalID, Objective.Status status)
    {
        if (MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey(goalID))
        {
            MissionObjectiveManager.instance.UpdateGoal(goalID, status);
            ShowStatusMessage(goalID, status);
            MissionObjectiveManager.instance.DisplayOrRemoveObjective(goalID, status);
        }
        else
        {
            Debug.LogError("ERROR: The Objective/Goal with id: " + goalID + " has not being added before thus cannot be updated");
        }
    }
    
    public virtual bool TryTranslateObjectiveName(string objectiveId, out string objectiveName)
    {
        objectiveName = string.Empty;
        return false;
    }

    /// <summary>
    /// Only Completed and Failed produce a message, positive or negative, showing the objective's
    /// name; any other status shows nothing.
    /// </summary>
    private void ShowStatusMessage(string goalID, Objective.Status status)
    {
		Objective objective = MissionObjectiveManager.instance.MissionObjectivesDict[goalID];
        switch (status)
        {
            case Objective.Status.Completed:
				PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, objective.name);
                break;

            case Objective.Status.Failed:
				PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Negative, objective.name);
                break;
        }

        // show messages on the client too if server
        if (GameInfo.IsMulti() && GameInfo.isServer)
        {
            switch (status)
            {
                case Objective.Status.Completed:
					PlayerMessageManager.instance.ShowPlayerMessageToClient(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, objective.name);
                    break;

                case Objective.Status.Failed:
					PlayerMessageManager.instance.ShowPlayerMessageToClient(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Negative, objective.name);
                    break;
            }
        }
    }
    // updating goals marker
    public void AddObjectiveMarker(int id, string goalID, GameObject position, MarkerHandler.ObjectiveType type)
    {
        // A duplicate id is ignored without any log. A new id is stored only when the goal exists
        // in the manager, so objectives must already be registered for a marker to be created,
        // which also applies when LoadData restores markers.
        if ( !MarkersDictionary.ContainsKey(id) )           // this is to prevent duplication of markers
		{            
			Objective objective;		
			if (missionObjectiveManager.MissionObjectivesDict.TryGetValue(goalID, out objective) )			
			{
                string goalName = objective.name;
                GameObject myMarker = MissionObjectiveManager.instance.AddObjectiveMarker(position, type, goalName, goalID);
                MarkersDictionary.Add(id, myMarker);
			}
			else
			{
				Debug.LogError("Trying to add an objective marker to non-existing objective! " + goalID + " / " + id);
			}
        }
    }

    /// <summary>
    /// Enables the marker that belongs to the network node with this tag, and stores the node's
    /// GameObject under the id so RemoveGoalMarker and SaveData recognise it as a node marker.
    /// </summary>
    public void AddHackerGoalMarker(int id, string goalID, string nodeTag, MarkerHandler.ObjectiveType type)
    {
        if ( !MarkersDictionary.ContainsKey(id) )           // this is to prevent duplication of markers
		{            
            NetworkViewIconInfo networkViewIconInfo = NetworkViewLogic.instance.GetNodeByTag(nodeTag);            
            networkViewIconInfo.nodeObjectiveMarker.EnableObjectiveMarker(type, goalID);
			MarkersDictionary.Add(id, networkViewIconInfo.gameObject);
        }
		else
		{
			Debug.LogError("Trying to add hacker goal marker with id that already exists: " + id +" goalID is: " + goalID + " and nodetag is: " + nodeTag);
		}
    }

    public void RemoveGoalMarker(int id)
    {
        if (MarkersDictionary.ContainsKey(id))
        {
			GameObject marker = MarkersDictionary[id];
			// A destroyed Unity object compares as false here, so the three branches are: node
			// marker, live world marker, or an object that no longer exists.
			if(marker && marker.GetComponent<NetworkViewIconInfo>() != null)
			{ 
				NodeObjectiveMarker nodeObjectiveMarker = MarkersDictionary[id].GetComponent<NetworkViewIconInfo>().nodeObjectiveMarker;
				// For a node, only its marker is switched off; the node object itself stays in the
				// scene.
				nodeObjectiveMarker.DisableObjectiveMarker();
			}
			else if(marker)
			{
				MissionObjectiveManager.instance.RemoveObjectiveMarker(marker);
			}
			else
			{
				Debug.LogError("ERROR: Marker with" + id + " has been destroyed previously. Maybe the parent object was destroyed before? Like in a pickable object or sth");
			}
            // The entry is removed in all three cases, so a destroyed marker never stays in the
            // dictionary after being removed.
            MarkersDictionary.Remove(id);
        }
        else
        {
            Debug.LogError("ERROR: " + id + " not found in the markers dictionary");
        }
    }

    // domain handling ( goes through the server since it's the authority )
    public void EnableServerNode(string nodeTag)
    {
        MissionControllerManager.instance.ChangeServerNodeState(nodeTag, true);
    }

    public void DisableServerNode(string nodeTag)
    {
        MissionControllerManager.instance.ChangeServerNodeState(nodeTag, false);
    }

    public void StartFileTransfer(float time, FileTransferTool.FileTransferType transferType, string ID)
    {
        MissionObjectiveManager.instance.StartFileTransfer(time, transferType, ID);
    }

    private void ChoiceBoxInstantiate(string title, string text, string buttonConfirmLabel, string buttonRightLabel)
    {
        MissionObjectiveManager.instance.InstantiateChoiceBox(title, text, buttonConfirmLabel, buttonRightLabel);
    }
    private void ChoiceBoxInstantiate(string title, string text, string buttonConfirmLabel)
    {
        MissionObjectiveManager.instance.InstantiateNotificationBox(title, text, buttonConfirmLabel);
    }
    /// <summary>
    /// custom message boxes (use null as buttonRightLabel for a notification box, with only 1 button)
    /// FLOW: Server calls this function --> Updates local UI and RPC (calls clients) --> RPC calls MissionObjectiveManager.instance.LocalFunctionHandlerDisplayChoiceBox
    /// </summary>
    public void DisplayChoiceBox(string title, string text, string buttonLeftLabel, string buttonRightLabel = null)
    {
        // single player
        if (GameInfo.IsSingle() && GameInfo.gameRole == GameRole.MC)
        {
            if (buttonRightLabel != null)
            {
                ChoiceBoxInstantiate(title, text, buttonLeftLabel, buttonRightLabel);
            }
            else
            {
                ChoiceBoxInstantiate(title, text, buttonLeftLabel);
            }
        }
        // MP server
        else if (GameInfo.IsMulti())
        {
            if (GameInfo.gameRole == GameRole.Agent)
            {
                MissionObjectiveManager.instance.DisplayChoiceBoxNetworking(title, text, buttonLeftLabel, buttonRightLabel);
            }
            // MP client
            else if (buttonRightLabel != null)
            {
                ChoiceBoxInstantiate(title, text, buttonLeftLabel, buttonRightLabel);
            }
            else
            {
                ChoiceBoxInstantiate(title, text, buttonLeftLabel);
            }
        }
    }

    public virtual void OnLeftButtonClicked()
    {
        Debug.Log("OnLeftButtonClicked");
        Popup.ClosePopup();
    }

    public virtual void OnRightButtonClicked()
    {
        Debug.Log("OnRightButtonClicked");
        Popup.ClosePopup();
    }

    // network maps functions
    public void HighlightNode(string nodeTag)
    {
        MissionObjectiveManager.instance.HighlightNodeNetwork(nodeTag);
    }
    public virtual void ModemConnectedEvent(string tag)
    {
        Debug.Log("A modem has been added to the Pc with tag: " + tag);
    }

    //If the game object with a certain tag exists it will make it use its default action
    // will return true if the object was found and the trigger was successful
    public virtual bool TriggerGameObject(string tag)
    {
        var interactableObject = MiscUtils.GetFirstInteractableObjectByTag(tag);
        if (interactableObject != null)
        {
            interactableObject.TriggerAction();
            return true;
        }
        return false;
    }

    // This is the only way for the conversation parser to trigger functions (to negate conversation parser changes in _BASE)
    public void TestFunctionTrigger()
    {
        Debug.Log("Succesfully called function from the conversation parser: ");
    }
    // Save methods

    // save data
    public virtual void SaveData(ref MissionSaveData data)
    {
        StringBuilder stringBuilder = new StringBuilder();
        SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.hasExitLevel.ToString(), hasExitLevel);
        SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.hasStartedLevel.ToString(), hasStartedLevel);
        SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.objectivesAccomplished.ToString() + "Count", objectivesAccomplished.Count);

        int i = 0;
        foreach (string s in objectivesAccomplished) 
        {
            SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.objectivesAccomplished.ToString() + i, s);
            i++;
        }

        // Appended rather than assigned, so text already in data.objectives is kept.
        data.objectives += stringBuilder.ToString();

        // Replaced on every save, so only the markers that exist now are written.
        data.objectiveMarkers = new List<string>();

        foreach (KeyValuePair<int, GameObject> obj in MarkersDictionary)
        {
            stringBuilder = new StringBuilder();

            // A marker whose object was already destroyed has nothing left to save.
            if (obj.Value == null)
            {
                continue;
            }

            MarkerHandler markerHandler = obj.Value.GetComponent<MarkerHandler>();
            if (markerHandler != null)
            {
				bool isParentValid = false;
				string identifier = string.Empty;
				MarkerParent markerParent = MarkerParent.Character;
				
				Transform parent = markerHandler.transform.parent;
				if (parent != null)
				{
					// When the parent has both components, the AIHealth check comes first and the
					// marker is saved as a Character under the parent's name; with neither, the
					// marker is not saved.
					InteractableObject interactableObject = parent.GetComponent<InteractableObject>();
					AIHealth ai = parent.GetComponent<AIHealth>();
					if (ai != null) 
					{
						isParentValid = true;
						markerParent = MarkerParent.Character;
						identifier = parent.name;
					}
					else if (interactableObject != null) 
					{
						isParentValid = true;
						markerParent = MarkerParent.InteractableObject;
						identifier = interactableObject.tag;
					}
					
					if (isParentValid)
					{					
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerId.ToString(), obj.Key);
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerLocation.ToString(), MarkerType.World);
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerGoal.ToString(), markerHandler.ObjectiveId);
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerParentType.ToString(), markerParent.ToString());
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerIdentifier.ToString(), identifier);
						// The position is stored, but LoadData places restored world markers
						// through AddObjectiveMarker on the parent it finds and does not read this
						// value.
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerPos.ToString(), SaveSerialization.EncodeVec3(markerHandler.transform.position));
						SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerType.ToString(), markerHandler.ObjectiveMarkerType);
						data.objectiveMarkers.Add(stringBuilder.ToString());
					}
				}
            }
            else
            {
                NetworkViewIconInfo networkViewIconInfo = obj.Value.GetComponent<NetworkViewIconInfo>();
                if (networkViewIconInfo)
                {
                    // Node markers need only the node tag, the marker type and the goal ID to be
                    // recreated through AddHackerGoalMarker.
                    SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerLocation.ToString(), MarkerType.Node);
                    SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerId.ToString(), obj.Key);
                    SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerIdentifier.ToString(), networkViewIconInfo.tag);
                    SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerType.ToString(), networkViewIconInfo.nodeObjectiveMarker.ObjectiveType);
                    SaveSerialization.Append(ref stringBuilder, SavedObjScriptData.markerGoal.ToString(), networkViewIconInfo.nodeObjectiveMarker.ObjectiveId);
                    data.objectiveMarkers.Add(stringBuilder.ToString());
                }
                else
                {
                    Debug.LogError("Unknown marker");
                }
            }
            i++;
        }
    }

    // load data
    public virtual void LoadData(MissionSaveData data)
    {
        // The flags and the accomplished set are restored before the markers, and the set is
        // cleared first so nothing from the current run is mixed with the loaded IDs.
        SaveDictionary objList = SaveSerialization.DecodeSaveData(data.objectives);
        hasExitLevel = bool.Parse(objList[SavedObjScriptData.hasExitLevel.ToString()]);
        hasStartedLevel = bool.Parse(objList[SavedObjScriptData.hasStartedLevel.ToString()]);
        objectivesAccomplished.Clear();

        int objectivesAccomplishedCount = int.Parse(objList[SavedObjScriptData.objectivesAccomplished.ToString() + "Count"]);
        for (int index = 0; index < objectivesAccomplishedCount; index++)
        {
            objectivesAccomplished.Add(objList[SavedObjScriptData.objectivesAccomplished.ToString() + index]);
        }

        // An exception stops the remaining markers from loading, but the flags and accomplished
        // objectives read above are kept.
        try
        {
            // Markers are not rebuilt on a level transition, or when the save's game version is
            // below the listed one.
            if (MissionFlowManager.LoadingType != SaveManager.GameLoading.LevelTransition && GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.GV_0_101)
            {
				for (int i = 0; i < data.objectiveMarkers.Count; i++)
				{
					SaveDictionary loadObject = SaveSerialization.DecodeSaveData(data.objectiveMarkers[i]);

					MarkerType markerType = Enum<MarkerType>.Parse(loadObject[SavedObjScriptData.markerLocation.ToString()], false, true);
					MarkerHandler.ObjectiveType type = Enum<MarkerHandler.ObjectiveType>.Parse(loadObject[SavedObjScriptData.markerType.ToString()], false, true);
					string identifier = loadObject[SavedObjScriptData.markerIdentifier.ToString()];
					int id = int.Parse(loadObject[SavedObjScriptData.markerId.ToString()]);
                    string goalId = loadObject[SavedObjScriptData.markerGoal.ToString()];
											
					if (markerType == MarkerType.World)
					{	
						MarkerParent markerParent = Enum<MarkerParent>.Parse(loadObject[SavedObjScriptData.markerParentType.ToString()], false, true);
						GameObject parent = null;
						switch (markerParent)
						{
							case MarkerParent.Character:
								// Relies on the character having the same GameObject name as when
								// saved; if several objects share that name, Find returns one of
								// them.
								parent = GameObject.Find(identifier);
								break;
							case MarkerParent.InteractableObject:
								InteractableObject interactableObject = MiscUtils.GetFirstInteractableObjectByTag(identifier);
								if (interactableObject != null) 
								{
									parent = interactableObject.gameObject;
								}
								break;
						}
						if (parent != null)
						{
							AddObjectiveMarker(id, goalId, parent, type);
						}
						else
						{
							Debug.LogError("Failed adding objective marker on reload as the IO object doesn't have any tag");
						}
					}
					else if (markerType == MarkerType.Node)
					{
						AddHackerGoalMarker(id, goalId, identifier, type);		
					}
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception in loading objective markers: " + e);
        }
    }  
       
    #region Functions that update the mission from the outside (missionObjectiveManager!)    
    /// <summary>
    /// Agent matches objectives owned by Agent, MC matches objectives owned by Hacker, and an
    /// objective owned by Both matches either role.
    /// </summary>
    private bool HasSameRole(Objective obj)
    {       
        switch (GameInfo.gameRole)
        {
            case GameRole.Agent:
                if (obj.owner == Objective.Owner.Agent)
                {
                    return true;
                }
                break;
            case GameRole.MC:
                if (obj.owner == Objective.Owner.Hacker)
                {
                    return true;
                }
                break;
        }
            
        if (obj.owner == Objective.Owner.Both)
        {
            return true;
        }        

        return false;
    }

    public virtual void NotifyMCGameLoaded()
    {
    }

    // this method overrides the date if necessary
    public virtual void MissionDateOverride()
    {
    }

    // update the total intel points for the intel screen end mission. Should be called always at ExitLevel();
    public virtual void SetTotalLevelIntelPoints()
    {
        int newIntelPoints = 0;
        int collectibleIntelPercentage = FootprintManager.instance.IntelObtained;
        if(collectibleIntelPercentage == 0 && InfoLevel.instance.CollectibleIntelCount == 0) 
        {
            collectibleIntelPercentage = 0; // in case this level has no picked objects to be counted
        }
        else if (InfoLevel.instance.CollectibleIntelCount > 0)
        {
            collectibleIntelPercentage = Mathf.CeilToInt(InfoLevel.instance.collectibleIntelValue * ((float)FootprintManager.instance.IntelObtained / (float)InfoLevel.instance.CollectibleIntelCount));
        }

        newIntelPoints += collectibleIntelPercentage;

        List<Objective> missionObjectivesList = MissionObjectiveManager.instance.listObjectives;
        // With 9 from collectibles and completed visible objectives worth 10 and 5 (others are
        // skipped or add nothing), the level total is 24.
        for (int i = 0; i < missionObjectivesList.Count; i++)
        {
            // Hidden objectives and objectives from another mission type add nothing to the level
            // score; objectives of type ALL count in every mission type.
            if (missionObjectivesList[i].status == Objective.Status.Hidden || (missionObjectivesList[i].missionType != InfoLevel.instance.missionType && missionObjectivesList[i].missionType != Objective.MissionType.ALL))
            {
                continue;       // skip over this objective
            }

            Objective.Status objectiveStatus = missionObjectivesList[i].status;
            if (missionObjectivesList[i].intelPoints > 0 && objectiveStatus == Objective.Status.Completed)
            {
                newIntelPoints += missionObjectivesList[i].intelPoints;
            }
        }

        string completeLevelName = GameInfo.GetLevelName() + "_Intel";
        // The stored value for the level only ever rises: with 40 stored, a new total of 35 leaves
        // it at 40.
        if (newIntelPoints > GlobalStoryDictionary.instance.GetInt(completeLevelName))
        {
            Debug.Log("New intel max points set for level: " + GameInfo.GetLevelName() + "_Intel");
            GlobalStoryDictionary.instance.SetVariable(completeLevelName, newIntelPoints);
        }

        // Adds up the stored "<level>_Intel" value for every member of GameLevels, so levels never
        // finished still take part in the sum.
        int newTotalIntelInGame = Enum.GetValues(typeof(GameLevels)).Cast<object>().Sum(level => GlobalStoryDictionary.instance.GetInt(level.ToString() + "_Intel"));
        GlobalStoryDictionary.instance.SetVariable("TotalIntelCollectedInGame", newTotalIntelInGame);

        Debug.Log("Total Intel in game: " + newTotalIntelInGame);
    }

    // to unlock any achievement
    protected void UnlockAchievement(SteamStatsAndAchievements.Achievement achievement)
    {
        GameAchievements.instance.Unlock(achievement);
    }

    /// <summary>
    /// Goes through a separate client call on GameAchievements rather than the plain Unlock used
    /// above.
    /// </summary>
    protected void UnlockAchievementClient(SteamStatsAndAchievements.Achievement achievement)
    {
        GameAchievements.instance.UnlockAchievementClient(achievement);
    }
    #endregion
}
