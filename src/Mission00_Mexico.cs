using Common;
using EnumOptimization.Generics;
using PathologicalGames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Mission00_Mexico : ObjectivesStory, IDisposable
{
    private const string MEXICO_STATE_DICT = "MexicoState";

    private const string SKIP_UNTIL_GUID_AGENT = "71157fe3-9442-4feb-a30b-5e62893abcbb";
    private const string SKIP_UNTIL_GUID_HACKER = "5dc4b4e3-f1a7-4c2a-a390-aeefd599e7bd";

    private const string FINISHED_TUTORIAL_AGENT = "5abd637c-3a30-4a01-b622-13ff81c73ee1";
    private const string FINISHED_TUTORIAL_HACKER = "c4343a4f-dd04-4ea6-a099-9ed7867c8721";
    private const int agentTutorialObjectiveCount = 13;
    private const int hackerTutorialObjectiveCount = 11;

    private enum SavedData
    {
        hasEnteredWarehouse,
    }

    private class ObjectiveData
    {
        public enum State { NotYetFinished, Finished };
        public State state;
        public TutorialObjectiveLogic logic;
        public Objective objective;

        public int currentJump;
        public int jumpTo;
    }

    public const string GUID_Agent_Movement = "a05b91b8-c810-453d-8a94-c8d67260fe33";
    public const string GUID_Agent_Lockpicking = "df20cfe7-c053-41e0-9729-ec60615bd92f";
    public const string GUID_Agent_Mantle = "507cf8f9-1943-42a1-ba8a-1a663ad5af40";
    public const string GUID_Agent_Sneak = "13a1ba79-17db-44d8-9dc8-c0482d50b440";
    public const string GUID_Agent_CoverToCover = "caecde16-3343-4d2f-ba2e-74180d4a8da3";
    public const string GUID_Agent_SwitchHackerSecDoor = "1ebe0538-af74-4042-9094-84595cee0c17";
    public const string GUID_Agent_SecurityDoor = "3f129793-b639-43a5-ac3b-f89774fcbfa0";
    public const string GUID_Agent_MissionIntel = "3442ccb5-822a-43e4-87e0-8ec59f1bde47";
    public const string GUID_Agent_Gadgets = "7f7960c2-d764-40be-a41f-7be07bc02c83";
    public const string GUID_Agent_Pager = "e9a54723-e20e-4e39-a408-d8d86e5f57a9";
    public const string GUID_Agent_SwitchHackerPager = "d46069f8-ed63-451e-a32a-0d9ebd4f1f03";
    public const string GUID_Agent_Takedown = "adea84be-67d1-47d4-9b40-cc86ecbd78c1";
    public const string GUID_Agent_RotatingCamera = "d886c27a-be5c-4bb3-b462-34a87104a1c9";
    public const string GUID_Agent_SwitchHackerStaticCamera = "8bbc9ae2-44b1-4236-b63f-7e288916764e";
    public const string GUID_Agent_StaticCamera = "dea997c1-af48-41a9-b65a-35dc9533c3a5";
    public const string GUID_Agent_MantleExit = "29ae20e3-a723-455d-9e27-12c9297167a1";
    public const string GUID_Agent_ConnectToPC = "71157fe3-9442-4feb-a30b-5e62893abcbb";
    public const string GUID_Agent_SwitchHackerModem = "24ca43d2-8272-41ee-89ec-f35f6b4aecf4";
    public const string GUID_Agent_FinishedTutorial = "5abd637c-3a30-4a01-b622-13ff81c73ee1";

    public const string GUID_Hacker_TacticalMap = "a8359a60-3081-4801-aeb6-95a3eeb13deb";
    public const string GUID_Hacker_Cameras = "c584ab79-dd41-4cc2-aea1-bd8504aa5d99";
    public const string GUID_Hacker_NetworkView = "4a67fd52-ff8a-4528-abe2-966712ac99f2";
    public const string GUID_Hacker_MoveToFirewall = "f64fdf03-ce79-49fd-8424-e4594edeb1fd";
    public const string GUID_Hacker_HackFirewall = "7cf98742-802c-4093-9d4b-a0536d99299c";
    public const string GUID_Hacker_ClickOnDoorNode = "4bd26075-914e-4cc1-b0e4-77977289718d";
    public const string GUID_Hacker_MoveToDoor = "5c8341c3-6c49-4afb-89d1-96b40878ab04";
    public const string GUID_Hacker_HighSecurityDoor = "ff845088-7ea6-41db-8b03-7f755f13d762";
    public const string GUID_Hacker_Console = "896b0d1d-88d5-44ec-8c7b-932a53f86cce";
    public const string GUID_Hacker_SwitchAgentInitial = "a7585d2b-f43b-4bcd-80c9-e381bb764f1a";
    public const string GUID_Hacker_CommunicatePassword = "6b1fc8d7-3a72-44cd-908c-aef17c97145f";
    public const string GUID_Hacker_Pager = "184e844e-6ea9-48f1-aa7b-1206c43c67aa";
    public const string GUID_Hacker_SwitchAgentAfterPager = "6e300452-8115-40a2-b092-f83be4d8d244";
    public const string GUID_Hacker_StaticCamera = "2a314db8-25b4-42d1-a2d1-b444d02202ee";
    public const string GUID_Hacker_MoveToHomeNode = "5dc4b4e3-f1a7-4c2a-a390-aeefd599e7bd";
    public const string GUID_Hacker_Modem = "9155bfd6-aca6-4726-91ac-6218589d9f92";
    public const string GUID_Hacker_Admin = "4f8d7973-1339-4cc1-87a9-c559be58bc0f";
    public const string GUID_Hacker_MultipleFloors = "3c1d0950-79e8-4da8-9538-7e8ba75f8fed";
    public const string GUID_Hacker_MinMax = "78bc253b-6353-4409-aeac-4a58c4e9936d";
    public const string GUID_Hacker_FinishedTutorial = "c4343a4f-dd04-4ea6-a099-9ed7867c8721";

    public const string GUID_Both_Cellar = "603e1389-19f0-4925-b56c-5a380386ab94";
    public const string GUID_Both_Bugs = "183014d9-ddf7-4391-a530-ea8e530257ae";

    private const string SPOTTED_RELOAD_DICT_NAME = "BeingSpottedReloadsGame";
    private const bool isDebugging = false;
    private const bool jumpOverObjectives = false;
    private const bool addFinishedObjectiveToHUD = false;


    private enum ScriptState
    {
        NotInitialized,
        Started,
        FinishedTutorial
    }

    private ScriptState currentScriptState;
    private ScriptState CurrentScriptState
    {
        get
        {
            return currentScriptState;
        }
        set
        {
            currentScriptState = value;
            LocalStoryDictionary.instance.SetVariable(MEXICO_STATE_DICT, (int) value);
        }
    }

    //tutorial markers
    private GameObject currentMarker;
    private readonly Dictionary<Objective.Owner, ObjectiveData> logicState = new Dictionary<Objective.Owner, ObjectiveData>();
    private Tutorial_Skip skipTutorialLogic;
    private Tutorial_Both_Bugs bugsLogic;
    private TutorialObjectiveLogic.PromptProperties lastPromptProperties;

    public bool BeingSpottedReloadsGame
    {
        get
        {
            if (!LocalStoryDictionary.instance.StoryDictionary.ContainsKey(SPOTTED_RELOAD_DICT_NAME))
            {
                return true;
            }

            return LocalStoryDictionary.instance.GetVariable(SPOTTED_RELOAD_DICT_NAME, bool.Parse);
        }
        set { LocalStoryDictionary.instance.SetVariable(SPOTTED_RELOAD_DICT_NAME, value); }
    }

    private readonly List<SecurityCamInteractable> securityCamsInLvl = new List<SecurityCamInteractable>();
    private readonly List<AlarmInteractable> alarmsInLvl = new List<AlarmInteractable>();
    private bool addObjectivesToHUD = true;

    private AICoordinator aiCoordinator;
    private TakedownController takedownController;

    TutorialMarker[] tutorialMarkers;

    private GameObject trajectorySim;

    private DoorSecurity warehouseDoor;

    private AgentLocomotionController agentLocomotionController;
    private bool hasLoadedGame;
    private bool isNavmeshControlled;

    public Mission00_Mexico()
    {
        Debug.Log("Mission00_Mexico Constructor");
    }

    private ObjectiveData Agent
    {
        get { return GetStateData(Objective.Owner.Agent); }
    }

    private ObjectiveData Hacker
    {
        get { return GetStateData(Objective.Owner.Hacker); }
    }

    private ObjectiveData GetStateData(Objective.Owner owner)
    {
        ObjectiveData val;
        if (logicState.TryGetValue(owner, out val))
        {
            return val;
        }
        return null;
    }

    public override void StartLevelOnServerAndClient()
    {
        PlayerControls.instance.IsAllowedToOpenPauseMenu = false;
        IconBarManager.instance.DisableBar();

        base.StartLevelOnServerAndClient();
        base.StartLevel();

        agentLocomotionController = GameInfoHelper.GetMyAvatar().GetComponent<AgentLocomotionController>();

        takedownController = GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>();
        takedownController.TakeDownOverEvent += OnTakeDownOver;

        if (!hasLoadedGame)
        {
            CurrentScriptState = ScriptState.NotInitialized;
        }
        else
        {
            string state = LocalStoryDictionary.instance.GetString(MEXICO_STATE_DICT);
            if (!string.IsNullOrEmpty(state))
            {
                currentScriptState = EnumOptimization.Generics.Enum<ScriptState>.Parse(state, false, true);
            }
        }

        LevelTransition.instance.AboutToReloadGame += OnAboutToReloadGame;

        if (currentScriptState != ScriptState.FinishedTutorial)
        {
            Objective.Status gadgetsObj = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Agent_Gadgets).status;
            if (gadgetsObj != Objective.Status.Completed)
            {
                PlayerControls.instance.IsInventoryEnabled = false;
            }
            Objective.Status switchAgentInitialObj = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_SwitchAgentInitial).status;
            Objective.Status switchHackerSecDoorObj = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Agent_SwitchHackerSecDoor).status;
            if (switchAgentInitialObj == Objective.Status.Watched)
            {
                if ((switchHackerSecDoorObj == Objective.Status.Watched) || switchHackerSecDoorObj == Objective.Status.Completed)
                {
                    PlayerControls.instance.SwitchingViewEnabled = false;
                }
            }
            if (MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_MinMax).status != Objective.Status.Completed)
            {
                HackersControls.instance.MaximizingEnabled = false;
            }


            if (!hasLoadedGame)
            {
                Inventory.instance.AddOrSwapGadget(GadgetType.GadgetRemoteModem, null);
            }

            if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent))
            {
                SetTagCasterActive(false);
            }
        }

        if ((GameInfo.IsMulti() && GameInfo.isServer) || GameInfo.IsSingle())
        {
            if (!hasLoadedGame || (hasLoadedGame && currentScriptState != ScriptState.FinishedTutorial))
            {
                InfoLevel.instance.DisableAdmin = true;
            }
        }

        trajectorySim = GameObject.FindGameObjectWithTag("VisualAid");
        if (trajectorySim != null)
        {
            trajectorySim.SetActive(false);
        }

        SilhouetteManager.instance.SetSilhouettesActive(false);

        GameObject markers = GameObject.FindGameObjectWithTag("ObjectiveMarkersParent");
        if (markers == null)
        {
            Debug.LogError("No objective markers parent!");
        }
        else
        {
            tutorialMarkers = markers.GetComponentsInChildren<TutorialMarker>();
        }

        if (BeingSpottedReloadsGame && GameInfo.isServer)
        {
            GameObject aiManagerObject = GameObject.FindGameObjectWithTag("AIManager");
            aiCoordinator = aiManagerObject.GetComponent<AICoordinator>();
            aiCoordinator.AIFullAwarenessEvent += OnSpottedPlayerEvent;

            List<InteractableObject> securityCamObjects = MiscUtils.GetInteractableObjectByType(typeof(SecurityCamInteractable));
            for (int i = 0; i < securityCamObjects.Count; i++)
            {
                SecurityCamInteractable securityCam = (SecurityCamInteractable)securityCamObjects[i];
                if (securityCam != null)
                {
                    securityCamsInLvl.Add(securityCam);
                }
                securityCam.CameraStateSwitched += OnACameraStateSwitched;
            }

            List<InteractableObject> alarmObjects = MiscUtils.GetInteractableObjectByType(typeof(AlarmInteractable));
            for (int i = 0; i < alarmObjects.Count; i++)
            {
                AlarmInteractable alarm = (AlarmInteractable)alarmObjects[i];
                if (alarm != null)
                {
                    alarmsInLvl.Add(alarm);
                }
                alarm.AlarmStateChanged += OnAlarmStateSwitched;
            }
        }

        LoadUIBlockers();

        warehouseDoor = MiscUtils.GetFirstInteractableObjectByTag<DoorSecurity>("SouthernWarehouseDoor");
        warehouseDoor.ChangedDoorSecurityState += WarehouseDoorChangedDoorSecurityState;
        if (warehouseDoor == null)
        {
            Debug.LogError("Couldn't find the warehouse door!");
        }

        if (GameInfo.isClient || hasLoadedGame && CurrentScriptState != ScriptState.NotInitialized)
        {
            StartTutorial();
        }

        MissionObjectiveManager.instance.StartTimerExplicitly();
    }

    public override void StartLevel()
    {
        HackerController.instance.AvailableHealthKit = 0;
        HackerController.instance.AvailableAmmo = 0;
        HackerController.instance.AvailableBribes = 0;
        HackerController.instance.AvailableSocialEngineer = 0;
        HackerController.instance.AvailableCleaner = 0;

        if (!LocalStoryDictionary.instance.GetBool("ThugsOverheard_Played"))
        {
            ConversationBindNames.Instance.GetParticipantFromBindName("PoliceMexican01").GameObject.GetComponent<AISensors>().isDeaf = true;
            ConversationBindNames.Instance.GetParticipantFromBindName("PoliceMexican02").GameObject.GetComponent<AISensors>().isDeaf = true;
        }
    }

    private void StartTutorial()
    {
        if (GameInfo.IsSingle()
            && MissionObjectiveManager.instance.GetObjectiveByID(GUID_Agent_SwitchHackerSecDoor).status != Objective.Status.Completed)
        {
            ObjectiveMessageScreen.instance.LimitToSameRoleObjectives = true;
        }

        logicState.Add(Objective.Owner.Agent, new ObjectiveData());
        logicState.Add(Objective.Owner.Hacker, new ObjectiveData());

        if (!hasLoadedGame && (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole != GameRole.MC)))
        {
            InitializeSkipTutorial();
        }

        if (GameInfo.gameRole == GameRole.MC
            || GameInfo.IsSingle()
            || (GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop && GameInfo.gameRole == GameRole.Agent))
        {
            EnterLogic(Objective.Owner.Hacker);
        }
        if (GameInfo.gameRole == GameRole.Agent)
        {
            EnterLogic(Objective.Owner.Agent);
        }

        if (!hasLoadedGame && bugsLogic == null)
        {
            InitializeBuggableCircuitObjective();
        }

        if (!hasLoadedGame)
        {
            CurrentScriptState = ScriptState.Started;
            MissionObjectiveManager.RefreshObjectivesHUD();
        }

        UpdateBugsObjectiveName(bugsLogic.BuggedCircuitsCount);

        if (!hasLoadedGame)
        {
            if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole != GameRole.MC))
            {
                SaveManager.instance.SaveMissionData(true);
            }
        }

        PlayerControls.instance.IsAllowedToOpenPauseMenu = true;
    }

    private void OnAboutToReloadGame()
    {
        ClearLogic();
    }

    private void InitializeSkipTutorial()
    {
        skipTutorialLogic = new Tutorial_Skip(Objective.Owner.Agent, string.Empty);
        skipTutorialLogic.SkippedTutorial += OnTutorialSkipped;
        skipTutorialLogic.CreatedPrompt += SkipTutorialOnCreatedPrompt;
        skipTutorialLogic.ClosedPrompt += SkipTutorialOnClosedPrompt;
    }

    private void InitializeBuggableCircuitObjective()
    {
        bugsLogic = new Tutorial_Both_Bugs(Objective.Owner.Both, GUID_Both_Bugs, this);

        bugsLogic.NewCircuitBugged += BugsLogicOnNewCircuitBugged;
        bugsLogic.Finished += BugsLogicOnFinished;
        bugsLogic.ObjectiveStarted += OnObjectiveStarted;
        bugsLogic.OnStart();
        MissionObjectiveManager.instance.SwitchObjectiveState(GUID_Both_Bugs, Objective.Status.Active, true);
    }

    private void InvalidateUnrelatedObjectives()
    {
        var dictValues = MissionObjectiveManager.instance.MissionObjectivesDict.Values;
        foreach (var objective in dictValues)
        {
            Objective.GameMode mode = GameInfo.IsSingle() ? Objective.GameMode.Single : Objective.GameMode.Multi;
            if (objective.gameMode != Objective.GameMode.None && objective.gameMode != mode)
            {
                objective.status = Objective.Status.Completed;
            }
        }
    }

    private bool IsGameModeValid(string objectiveId)
    {
        Objective objective = MissionObjectiveManager.instance.listObjectives.Where(obj => obj.idObjective == objectiveId).FirstOrDefault();
        Objective.GameMode mode = GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop || GameInfo.IsSingle()
            ? Objective.GameMode.Single
            : Objective.GameMode.Multi;
        return objective.gameMode == Objective.GameMode.None || objective.gameMode == mode;
    }

    public override void Dispose()
    {
        base.Dispose();
        ClearLogic();
    }

    private void ClearLogic()
    {
        UnsubsribeSkipTutorialEvents();

        if (LevelTransition.instance != null)
        {
            LevelTransition.instance.AboutToReloadGame -= OnAboutToReloadGame;
        }

        if (aiCoordinator != null)
        {
            aiCoordinator.AIFullAwarenessEvent -= OnSpottedPlayerEvent;
        }

        for (int i = 0; i < securityCamsInLvl.Count; i++)
        {
            if (securityCamsInLvl[i] != null)
            {
                securityCamsInLvl[i].CameraStateSwitched -= OnACameraStateSwitched;
            }
        }

        for (int i = 0; i < alarmsInLvl.Count; i++)
        {
            if (alarmsInLvl[i] != null)
            {
                alarmsInLvl[i].AlarmStateChanged -= OnAlarmStateSwitched;
            }
        }

        if (Agent != null)
        {
            if (Agent.logic != null)
            {
                Agent.logic.Dispose();
                Agent.logic = null;
            }

            ObjectiveData agentState = GetStateData(Objective.Owner.Agent);
            if (agentState != null)
            {
                agentState = null;
            }
        }

        if (Hacker != null)
        {
            if (Hacker.logic != null)
            {
                Hacker.logic.Dispose();
                Hacker.logic = null;
            }

            ObjectiveData hackerState = GetStateData(Objective.Owner.Hacker);
            if (hackerState != null)
            {
                hackerState = null;
            }
        }
    }

    private void UnsubsribeSkipTutorialEvents()
    {
        if (skipTutorialLogic != null)
        {
            skipTutorialLogic.SkippedTutorial -= OnTutorialSkipped;
            skipTutorialLogic.CreatedPrompt -= SkipTutorialOnCreatedPrompt;
            skipTutorialLogic.ClosedPrompt -= SkipTutorialOnClosedPrompt;
        }
    }


    protected override void OnHackerSideSwitched(bool isHackerViewActive)
    {
        base.OnHackerSideSwitched(isHackerViewActive);
        if (CurrentScriptState == ScriptState.NotInitialized)
        {
            return;
        }

        if (Agent.logic != null)
        {
            Agent.logic.PlayerSwitchedRole(isHackerViewActive);
            if (isHackerViewActive)
            {
                ObjectiveMessageScreen.instance.DestroyMessage(Agent.objective.idObjective);
            }
            else if (!Agent.logic.HasStarted)
            {
                ObjectiveMessageScreen.instance.DestroyMessage(Agent.objective.idObjective);
            }

        }
        if (Hacker.logic != null)
        {
            Hacker.logic.PlayerSwitchedRole(isHackerViewActive);
            if (!isHackerViewActive)
            {
                ObjectiveMessageScreen.instance.DestroyMessage(Hacker.objective.idObjective);
            }
            else if (!Hacker.logic.HasStarted)
            {
                ObjectiveMessageScreen.instance.DestroyMessage(Hacker.objective.idObjective);
            }
        }
    }

    private void EnterLogic(Objective.Owner owner)
    {
        bool objectiveValid = false;
        Objective nextObjective = null;
        int count = 0;
        while (!objectiveValid)
        {
            nextObjective = GetNextUncompletedObjective(owner);
            objectiveValid = IsGameModeValid(nextObjective.idObjective);
            if (!objectiveValid)
            {
                ObjectiveAchieved(nextObjective.idObjective, false);
            }

            if (count > 1000)
            {
                Debug.LogError("OK this loop is fucked up, fix it!");
                break;
            }
            count++;
            MiscUtils.RegisterWhileLoop(this);
        }
        if (nextObjective != null)
        {
            ObjectiveData data = GetStateData(owner);
            TutorialObjectiveLogic logic = CreateNewLogic(owner, nextObjective.idObjective);
            data.objective = nextObjective;
            data.logic = logic;
            data.logic.Finished += () => LogicFinished(owner);
            data.logic.CreatedPrompt += OnCreatedPrompt;
            data.logic.ObjectiveStarted += OnObjectiveStarted;
            RunObjectiveSpecificLogicOnEnter(owner, nextObjective);

            data.logic.OnStart();
        }
        else
        {
            Debug.LogError("Next objective is null");
        }
    }

    private void RunObjectiveSpecificLogicOnEnter(Objective.Owner owner, Objective objective)
    {
        if (owner == Objective.Owner.Agent && PhotonNetwork.isMasterClient)
        {
            currentMarker = AddTutorialObjectiveMarker(MarkerHandler.ObjectiveType.Primary, Agent.objective.name, objective.idObjective);
        }

        if (objective.idObjective == GUID_Agent_Gadgets)
        {
            trajectorySim.SetActive(true);
        }
    }

    private void OnObjectiveStarted(string objectiveId)
    {
        MissionObjectiveManager.instance.SwitchObjectiveState(objectiveId, Objective.Status.Active, true);
        ObjectiveMessageScreen.instance.RefreshObjectives();
    }

    private void ExitLogic(Objective.Owner owner)
    {
        ObjectiveData data = GetStateData(owner);
        if (GameInfo.gameRole == GameRole.Agent)
        {
            SilhouetteManager.instance.DisablePerObjective(data.objective.idObjective);
        }
        data.logic.Finished -= () => LogicFinished(owner);
        data.logic.CreatedPrompt -= OnCreatedPrompt;
        data.logic.ObjectiveStarted -= OnObjectiveStarted;
        data.logic.Dispose();
        data.logic = null;
        data.objective = null;

        if (owner == Objective.Owner.Agent)
        {
            RemoveCurrentMarker();
        }
    }

    private void LogicFinished(Objective.Owner owner)
    {
        ObjectiveData data = GetStateData(owner);
        ObjectiveAchieved(data.objective.idObjective, false);
        ExitLogic(owner);
        EnterLogic(owner);
    }

    protected override void ObjectiveAchieved(string objectiveId, bool showPlayerMessage = true)
    {
        base.ObjectiveAchieved(objectiveId, showPlayerMessage);
    }

    private Objective GetNextUncompletedObjective(Objective.Owner owner)
    {
        Objective objective = MissionObjectiveManager.instance.MissionObjectivesDict.Values
            .Where(obj => (obj.owner == owner || obj.owner == Objective.Owner.Both)
            && obj.status != Objective.Status.Completed
            && !obj.optional)
            .FirstOrDefault();
        return objective;
    }

    public override bool TryTranslateObjectiveName(string objectiveId, out string objectiveName)
    {
        base.TryTranslateObjectiveName(objectiveId, out objectiveName);
        string key = "Tutorial_" + objectiveId;
        if (LocalizationGUI.instance.Localized_Data.ContainsKey(key))
        {
            objectiveName = LocalizationGUI.instance.GetLocalizedText(key);
            return true;
        }
        return false;
    }

    public static int GetCurrentObjectiveCountNumber(string objectiveId)
    {
        switch (objectiveId)
        {
            case GUID_Hacker_TacticalMap:
                return 1;
            case GUID_Hacker_Cameras:
                return 2;
            case GUID_Hacker_NetworkView:
                return 3;
            case GUID_Hacker_MoveToFirewall:
                return 4;
            case GUID_Hacker_HackFirewall:
                return 5;
            case GUID_Hacker_ClickOnDoorNode:
                return 6;
            case GUID_Hacker_MoveToDoor:
                return 7;
            case GUID_Hacker_HighSecurityDoor:
                return 8;
            case GUID_Hacker_Console:
            case GUID_Hacker_SwitchAgentInitial:
            case GUID_Hacker_CommunicatePassword:
                return 9;
            case GUID_Hacker_Pager:
            case GUID_Hacker_SwitchAgentAfterPager:
                return 10;
            case GUID_Hacker_StaticCamera:
                return 11;

            case GUID_Agent_Movement:
                return 1;
            case GUID_Agent_Lockpicking:
                return 2;
            case GUID_Agent_Mantle:
                return 3;
            case GUID_Agent_Sneak:
                return 4;
            case GUID_Agent_CoverToCover:
                return 5;
            case GUID_Agent_SwitchHackerSecDoor:
            case GUID_Agent_SecurityDoor:
                return 6;
            case GUID_Agent_MissionIntel:
                return 7;
            case GUID_Agent_Gadgets:
                return 8;
            case GUID_Agent_Pager:
            case GUID_Agent_SwitchHackerPager:
                return 9;
            case GUID_Agent_Takedown:
                return 10;
            case GUID_Agent_RotatingCamera:
                return 11;
            case GUID_Agent_SwitchHackerStaticCamera:
            case GUID_Agent_StaticCamera:
                return 12;
            case GUID_Agent_MantleExit:
                return 13;

            default:
                return 0;
        }
    }

    public static int GetTotalObjectiveCountPerRole(Objective.Owner owner)
    {
        if (owner == Objective.Owner.Agent)
        {
            return agentTutorialObjectiveCount;
        }
        if (owner == Objective.Owner.Hacker)
        {
            return hackerTutorialObjectiveCount;
        }
        return 0;
    }

    private TutorialObjectiveLogic CreateNewLogic(Objective.Owner owner, string objectiveId)
    {
        TutorialObjectiveLogic logic = null;

        switch (objectiveId)
        {
            case GUID_Agent_Movement:
                logic = new Tutorial_Agent_Movement(owner, objectiveId);
                break;
            case GUID_Agent_Lockpicking:
                logic = new Tutorial_Agent_Lockpicking(owner, objectiveId);
                break;
            case GUID_Agent_Mantle:
                logic = new Tutorial_Agent_Mantle(owner, objectiveId);
                break;
            case GUID_Agent_Sneak:
                logic = new Tutorial_Agent_Sneak(owner, objectiveId);
                break;
            case GUID_Agent_CoverToCover:
                logic = new Tutorial_Agent_CoverToCover(owner, objectiveId);
                break;
            case GUID_Agent_SecurityDoor:
                logic = new Tutorial_Agent_SecurityDoor(owner, objectiveId);
                break;
            case GUID_Agent_SwitchHackerSecDoor:
                logic = new Tutorial_Agent_SwitchHackerSecDoor(owner, objectiveId);
                break;
            case GUID_Agent_MissionIntel:
                logic = new Tutorial_Agent_MissionIntel(owner, objectiveId);
                break;
            case GUID_Agent_Gadgets:
                logic = new Tutorial_Agent_Gadgets(owner, objectiveId);
                break;
            case GUID_Agent_Pager:
                logic = new Tutorial_Agent_Pager(owner, objectiveId);
                break;
            case GUID_Agent_SwitchHackerPager:
                logic = new Tutorial_Agent_SwitchHackerPager(owner, objectiveId);
                break;
            case GUID_Agent_Takedown:
                logic = new Tutorial_Agent_Takedown(owner, objectiveId);
                break;
            case GUID_Agent_RotatingCamera:
                logic = new Tutorial_Agent_RotatingCamera(owner, objectiveId);
                break;
            case GUID_Agent_SwitchHackerStaticCamera:
                logic = new Tutorial_Agent_SwitchHackerStaticCamera(owner, objectiveId);
                break;
            case GUID_Agent_StaticCamera:
                logic = new Tutorial_Agent_StaticCamera(owner, objectiveId);
                break;
            case GUID_Agent_MantleExit:
                logic = new Tutorial_Agent_MantleExit(owner, objectiveId);
                break;
            case GUID_Agent_ConnectToPC:
                logic = new Tutorial_Agent_ConnectToPC(owner, objectiveId);
                break;
            case GUID_Agent_SwitchHackerModem:
                logic = new Tutorial_Agent_SwitchHackerModem(owner, objectiveId);
                break;
            case GUID_Agent_FinishedTutorial:
                logic = new Tutorial_Agent_FinishedTutorial(owner, objectiveId);
                break;

            case GUID_Hacker_MinMax:
                logic = new Tutorial_Hacker_MinMax(owner, objectiveId);
                break;
            case GUID_Hacker_NetworkView:
                logic = new Tutorial_Hacker_NetworkView(owner, objectiveId);
                break;
            case GUID_Hacker_MoveToFirewall:
                logic = new Tutorial_Hacker_MoveToFirewall(owner, objectiveId);
                break;
            case GUID_Hacker_HackFirewall:
                logic = new Tutorial_Hacker_HackFirewall(owner, objectiveId);
                break;
            case GUID_Hacker_MoveToDoor:
                logic = new Tutorial_Hacker_MoveToDoor(owner, objectiveId);
                break;
            case GUID_Hacker_HighSecurityDoor:
                logic = new Tutorial_Hacker_HighSecurityDoor(owner, objectiveId);
                break;
            case GUID_Hacker_TacticalMap:
                logic = new Tutorial_Hacker_SwapToTacticalMap(owner, objectiveId);
                break;
            case GUID_Hacker_Console:
                logic = new Tutorial_Hacker_Console(owner, objectiveId);
                break;
            case GUID_Hacker_SwitchAgentInitial:
                logic = new Tutorial_Hacker_SwitchAgentInitial(owner, objectiveId);
                break;
            case GUID_Hacker_Pager:
                logic = new Tutorial_Hacker_Pager(owner, objectiveId);
                break;
            case GUID_Hacker_SwitchAgentAfterPager:
                logic = new Tutorial_Hacker_SwitchAgentAfterPager(owner, objectiveId);
                break;
            case GUID_Hacker_Cameras:
                logic = new Tutorial_Hacker_Cameras(owner, objectiveId);
                break;
            case GUID_Hacker_MoveToHomeNode:
                logic = new Tutorial_Hacker_MoveToHomeNode(owner, objectiveId);
                break;
            case GUID_Hacker_Modem:
                logic = new Tutorial_Hacker_Modem(owner, objectiveId);
                break;
            case GUID_Hacker_MultipleFloors:
                logic = new Tutorial_Hacker_MultipleFloors(owner, objectiveId);
                break;
            case GUID_Hacker_Admin:
                logic = new Tutorial_Hacker_Admin(owner, objectiveId);
                break;
            case GUID_Hacker_FinishedTutorial:
                logic = new Tutorial_Hacker_FinishedTutorial(owner, objectiveId);
                break;
            case GUID_Hacker_CommunicatePassword:
                logic = new Tutorial_Hacker_CommunicatePassword(owner, objectiveId);
                break;
            case GUID_Hacker_StaticCamera:
                logic = new Tutorial_Hacker_StaticCamera(owner, objectiveId);
                break;
            case GUID_Hacker_ClickOnDoorNode:
                logic = new Tutorial_Hacker_ClickOnDoorNode(owner, objectiveId);
                break;
            case GUID_Both_Cellar:
                logic = new Tutorial_Both_Cellar(owner, objectiveId);
                break;
        }

        if (logic == null)
        {
            Debug.LogError("Objective logic of ID: " + objectiveId + " / owner: " + owner + " not defined here, did you forget to put it in this list?");
        }

        return logic;
    }

    private bool HasObjectiveHudPrompt(string objectiveID)
    {
        if (objectiveID == GUID_Agent_MantleExit)
        {
            return false;
        }

        return addObjectivesToHUD;
    }

    private void ForceFinishObjective(Objective.Owner owner)
    {
        GetStateData(owner).logic.Finish();
    }

    private bool HasFinishedTutorialObjectives(Objective.Owner owner)
    {
        Objective objective = GetNextUncompletedObjective(owner);
        if (objective == null)
        {
            return true;
        }

        if (objective.idObjective == GUID_Both_Cellar)
        {
            return true;
        }
        return false;
    }

    private void OnCreatedPrompt(TutorialObjectiveLogic.PromptProperties promptProperties)
    {
        if (GameInfo.gameRole == GameRole.Agent)
        {
            lastPromptProperties = promptProperties;
        }
    }

    void OnSpottedPlayerEvent(GameObject ai)
    {
        MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
        MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.TutorialGuard);
    }

    void OnACameraStateSwitched(SecurityCamInteractable.SecurityCamStates newState)
    {
        if( newState == SecurityCamInteractable.SecurityCamStates.Alarm )
        {
            MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
            MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.TutorialCamera);
        }              
    }

    void OnAlarmStateSwitched(AlarmInteractable.AlarmStates newState)
    {
        if (newState == AlarmInteractable.AlarmStates.On)
        {
            MissionDoneScreenManager.instance.ScreenHasFinished += DelayedReloadGame;
            MissionDoneScreenManager.instance.EnableScreen(MissionDoneScreenManager.ScreenReason.TutorialAlarm);
        }
    }

    public override void Timer()
    {
        base.Timer();

        switch (CurrentScriptState)
        {
            case ScriptState.NotInitialized:
                if (GameInfo.gameRole == GameRole.Agent && isNavmeshControlled)
                {
                    AgentNavmeshMove state = agentLocomotionController.state as AgentNavmeshMove;
                    if (state != null && state.isDone)
                    {
                        isNavmeshControlled = false;
                        agentLocomotionController.CancelNavmeshMove();
                        StartTutorial();
                    }
                }
                break;

            case ScriptState.Started:
                if (HasFinishedTutorialObjectives(Objective.Owner.Hacker))
                {
                    Hacker.state = ObjectiveData.State.Finished;
                }
                if (HasFinishedTutorialObjectives(Objective.Owner.Agent))
                {
                    Agent.state = ObjectiveData.State.Finished;
                }

                if (BeingSpottedReloadsGame && Agent.state == ObjectiveData.State.Finished)
                {
                    DisableBeingSpottedReloadsTheGame();
                }

                if (Hacker.state == ObjectiveData.State.Finished && Agent.state == ObjectiveData.State.Finished)
                {
                    FinishTutorial();
                }
                else if (MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Both_Cellar).status != Objective.Status.Completed)
                {
                    RunObjectiveTimer(Objective.Owner.Agent);
                    RunObjectiveTimer(Objective.Owner.Hacker);
                }

                break;
        }
    }

    private void FinishTutorial()
    {
        CurrentScriptState = ScriptState.FinishedTutorial;

        PlayerControls.instance.SwitchingViewEnabled = true;
        PlayerControls.instance.IsInventoryEnabled = true;
        InfoLevel.instance.DisableAdmin = false;
        if (GameInfo.IsSingle() || (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent))
        {
            SetTagCasterActive(true);
        }
        UnsubsribeSkipTutorialEvents();
    }

    private void DisableBeingSpottedReloadsTheGame()
    {

        try
        {
            BeingSpottedReloadsGame = false;
            if (aiCoordinator != null)
            {
                aiCoordinator.AIFullAwarenessEvent -= OnSpottedPlayerEvent;
            }

            for (int i = 0; i < securityCamsInLvl.Count; i++)
            {
                if (securityCamsInLvl[i] != null)
                {
                    securityCamsInLvl[i].CameraStateSwitched -= OnACameraStateSwitched;
                }
            }

            for (int i = 0; i < alarmsInLvl.Count; i++)
            {
                if (alarmsInLvl[i] != null)
                {
                    alarmsInLvl[i].AlarmStateChanged -= OnAlarmStateSwitched;
                }
            }
        }
        catch( Exception e )
        {
            Debug.LogError("DisableBeingSpottedReloadsTheGame threw an exception: " + e);
        }
    }

    private void RunObjectiveTimer(Objective.Owner owner)
    {
        ObjectiveData data = GetStateData(owner);
        if (data.logic != null)
        {
            data.logic.Timer();
        }

        if (data.objective != null && data.objective.status == Objective.Status.Completed)
        {
            ForceFinishObjective(owner);
        }

        if (skipTutorialLogic != null)
        {
            skipTutorialLogic.Timer();
        }

        if (bugsLogic != null)
        {
            bugsLogic.Timer();
        }
    }

    public void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        if (!MissionFlowManager.gameHasStarted || CurrentScriptState != ScriptState.Started)
        {
            return;
        }

        if (Hacker.logic != null && objectiveTrigger.objectiveId == Hacker.objective.idObjective)
        {
            Hacker.logic.Check_HasEnteredTrigger(objectiveTrigger);
        }

        if (Agent.logic != null && objectiveTrigger.objectiveId == Agent.objective.idObjective)
        {
            Agent.logic.Check_HasEnteredTrigger(objectiveTrigger);
        }
    }

    public bool HasEnteredWarehouse()
    {
        return warehouseDoor.currentDoorSecurityState == DoorSecurityState.Unlocked;
    }

    void WarehouseDoorChangedDoorSecurityState(object sender, DoorSecurityState newDoorSecurityState)
    {
    }

    private void SetTagCasterActive(bool isActive)
    {
        GameObject agentCamera = GameInfoHelper.GetAgentCamera();
        if (agentCamera != null)
        {
            agentCamera.GetComponent<SpyTagCaster>().SetCasterActive(isActive);
        }
        else
        {
            Debug.LogError("Can't find the agent camera!");
        }
    }

    private void RemoveCurrentMarker()
    {
        if (PhotonNetwork.isMasterClient
            && currentMarker != null)
        {
            MissionObjectiveManager.instance.RemoveObjectiveMarker(currentMarker);
        }
    }

    public GameObject AddTutorialObjectiveMarker(MarkerHandler.ObjectiveType type, string tooltip, string objectiveID)
    {
        TutorialMarker mark = tutorialMarkers.Where(x => x.objectiveId == objectiveID).FirstOrDefault();

        if (mark != null)
        {
            return MissionObjectiveManager.instance.AddObjectiveMarker(mark.gameObject, type, tooltip, objectiveID, true, mark.transform.position);
        }

        return null;
    }

    private void SkipTutorialOnCreatedPrompt(TutorialObjectiveLogic.PromptProperties promptProperties)
    {
        Agent.logic.ClosePrompt();
    }

    private void SkipTutorialOnClosedPrompt()
    {
        if (!skipTutorialLogic.HasSkippedTutorial)
        {
            Agent.logic.CreatePrompt(lastPromptProperties);
        }
    }

    private void OnTutorialSkipped()
    {
        addObjectivesToHUD = false;

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        Objective agentFin = MissionObjectiveManager.instance.GetObjectiveByGuid(FINISHED_TUTORIAL_AGENT);
        agentFin.saveOnCompleted = false;
        ObjectiveAchieved(agentFin.idObjective, false);

        Objective hackerFin = MissionObjectiveManager.instance.GetObjectiveByGuid(FINISHED_TUTORIAL_HACKER);
        hackerFin.saveOnCompleted = false;
        ObjectiveAchieved(hackerFin.idObjective, false);

        SkipUntil(SKIP_UNTIL_GUID_AGENT, Objective.Owner.Agent);
        SkipUntil(SKIP_UNTIL_GUID_HACKER, Objective.Owner.Hacker);

        addObjectivesToHUD = true;

        PlayerControls.instance.SwitchingViewEnabled = true;
        PlayerControls.instance.IsInventoryEnabled = true;

        var blockers = DebugMissionController.instance.GetComponentsInChildren<UIBlocker>(true);
        foreach (var blocker in blockers)
        {
            blocker.Disable();
        }

        DisableBeingSpottedReloadsTheGame();

        MissionObjectiveManager.instance.NotifyMCTutorialSkipped();

        SaveManager.instance.SaveMissionData(false);
    }

    private void SkipUntil(string skipUntilGuid, Objective.Owner owner)
    {
        ObjectiveData data = GetStateData(owner);
        if (data != null && data.objective != null)
        {
            data.objective.saveOnCompleted = false;
            ObjectiveAchieved(data.objective.idObjective, false);
            ExitLogic(owner);
        }

        var objectives = MissionObjectiveManager.instance.MissionObjectivesDict.Values
            .Where(obj => obj.owner == owner);
        foreach (var item in objectives)
        {
            if (item.idObjective != skipUntilGuid)
            {
                item.saveOnCompleted = false;
                ObjectiveAchieved(item.idObjective, false);
            }
            else
            {
                break;
            }
        }
        EnterLogic(owner);
    }

    private void BugsLogicOnFinished()
    {
        ObjectiveAchieved(GUID_Both_Bugs);
        bugsLogic.Dispose();
        bugsLogic = null;
    }

    private void BugsLogicOnNewCircuitBugged(int buggedCount)
    {
        UpdateBugsObjectiveName(buggedCount);
    }

    private void UpdateBugsObjectiveName(int bugCount)
    {
        string itemText = LocalizationGUI.instance.GetLocalizedText("Tutorial_" + GUID_Both_Bugs);
        itemText += " " + bugCount + "/" + 4;
        ObjectiveMessageScreen.instance.UpdateObjectiveText(GUID_Both_Bugs, itemText);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        base.OnPhotonPlayerDisconnected(otherPlayer);

        if (GameInfo.isClient)
        {
            return;
        }

        EnterLogic(Objective.Owner.Hacker);
        if (!IsGameModeValid(Agent.objective.idObjective))
        {
            Agent.logic.Finish();
        }

        LoadUIBlockers();
        if (MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_MinMax).status == Objective.Status.Completed)
        {
            HackersControls.instance.MaximizingEnabled = true;
        }
        if (MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Agent_SwitchHackerSecDoor).status == Objective.Status.Completed)
        {
            PlayerControls.instance.SwitchingViewEnabled = true;
        }
        if (MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Agent_Gadgets).status == Objective.Status.Completed)
        {
            PlayerControls.instance.IsInventoryEnabled = true;
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (Hacker != null && Hacker.objective != null && Agent != null && Agent.objective != null)
        {
            if (Hacker.objective.idObjective != Agent.objective.idObjective)
            {
                MissionObjectiveManager.instance.SwitchObjectiveState(Hacker.objective.idObjective, Objective.Status.Hidden, true);
            }
            Hacker.logic.Abort();
            ExitLogic(Objective.Owner.Hacker);
        }
        if (Agent != null && Agent.objective != null && !IsGameModeValid(Agent.objective.idObjective))
        {
            Agent.logic.Finish();
        }
    }

    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        var serializer = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref serializer, SavedData.hasEnteredWarehouse.ToString(), HasEnteredWarehouse().ToString());
        data.objectives += serializer.ToString();
    }

    public override void LoadData(MissionSaveData data)
    {
        base.LoadData(data);
        hasLoadedGame = true;
        if (GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.v0309_Ambush)
        {
            var desSerializer = SaveSerialization.DecodeSaveData(data.objectives);

            bool enteredWarehouse = bool.Parse(desSerializer[SavedData.hasEnteredWarehouse.ToString()]);
            if (enteredWarehouse)
            {
                FinishTutorial();
                SkipHackerAgentAllObjectives();
            }
        }

        InitializeSkipTutorial();
        InitializeBuggableCircuitObjective();
    }

    private void SkipHackerAgentAllObjectives()
    {
        var objectives = MissionObjectiveManager.instance.MissionObjectivesDict.Values
            .Where(obj => obj.owner == Objective.Owner.Agent || obj.owner == Objective.Owner.Hacker);
        foreach (var item in objectives)
        {
            ObjectiveAchieved(item.idObjective, false);
        }
    }

    public static IEnumerable<UIBlocker> GetUIBlockers(UIBlocker.Position uiBlockerPosition)
    {
        var blockers = DebugMissionController.instance.GetComponentsInChildren<UIBlocker>(true);

        return blockers.Where(x => x.position == uiBlockerPosition);
    }

    private void LoadUIBlockers()
    {
        Objective camsObjective = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_Cameras);
        SetBlockersActive(UIBlocker.Position.CameraFeed, camsObjective.status != Objective.Status.Completed);

        camsObjective = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_NetworkView);
        SetBlockersActive(UIBlocker.Position.NetworkView, camsObjective.status != Objective.Status.Completed);

        camsObjective = MissionObjectiveManager.instance.GetObjectiveByGuid(GUID_Hacker_Console);
        SetBlockersActive(UIBlocker.Position.Console, camsObjective.status != Objective.Status.Completed);
    }

    private static void SetBlockersActive(UIBlocker.Position position, bool isActive)
    {
        foreach (UIBlocker blocker in GetUIBlockers(position))
        {
            blocker.gameObject.SetActive(isActive);
        }
    }

    public override void OnAIDied(GameObject sender)
    {
        base.OnAIDied(sender);

        if (sender.GetComponent<AIConversationInfo>().BindName == "Esteban" && !takedownController.inTakedown)
        {
            FootprintManager.instance.PurgeAIFromFootprint(sender);
            AchievedCellarObjective();
        }
    }

    public override void OnAIKnockedDown(GameObject sender)
    {
        base.OnAIKnockedDown(sender);

        if (sender.GetComponent<AIConversationInfo>().BindName == "Esteban" && !takedownController.inTakedown)
        {
            FootprintManager.instance.PurgeAIFromFootprint(sender);
            AchievedCellarObjective();
        }
    }

    private void OnTakeDownOver(GameObject victim)
    {
        if (victim.GetComponent<AIConversationInfo>().BindName == "Esteban")
        {
            FootprintManager.instance.PurgeAIFromFootprint(victim);
            AchievedCellarObjective();
        }
    }

    private void AchievedCellarObjective()
    {
        try
        {
            if (CurrentScriptState != ScriptState.FinishedTutorial)
            {
                FinishTutorial();
                SkipHackerAgentAllObjectives();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        LocalStoryDictionary.instance.SetVariable("Esteban_Eliminated", true);
        ObjectiveAchieved(GUID_Both_Cellar);
    }

    public void RemoveAlnevan()
    {
        Debug.Log("Remove Alnevan");
        Action cb = () =>
        {
            if (GameInfo.gameRole == GameRole.Agent)
            {
                SetWaypoint(GameObject.Find("StartTutorialWaypoint").transform.position);
                TeleportCharacterToWaypoint("Alnevan", "WP AlnevanFuckOff 1", false, true);
            }

            GameObject agentCamera = GameInfoHelper.GetAgentCamera();
            if (agentCamera != null)
            {
                agentCamera.GetComponent<AgentCameraController>().currentCameraMode.rotation = new Vector2(180, 0);
            }

            CameraFade.StartAlphaFade(Color.black, true, 2, 1, false);
        };

        CameraFade.StartAlphaFade(Color.black, false, 1, 0, cb, false);
    }

    public void DespawnAlnevan()
    {
        if (PhotonNetwork.isMasterClient)
        {
            ConversationBindNames.Instance.GetParticipantFromBindName("Alnevan").Despawn();
        }
    }

    public void DespawnAllEnemies()
    {
        DespawnEnemies();
    }

    private void SetWaypoint(Vector3 waypoint)
    {
        isNavmeshControlled = true;
        agentLocomotionController.NavmeshMoveTo(waypoint);
    }

    public void KatyaTakeCover()
    {
        if (PhotonNetwork.isMasterClient)
        {
            GameInfoHelper.GetMyAvatar().GetComponent<AgentCoverController>().EnterCover();
        }
    }

    public void DisableEntranceCopsDeafness()
    {
        ConversationBindNames.Instance.GetParticipantFromBindName("PoliceMexican01").GameObject.GetComponent<AISensors>().isDeaf = false;
        ConversationBindNames.Instance.GetParticipantFromBindName("PoliceMexican02").GameObject.GetComponent<AISensors>().isDeaf = false;
    }

    public void EndMission()
    {
        ExitLevel();
    }

    public override void ExitLevel()
    {
        if (!GlobalStoryDictionary.instance.GetBool("Mission00_Done"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission00_Done", true);
            GlobalStoryDictionary.instance.SetVariable("MissionKills_Mexico", LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("MissionFootprint_Mexico", FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("PlayerKills",
                GlobalStoryDictionary.instance.GetInt("PlayerKills") + LocalStoryDictionary.instance.GetInt("MissionKills"));
            GlobalStoryDictionary.instance.SetVariable("PlayerFootprint",
                GlobalStoryDictionary.instance.GetInt("PlayerFootprint") + FootprintManager.instance.TotalFootprintValue);
            GlobalStoryDictionary.instance.SetVariable("KatyaPTSD",
                GlobalStoryDictionary.instance.GetInt("KatyaPTSD") + LocalStoryDictionary.instance.GetInt("MissionKills"));
        }

        int intel = FootprintManager.instance.IntelObtained * 100 / InfoLevel.instance.CollectibleIntelCount;
        if (intel > GlobalStoryDictionary.instance.GetInt("Mission00_Intel"))
        {
            GlobalStoryDictionary.instance.SetVariable("Mission00_Intel", intel);
        }

        base.ExitLevel();
    }
}
