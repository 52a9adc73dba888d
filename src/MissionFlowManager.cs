/*
 * Drives a mission's startup for single player and two-player Photon co-op, branching on the local
 * role (Agent, MC, Alnevan) and on the static LoadingType, which separates a fresh start, a
 * resumed save and a level transition. StartFlow prepares the scene in a fixed order: mission
 * type, spawner filtering, pickables, intel counts, spawning and initialising, then restoring
 * saved managers. SpawnAfterPlayerInGame initialises controls and objectives and runs a load
 * handshake, in which each peer sends a buffered RPC and waits for the other's. OnGameLoaded fades
 * in and may play the intro, then calls StartGame, which resets LoadingType to NotLoading and sets
 * gameHasStarted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Behave.Runtime;

public class MissionFlowManager : Photon.MonoBehaviour {
    /// <summary>
    /// Keys into LocalizationGUI's table; the looked-up text is appended straight after a player
    /// name in MCHasJoinedMessage.
    /// </summary>
    private const string LEFT_GAME = "LEFT_GAME";
    private const string JOINED_GAME = "JOINED_GAME";

    /// <summary>
    /// Set true at the end of StartGame, by the master when the partner has already loaded, or when
    /// the partner disconnects during the wait; cleared while waiting and in OnLeftRoom.
    /// </summary>
    public static bool gameHasStarted = false;

    /// <summary>
    /// Raised near the end of StartGame, just before gameHasStarted becomes true, so handlers still
    /// see it false.
    /// </summary>
    public delegate void FinishLevelStartedHandler();
    public event FinishLevelStartedHandler FinishLevelStartedEvent;

    /// <summary>
    /// Partner name recorded by the MC from a positive MCHasJoinedMessage and reused for the
    /// left-game message, where no name is passed in.
    /// </summary>
    private string _hackerName;

    /// <summary>
    /// Load handshake state: waitingForOtherPlayer is set when this peer finished first, and the
    /// two flags below record which peer's loaded RPC has arrived.
    /// </summary>
    private bool waitingForOtherPlayer = false;
    private bool spyHasLoaded = false;
    private bool hackerHasLoaded = false;

    /// <summary>
    /// Starts true and is updated only in StartFlow for levels that map to a mission number and are
    /// not challenge maps; other levels keep the last value.
    /// </summary>
    private static bool hasCompletedLevelBefore = true;
    public static bool HasCompletedLevelBefore {
        get { return hasCompletedLevelBefore; }
    }

    public static SaveManager.GameLoading loadingOverride;
    /// <summary>
    /// Static so it survives scene loads; StartGame resets it to NotLoading once the level is
    /// running.
    /// </summary>
    private static SaveManager.GameLoading loadingLevel;
    public static SaveManager.GameLoading LoadingType {
        get { return loadingLevel; }
        set { loadingLevel = value; }
    }
    /// <summary>
    /// True for every mode but NotLoading, including LevelTransition, which is why most checks
    /// below pair it with a LevelTransition test to mean a real save resume.
    /// </summary>
    public static bool IsLoadingFromSave {
        get { return LoadingType != SaveManager.GameLoading.NotLoading; }
    }
    /// <summary>
    /// The master's loading type as received through SyncLoadingType; OnGameLoaded uses it instead
    /// of LoadingType on a non-server peer.
    /// </summary>
    private SaveManager.GameLoading serverLoadingType;

    /// <summary>
    /// Saved enemy data loaded by StartFlow on a real resume, consumed by InstantiateSpawners,
    /// InitSpawners and the InitAfterLoadingFromSave loop, then set to null at the end of
    /// StartFlow.
    /// </summary>
    private static List<AIData> aiData;

    public bool IsGoingFromLobby { get; set; }
    public GameObject AlnevanGameObject { get; set; }
	private GameObject alnevanPC = null;
    public bool WaitingForOtherPlayer {
        get { return this.waitingForOtherPlayer; }
    }

    /// <summary>
    /// Assigned in Awake, so the most recently awakened manager is the one other code reaches.
    /// </summary>
    public static MissionFlowManager instance;

    void Awake() {
        MissionFlowManager.instance = this;
        // Outside the Lobby, a peer that is not master turns Photon's message queue back on so
        // incoming RPCs, including buffered ones such as SpyHasLoaded, are dispatched here.
        if (Application.loadedLevelName != "Lobby" && !PhotonNetwork.isMasterClient) {
            PhotonNetwork.isMessageQueueRunning = true;
        }
    }

    void Start() {
		// A partner disconnect turns Alnevan's AI on and a reconnect turns it off; entering and
		// leaving a dialog toggle it the same way when a ConversationHandler exists.
		LobbyNetworkLogic.instance.PlayerDisconnectedEvent += HackerPlayerDisconnected;
		LobbyNetworkLogic.instance.PlayerConnectedEvent += HackerPlayerConnected;
        if (ConversationHandler.instance) {
            ConversationHandler.instance.EnterDialogEvent += EnableAlnevanAI;
            ConversationHandler.instance.ExitingDialogEvent += DisableAlnevanAI;
        }
	}

    void HackerPlayerDisconnected() {
        EnableAlnevanAI();
    }

    void HackerPlayerConnected() {
        // Reconnecting during a dialog leaves Alnevan's AI enabled so the conversation keeps its
        // participant.
        if(ConversationHandler.instance.ConversationState != ConversationStates.Dialog) {
            DisableAlnevanAI();
        }
    }

    [RPC]
    public void SyncLoadingType(int loadingType) {
        // Restores the enum from the int the master sends in StartFlow and to late joiners in
        // OnPhotonPlayerConnected.
        serverLoadingType = (SaveManager.GameLoading)loadingType;
    }

	public void StartFlow() {
        if (PhotonNetwork.isMasterClient) {
            // The master shares its loading type first so the other peer's serverLoadingType is
            // set before OnGameLoaded decides whether to play the intro.
            photonView.RPC("SyncLoadingType", PhotonTargets.Others, (int)loadingLevel);
        }
        
        MemoryManager.ReleaseUnusedMemory();

        GameLevels glevel;
        MissionNumber missionNum;
        // Completion is looked up only when the level resolves to a mission number other than -1
        // and is not a challenge map.
        if (GameInfo.TryGetCurrentLevel(out glevel) && GameInfoHelper.TryGameLevelsToLevelNumber(glevel, out missionNum) && missionNum.Value != -1 && !GameInfo.IsChallengeMap(glevel.ToString()))
        {
            hasCompletedLevelBefore = LevelTransition.HasCompletedLevel(glevel);
        }

		if(Application.loadedLevelName == "Lobby")
		{
			// If in the lobby, this script is not relevant.
			return;
		}

        // The AI id counter restarts at 0 except on a level transition, where ids keep counting
        // from where they were.
        if (LoadingType != SaveManager.GameLoading.LevelTransition) {
            AISpawnController.IdCounter = 0;
        }

        if(IsLoadingFromSave) {
            if (GameInfo.IsSingle() && GameInfo.gameRole == GameRole.MC) {
                GameInfo.gameRole = GameRole.Agent;
                Debug.LogError("This should have been resolved previously through LoadLevelNetworked!");
            }

            // Saved enemies are read only for a real resume; a transition spawns enemies from the
            // scene's spawners instead.
            if (LoadingType != SaveManager.GameLoading.LevelTransition) {
                aiData = SaveManager.instance.LoadEnemies();
            }
        }

		// Cameras are set up before any spawning or mission setup.
		GameObject.FindGameObjectWithTag("MissionInit").GetComponent<MissionInit>().InitiateCameras();

        // Generics
        if(GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan) {
            // A resumed save with a stored mission type takes it from the save; otherwise the type
            // comes from the MissionInfoCarrier left by the previous scene.
            if (IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition && !string.IsNullOrEmpty(SaveManager.instance.saveData.missionType))
            {
                // Set missiontype ONLY for Chapter missions to saved missiontype
                Objective.MissionType missionType1;
                EnumOptimization.Generics.Enum<Objective.MissionType>.TryParse(SaveManager.instance.saveData.missionType, out missionType1); //Parsing it directly instead of using Enum.Parse
                // KBE HQ and its sub level never receive a mission type here, in either branch.
                if(!GameInfo.IsKBEHQ() && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString()) {
                    InfoLevel.instance.SetMissionType(missionType1);
                }
            } 
            else if (!GameInfo.IsKBEHQ() && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString())
            { // not loading from save
                // The carrier is destroyed later in SpawnAfterPlayerInGame, so it is read here
                // while it still exists.
                GameObject HQMission = GameObject.FindGameObjectWithTag("MissionInfoCarrier");
                if (HQMission != null)
                {
                    Objective.MissionType missionType2 = HQMission.GetComponent<MissionInfoCarrier>().MissionType; //InfoCarrier stores info from previous scene to grab my missiontype to this scene
                    InfoLevel.instance.SetMissionType(missionType2);
                }
            }

            AICoordinator.instance.Init();
            // Filtering runs before InstantiateSpawners and uses DestroyImmediate, so removed
            // patrol spawners are already gone when FindObjectsOfType looks for spawners in this
            // same frame.
            FilterPlayerSpawnersby_MissionType(); //Remove patrol spawners only for ChapterMissions who has the missionType of the current Mission

            if (GameInfo.gameRole == GameRole.Agent) {
                if(IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) {
                    // Scene pickables are removed before the saved ones are loaded, so none appear
                    // twice.
                    SaveManager.instance.RemoveAllPickables();
                    SaveManager.instance.LoadPickables();
                    SaveManager.instance.LoadRandomObjectSpawners();
                } else {
                    // Fresh starts and transitions roll intel devices and random objects anew.
                    SpawnIntelPickableObjects();
                    ExecuteRandomSpawners();
                }
            }

            if(GameInfo.gameRole == GameRole.Agent) {
                // Intel counting has three cases: a resume restores both counts, a transition adds
                // this scene's pickups to the mission count, and a fresh start counts only this
                // scene.
                if(IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) {
                    SaveManager.instance.LoadIntelCountInMission();
                    SaveManager.instance.LoadIntelCountInScene();
				} else if(IsLoadingFromSave && LoadingType == SaveManager.GameLoading.LevelTransition) {
					// Example: if the mission count after LoadIntelCountInMission is 12 and the
					// scene holds 5 intel pickups, the total becomes 17 and the in-scene count 5.
					int intelCount = MiscUtils.GetInteractableObjectByType(typeof(IntelPickupIObject)).Count;
					SaveManager.instance.LoadIntelCountInMission();                    
					InfoLevel.instance.CollectibleIntelCount += intelCount;
					InfoLevel.instance.CollectibleIntelInScene = intelCount;
                    
                } else {
					int intelCount = MiscUtils.GetInteractableObjectByType(typeof(IntelPickupIObject)).Count;
					InfoLevel.instance.CollectibleIntelCount = intelCount;
					InfoLevel.instance.CollectibleIntelInScene = intelCount;
                }
                // Only the agent counts intel; the other player receives totals over RPC.
                photonView.RPC("SyncIntelTotalCount", PhotonTargets.Others, InfoLevel.instance.CollectibleIntelCount);

                // On a transition the intel value collected in earlier scenes is added before the
                // value is sent to the partner.
                if(IsLoadingFromSave && LoadingType == SaveManager.GameLoading.LevelTransition) {
                    InfoLevel.instance.collectibleIntelValue += SaveManager.instance.GetPreviousAmountOfIntel();
                }
                photonView.RPC("SyncIntelAmount", PhotonTargets.Others, InfoLevel.instance.collectibleIntelValue);
            }

            if (GameInfo.gameRole == GameRole.Agent) {
                // Every spawner is spawned before any is initialised, and the Agent creates the
                // LevelTransition network object between the two passes.
                InstantiateSpawners();
                InstantiateMCAgentLevelTransitionHandler();

                InitSpawners();

                if (IsLoadingFromSave) {
                    if (LoadingType != SaveManager.GameLoading.LevelTransition) {
                        // Runs after InitSpawners has called Init on each saved AI, so this
                        // post-load step sees initialised enemies.
                        foreach (AIData data in aiData) {
                            data.InitAfterLoadingFromSave();
                        }
                    }

                    // The player is restored after the spawn and init passes.
                    SaveManager.instance.LoadPlayer();
                }
            } else {
                // The MC in Alnevan's view spawns and initialises its own avatar, found by tag twice.
                GameObject.FindGameObjectWithTag("AgentOwnedSpawner_2").GetComponent<AlnevanSpawner>().Spawn();
                GameObject.FindGameObjectWithTag("AgentOwnedSpawner_2").GetComponent<AlnevanSpawner>().Init();
            }

            if (GameInfo.IsSingle()) {
                GameObject alnevanSpawner = GameObject.FindGameObjectWithTag("AgentOwnedSpawner_2");
                // In single player the Alnevan spawner is removed after spawning so it is not used
                // again.
                Destroy(alnevanSpawner);
            }
        }

        // Runs for every role once the spawn passes above are done.
        ConversationHandler.instance.Init();

        // Gun spawners are removed for every role; on the Agent this happens after the spawn
        // passes have used them, and Destroy only takes effect at the end of the frame.
        DestroyGunSpawner();

        // The network view is restored only in single player or by the MC in co-op, and only on a
        // real resume; the hacker controller is restored on transitions too.
        if (IsLoadingFromSave) {
            // must be before GameRole.hacker initializes networkview
            if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC)) {
                if (LoadingType != SaveManager.GameLoading.LevelTransition) {
                    SaveManager.instance.LoadNetworkView();
                }

                SaveManager.instance.LoadHackerController();
            }
        }

        // Passes true for fresh starts and transitions, and false on a real resume, after the
        // saved network view was loaded above on the peers that load it.
        NetworkViewLayout.instance.Initialize(!IsLoadingFromSave || LoadingType == SaveManager.GameLoading.LevelTransition);

        // These managers load on transitions too; security zones and GUID-based objects load only
        // on a real resume.
        if(IsLoadingFromSave) {
            SaveManager.instance.LoadInfoLevel();

            SaveManager.instance.LoadObjectivesManager();

            SaveManager.instance.LoadFootprint();

            SaveManager.instance.LoadPlayStyles();
            if (LoadingType != SaveManager.GameLoading.LevelTransition) {
                SaveManager.instance.LoadSecZoneManager();

                SaveManager.instance.LoadMostGenericGuidBased();

                // All readers of aiData have run by now, so the saved enemy list is released.
                aiData = null;
            }
        }
    }

    /// <summary>
    /// Finds every object tagged AgentOwnedSpawner that carries a GunSpawner and destroys it.
    /// </summary>
    private void DestroyGunSpawner() {
        GameObject[] patrolSpawners = GameObject.FindGameObjectsWithTag("AgentOwnedSpawner");
        for (int i = patrolSpawners.Length - 1; i >= 0; i--) {
            if (patrolSpawners[i].GetComponent<GunSpawner>() != null) {
                Destroy(patrolSpawners[i]);
            }
        }
    }

    /// <summary>
    /// Keeps only patrol spawners of the current mission type, plus one Looping spawner as a
    /// fallback when none matches. Example with type X and spawners [Looping a, Y, Looping b, X]: a
    /// is kept as fallback, Y and b are destroyed, and X matches; after the loop a is destroyed
    /// too, leaving only X. With no X, only a survives.
    /// </summary>
    private void FilterPlayerSpawnersby_MissionType() { //Only for Chapter Matches
        
        // Reads the mission type from the InfoLevel found by tag; this local shadows the static
        // InfoLevel.instance.
        InfoLevel instance = GameObject.FindGameObjectWithTag("InfoLevel").GetComponent<InfoLevel>(); 
        GameObject[] spawnerObjects = GameObject.FindGameObjectsWithTag("AgentOwnedSpawner"); //All spawners in map
	    List<GameObject> patrolSpawners = new List<GameObject>(); //hold my patrol after filter
	    for (int i = 0; i < spawnerObjects.Length; i++)
	    {
	        if (spawnerObjects[i].GetComponent<AgentSpawner>() != null) //only if it's patrol spawner type
	            patrolSpawners.Add(spawnerObjects[i]);
	    } //by now all patrols spawners are filtered

	    GameObject firstPatrolSpawWithloopingMType = null; //keep track of the First spawner with the  (loopingMissionType) <-- every mission has this, set in the inspector
	    bool hasAlreadyFoundSpawnerWiththeSameMissionType_AsTheGiven = false;

	    // With a single patrol spawner or none, nothing is filtered.
	    if (patrolSpawners.Count > 1) { //only more than 1 patrols
	    
	        for (int i = 0; i < patrolSpawners.Count; i++) { //loop all patrols
	            // When the current type is Looping, every Looping spawner counts as a match and is
	            // kept.
	            if (patrolSpawners[i].GetComponent<AgentSpawner>().missionTypeSpawner != instance.missionType){ //if the missionType of my spawner != missiontype of this spawner
	                if (patrolSpawners[i].GetComponent<AgentSpawner>().missionTypeSpawner == Objective.MissionType.Looping && firstPatrolSpawWithloopingMType == null){ 
                        firstPatrolSpawWithloopingMType = patrolSpawners[i]; //I store the first one with loopingMType (which every mission has/should have)
	                } else {
	                    Object.DestroyImmediate(patrolSpawners[i]); //the others are destroyed 
                    } 
                } else { 
	                hasAlreadyFoundSpawnerWiththeSameMissionType_AsTheGiven = true;     
	            }    
	        }   
	    }

	    // The Looping fallback is dropped only if a spawner of the current type exists.
	    if (hasAlreadyFoundSpawnerWiththeSameMissionType_AsTheGiven && firstPatrolSpawWithloopingMType != null) 
            Object.DestroyImmediate(firstPatrolSpawWithloopingMType);

    }

    /// <summary>
    /// Receivers for the Agent's intel totals; they overwrite the local values.
    /// </summary>
    [RPC]
    public void SyncIntelTotalCount(int intelCount) {
        InfoLevel.instance.CollectibleIntelCount = intelCount;
    }

    [RPC]
    public void SyncIntelAmount(int intelAmount) {
        InfoLevel.instance.collectibleIntelValue = intelAmount;
    }

	/// <summary>
	/// The MC starts objective triggers and mirrors the random spawns, while the Agent starts every
	/// interactable object.
	/// </summary>
	public void SpawnAfterPlayerInGame() {
        if (GameInfo.gameRole == GameRole.MC) {
            InitializeObjectivesTriggersFromMC();
            SyncRandomSpawners();
        }

		if(GameInfo.gameRole == GameRole.Agent) {
			InitializeInteractableObjects();
		}
        // A failure in floor selector setup is logged, so the remaining steps still run.
        try {
            if (FloorSelector.Instance != null && !GameInfo.IsKBEHQ() && GameInfo.GetLevelName() != GameLevels.KBEHQSub.ToString()) {
                FloorSelector.Instance.Init();
                FloorSelectorButtonsManager.instance.InitilializeTacticalMapFloorButtons();

            }

        } catch (System.Exception exc) {
            Debug.LogError(exc);
        }

        GameObject.FindGameObjectWithTag("PlayerControls").GetComponent<PlayerControls>().Init();

        MissionObjectiveManager.instance.InitObjectivesManager();

        // The local dictionary comes from the save on any resume, transitions included; the global
        // one loads whenever this profile has a save.
        if(IsLoadingFromSave) {
            SaveManager.instance.LoadLocalDictionary();
        }

        if(SaveManager.DoesProfileSaveExist(ProfileManager.CurrentProfile.Number)) {
            SaveManager.instance.LoadGlobalDictionary();
        }

        // The carrier from the previous scene was read in StartFlow and is not needed past this
        // point.
        GameObject missionInfoObject = GameObject.FindGameObjectWithTag("MissionInfoCarrier");
        if (missionInfoObject != null) {
            Destroy(missionInfoObject);
        }
        
        if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC) {
            photonView.RPC("MCHasJoinedMessage", PhotonTargets.Others, true, PhotonNetwork.playerName);
        }

        // The master makes the room visible in matchmaking only for public games.
        if (GameInfo.IsMulti() && PhotonNetwork.isMasterClient) {
            PhotonNetwork.room.visible = GameInfo.LobbyGameType == LobbyCoopMenu.GameType.PUBLIC;
        }

        GameObject _vectorLines = GameObject.Find("_VectorLines");
        if(_vectorLines != null) {
            _vectorLines.transform.position = new Vector3(0f, -30f, 0f);
        }
        
        // DISPLAY LOADING SCREEN
        if(GameInfo.IsSingle() || GameInfo.IsOnlyPlayerInCoop) {
            LoadingScreenManager.LoadingBarValue(1f);
            // A lone player sends the RPC as well; buffering keeps it for a peer that joins later.
            photonView.RPC("SpyHasLoaded", PhotonTargets.OthersBuffered);
        } else if(PhotonNetwork.isMasterClient) {
            if(!this.hackerHasLoaded) {
                // The master keeps gameHasStarted false until the partner arrives.
                MissionFlowManager.gameHasStarted = false;
                this.waitingForOtherPlayer = true;
                LoadingScreenManager.UpdateLoadingText(LocalizationGUI.instance.Localized_Data["LoadingWaitingForPlayer"]);
            } else {
                MissionFlowManager.gameHasStarted = true;
                LoadingScreenManager.LoadingBarValue(1f);
            }
            photonView.RPC("SpyHasLoaded", PhotonTargets.OthersBuffered);
        } else {
            if(!this.spyHasLoaded) {
                this.waitingForOtherPlayer = true;
                LoadingScreenManager.UpdateLoadingText(LocalizationGUI.instance.Localized_Data["LoadingWaitingForPlayer"]);
            } else {
                LoadingScreenManager.LoadingBarValue(1f);
            }
            photonView.RPC("HackerHasLoaded", PhotonTargets.OthersBuffered);
        }

        //disable UICamera
        UICamera[] cams = GameObject.FindObjectsOfType<UICamera>();
        for(int i = 0; i < cams.Length; i++) {
            cams[i].useController = cams[i].useTouch = false;
        }
	}

    [RPC]
    void SpyHasLoaded() {
        spyHasLoaded = true;
        if(this.WaitingForOtherPlayer) {
            LoadingScreenManager.LoadingBarValue(1f);
            this.waitingForOtherPlayer = false; 
        }
    }

    [RPC]
    void HackerHasLoaded() {
        hackerHasLoaded = true;
        if(this.WaitingForOtherPlayer) {
            LoadingScreenManager.LoadingBarValue(1f);
            this.waitingForOtherPlayer = false; 
        }
    }

    /// <summary>
    /// True only for Headquarters, MissionStartData and NotLoading; LevelTransition and other save
    /// modes start without the intro.
    /// </summary>
    private bool ShouldDisplayIntro(SaveManager.GameLoading loadingType) {
        return loadingType != SaveManager.GameLoading.LevelTransition &&
               (loadingType == SaveManager.GameLoading.Headquarters || loadingType == SaveManager.GameLoading.MissionStartData || loadingType == SaveManager.GameLoading.NotLoading);
    }

    public void OnGameLoaded() {
        // Start zoom & fade
		CameraFade.StartAlphaFade(Color.black, true, 0.75f, 0.34f, null); //Beginning to mission
        


        // Spawn after loading transition is over
        var saveToload = GameInfo.isServer ? LoadingType : serverLoadingType;
        if (ShouldDisplayIntro(saveToload)) {
            float waitTime = MissionIntro.instance.StartIntro(saveToload);
            // StartGame runs by name after the intro's returned duration in seconds.
            Invoke("StartGame", waitTime);
        } else {
            StartGame();
        }
    }

    /// <summary>
    /// Starts play: music, camera, objective start hooks and fade in, then Alnevan's AI state,
    /// player notifications and the finish event.
    /// </summary>
    private void StartGame() {
        if (GameInfo.isClient) {
            CompassManager.instance.DisableCompass();
        }

        if (Audio.Music.MusicController.IsInstantiated) {
            Audio.Music.MusicController.Instance.BeginMusic();
        }

        Singleton<CameraFollow>.Instance.Init();

        // Objective start errors are logged, not thrown, so the rest of StartGame still runs.
        if(GameInfo.isServer) {
            try {
                MissionObjectiveManager.instance.OnLevelStartServer();
            } catch(System.Exception exc) {
                Debug.LogError(exc);
            }
        }
        try {
            MissionObjectiveManager.instance.OnLevelStartServerClient();
        } catch(System.Exception exc) {
            Debug.LogError(exc);
        }

        // The Agent saves mission start data on fresh starts and transitions, not when resuming a
        // save.
        if (!IsLoadingFromSave || LoadingType == SaveManager.GameLoading.LevelTransition) {
            if (GameInfo.gameRole == GameRole.Agent) {
                SaveManager.instance.SaveMissionStartData();
            }
        }

        // do fade in
        if (IsLoadingFromSave) {
            MissionIntro.instance.FadeIn();
        } else if (GameInfo.isClient && !MissionIntro.instance.WaitForServerToFadeIn()) {
            base.StartCoroutine("FadeInDelayOnMc");
        }

        // From here on IsLoadingFromSave is false, so later calls behave as on a fresh start.
        LoadingType = SaveManager.GameLoading.NotLoading;

        // With two players Alnevan is controlled by the partner, so his AI is off unless a dialog
        // is running.
        if (GameInfo.IsMulti() && PhotonNetwork.room.playerCount == 2) {
            if (ConversationHandler.instance.ConversationState != ConversationStates.Dialog) {
                DisableAlnevanAI();
            } else if (ConversationHandler.instance.ConversationState == ConversationStates.Dialog) {
                EnableAlnevanAI();
            }
        }

        ConversationHandler.instance.OnPlayerJoinedLevel();

        // Objectives are told about every other player in the room, skipping the local one.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
            if (!PhotonNetwork.playerList[i].Equals(PhotonNetwork.player)) {
                MissionObjectiveManager.instance.OnPlayerIsConnected(PhotonNetwork.playerList[i]);
            }
        }

        if (HotbarManager.instance) {
            HotbarManager.instance.UpdateHotbar(true);
        }

        if(FinishLevelStartedEvent != null) {
            FinishLevelStartedEvent();
        }

        // Set after the finish event and before the final memory release.
        gameHasStarted = true;

	    MemoryManager.ReleaseUnusedMemory();
    }

    IEnumerator FadeInDelayOnMc() {
        // Waits one frame before counting the intro time.
        yield return null;

        yield return new WaitForSeconds(MissionIntro.IntroTime);
        MissionIntro.instance.FadeIn();
    }

    public void EnableAlnevanAI() {
        // Shows the participant bound to "Alnevan" and disables the model on the object tagged
        // PlayerAlnevan; each step is skipped when its object is not found.
        ConversationParticipant convPart = ConversationBindNames.Instance.GetParticipantFromBindName("Alnevan");
        if(convPart != null) {
            convPart.ShowParticipant();
        }
        alnevanPC = GameObject.FindGameObjectWithTag("PlayerAlnevan");
        if(alnevanPC) alnevanPC.GetComponent<AlnevanAnimationController>().DisableAlnevanModel();
    }

    public void DisableAlnevanAI() {
        // The participant is hidden only when two players are present; in every case the
        // PlayerAlnevan model is enabled.
        if(!GameInfo.IsOnlyPlayerInCoop && !GameInfo.IsSingle()) {
            ConversationParticipant convPart = ConversationBindNames.Instance.GetParticipantFromBindName("Alnevan");
            if(convPart != null) {
                convPart.HideParticipant();
            }
        }

        alnevanPC = GameObject.FindGameObjectWithTag("PlayerAlnevan");
        if(alnevanPC) alnevanPC.GetComponent<AlnevanAnimationController>().EnableAlnevanModel();
    }

    public void OnLeftRoom() {
        // Leaving the room clears gameHasStarted; an MC also tells the others it left.
        gameHasStarted = false;
        if(GameInfo.gameRole == GameRole.MC) {
            photonView.RPC("MCHasJoinedMessage", PhotonTargets.Others, false, PhotonNetwork.playerName);
        }
    }

    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        // Only the master brings a late joiner up to date: intel total, loading type, then the
        // hacker controller's state.
        if(!PhotonNetwork.isMasterClient) return;

        photonView.RPC("SyncIntelTotalCount", newPlayer, InfoLevel.instance.CollectibleIntelCount);

        photonView.RPC("SyncLoadingType", newPlayer, (int)loadingLevel);

        HackerController.instance.Sync_OnPhotonPlayerConnected(newPlayer);
        
    }

    public void OnPhotonPlayerDisconnected() {
        if(GameInfo.gameRole == GameRole.MC) {
            // The MC shows the left message locally with the name stored at join time, and if it
            // was still in the load handshake it unblocks so play can start.
            MCHasJoinedMessage(false, _hackerName);

            if (WaitingForOtherPlayer) {
                gameHasStarted = true;
                LoadingScreenManager.LoadingBarValue(1f);
            }
        }
    }

    [RPC]
    void MCHasJoinedMessage(bool isPositive, string playerName) {
        // Shows a join or leave message. Example: isPositive true with name N shows N followed by
        // the localized JOINED_GAME text as a notification; false shows the stored _hackerName
        // followed by LEFT_GAME as a warning and ignores playerName.
        ProdLog.Log("MCHasJoinedMessage positive: " + isPositive);
        if(isPositive && GameInfo.gameRole == GameRole.MC) {
            _hackerName = playerName;
        }
        // A join switches off the hacker view if it is active.
        if(isPositive && PlayerControls.instance.IsHackerViewActive) {
            PlayerControls.instance.SwitchHide_HackerView(PlayerControls.MCInterfaceState.Disabled);
        }

		string localizedText;

	    string joinedGame = LocalizationGUI.instance.Localized_Data[JOINED_GAME];
	    string leftGame = LocalizationGUI.instance.Localized_Data[LEFT_GAME];

	    localizedText = isPositive ? playerName + joinedGame : _hackerName + leftGame;

		PlayerMessageManager.instance.ShowPlayerMessage(
			PlayerMessageManager.PlayerMessageType.Simple,
			isPositive ? PlayerMessageManager.PlayerMessageNotificationType.Notify : PlayerMessageManager.PlayerMessageNotificationType.Warning,
			localizedText);
    }

    /// <summary>
    /// Calls Init on each active LineDataVisualiser in the scene.
    /// </summary>
    public static void InitVectrosity() {
        LineDataVisualiser[] ldVisualisers = FindObjectsOfType(typeof(LineDataVisualiser)) as LineDataVisualiser[];

        foreach (LineDataVisualiser ldv in ldVisualisers)
            ldv.Init();
    }

    /// <summary>
    /// On a real resume the tag search is repeated after LoadInteractableObjects, so the loop works
    /// on the objects as they stand after loading.
    /// </summary>
    private void InitializeInteractableObjects() {
        GameObject[] interactObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        if (IsLoadingFromSave  && LoadingType != SaveManager.GameLoading.LevelTransition) {
            SaveManager.instance.LoadInteractableObjects();
            interactObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        }

        for(int i = 0; i < interactObjects.Length; i++) {
            var scripts = interactObjects[i].GetComponents<InteractableObject>();
            // FirstStart runs on every InteractableObject component of each object; an object with
            // none is logged.
            foreach (var script in scripts) {
                script.FirstStart();
            }
            if (scripts.Length == 0) {
                Debug.LogError("Error: Interactable Object called " + interactObjects[i].name + " does not have an interactable object script attached");
            }

            if (interactObjects[i].GetComponent<InteractableObject>() == null) {
                Debug.LogError("Error: Interactable Object called " + interactObjects[i].name + " does not have an interactable object script attached");
            }
        }
    }

    private void InitializeObjectivesTriggersFromMC() {
        foreach(GameObject go in GameObject.FindGameObjectsWithTag("InteractableObject")) {
            InteractableObject io = go.GetComponent<InteractableObject>();

            // Exact type match: only components whose type is MissionObjectiveTrigger itself are
            // started, and only the first InteractableObject found on each object is checked.
            if(io != null && io.GetType() == typeof(MissionObjectiveTrigger)) {
                io.FirstStart();
            }
        }
    }

    private void SpawnIntelPickableObjects() {
        // INFOS
        GameObject[] pickableInfoObjectSpawners = GameObject.FindGameObjectsWithTag("InfoDeviceSpawner");

        for(int i = 0; i < pickableInfoObjectSpawners.Length; i++) {
            if(pickableInfoObjectSpawners[i].GetComponent<InfoDeviceSpawnerManager>() != null) {
                pickableInfoObjectSpawners[i].GetComponent<InfoDeviceSpawnerManager>().RandomlyInstantiateInfoDevices();
            }
        }
    }

    private void ExecuteRandomSpawners() {
        // The Agent rolls random objects; SyncRandomSpawners is the MC's counterpart.
        RandomObjectSpawner[] spawners = GameObject.FindObjectsOfType<RandomObjectSpawner>();
        for(int i = 0; i < spawners.Length; ++i) {
            spawners[i].SpawnRandomly();
        }
    }

    private void SyncRandomSpawners() {
        RandomObjectSpawner[] spawners = GameObject.FindObjectsOfType<RandomObjectSpawner>();
        for(int i = 0; i < spawners.Length; ++i) {
            spawners[i].SyncObjectsOnMC();
        }
    }

    [RPC]
    public void InstantiateMCObjects() {
        // Only the MC in co-op creates the conversation handler; single player does nothing.
        switch(GameInfo.gameMode) {
			case GameMode.Single:
					break;
			case GameMode.MultiCoop:
				if(GameInfo.gameRole == GameRole.MC)
				{
					InstantiateConversationMultiplayerHandler();
				}
				break;
        }
    }

    void InstantiateConversationMultiplayerHandler() {
        if(GameInfo.gameMode == GameMode.MultiCoop) {
            // PhotonNetwork.Instantiate loads the prefab by this resource path and creates it for
            // the peers in the room; the "(Clone)" suffix is stripped so the object keeps the
            // prefab's name.
            GameObject conversationMultiHandlerGO = (GameObject)PhotonNetwork.Instantiate(
				"ConversationsPrefabs/ConversationMultipHandler", Vector3.zero, Quaternion.identity, 0);
			conversationMultiHandlerGO.name = conversationMultiHandlerGO.name.Replace("(Clone)", string.Empty);
		}
    }

    void InstantiateMCAgentLevelTransitionHandler() {
        // Network object for level transitions, created by the Agent during StartFlow and renamed
        // the same way.
        GameObject agentLevelTransitionGO = (GameObject)PhotonNetwork.Instantiate(
            "NetworkCommunication/LevelTransition", Vector3.zero, Quaternion.identity, 0);
        agentLevelTransitionGO.name = agentLevelTransitionGO.name.Replace("(Clone)", string.Empty);
    }

    /// <summary>
    /// The master skips Alnevan's spawner. On a real resume, gun spawners and AI spawners are
    /// skipped, except Alnevan's AI spawner in KBE HQ, and enemy spawners are skipped entirely;
    /// otherwise an enemy spawner spawns only when set to OnInit.
    /// </summary>
    private static void InstantiateSpawners() {
        foreach(SpawnerBase spawner in FindObjectsOfType<SpawnerBase>()) {
            // The master skips the Alnevan spawner; the Alnevan side spawns it itself.
            if(spawner as AlnevanSpawner != null && PhotonNetwork.isMasterClient) {
                continue;
            }

            bool isAlnevan = spawner is AISpawner && ((AISpawner)spawner).bindName == "Alnevan";
            // When resuming a save, gun spawners and AI spawners are skipped, except Alnevan's
            // spawner in KBE HQ, since saved AI data respawns them below.
            if (IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition && (spawner is GunSpawner || (spawner is AISpawner && !GameInfo.IsKBEHQ()) || (spawner is AISpawner && GameInfo.IsKBEHQ() && !isAlnevan))) {
                continue;
            }

            AISpawnerEnemy enemySpawner = spawner as AISpawnerEnemy;
            if (enemySpawner == null) {
                spawner.Spawn();
            } else {
                if (IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) continue;
                else if (enemySpawner.spawnerType != EnemySpawnerType.OnInit) continue;
                else spawner.Spawn();
            }
        }
        
        if (IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) {
            // On a real resume StartFlow fills aiData before this runs, and each saved enemy
            // spawns itself.
            for (int i = 0; i < aiData.Count; ++i) {
                aiData[i].Spawn();
            }
        }
    }

    /// <summary>
    /// Mirrors InstantiateSpawners' skip rules for Init, then initialises the saved AI and loads
    /// detected enemies from the save.
    /// </summary>
    private static void InitSpawners() {
        foreach(SpawnerBase spawner in FindObjectsOfType<SpawnerBase>()) {
            if(spawner as AlnevanSpawner != null && PhotonNetwork.isMasterClient) {
                continue;
            }

            if (IsLoadingFromSave  && LoadingType != SaveManager.GameLoading.LevelTransition && (spawner.GetType() == typeof(GunSpawner) || (spawner is AISpawner && !GameInfo.IsKBEHQ()) || (spawner is AISpawner && GameInfo.IsKBEHQ() && ((AISpawner)spawner).bindName != "Alnevan"))) {
                continue;
            }

            AISpawnerEnemy enemySpawner = spawner as AISpawnerEnemy;
            if(enemySpawner == null) {
                spawner.Init();
            } else {
                if(enemySpawner.spawnerType != EnemySpawnerType.OnInit) continue;
                spawner.Init();
            }
        }

        if (IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) {
            for (int i = 0; i < aiData.Count; ++i) {
                aiData[i].Init();
            }
        }

        if(IsLoadingFromSave && LoadingType != SaveManager.GameLoading.LevelTransition) {
            SaveManager.instance.LoadDetectedEnemies();
        }
    }

    void Update() {
        // Cleared once per frame, so whatever MiscUtils.whileCount holds covers a single frame.
        MiscUtils.whileCount.Clear();
    }
}
