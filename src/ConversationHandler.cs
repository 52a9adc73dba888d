/*
 * Runs every dialogue, radio message and bark as a CPlaybackContext component on its own child
 * object. It keeps them in a priority-sorted linked list whose head is the displayed context, and
 * derives the HUD and conversation state from that head. Each Play method builds a Conversation,
 * creates and begins a context, then inserts it. RefreshContexts runs from Update and after every
 * insert; it drops finished contexts and raises the enter/exit dialog events. In multiplayer,
 * contexts are mirrored to other clients through one RPC whose first byte selects the action,
 * after a handshake that shares the dialogue folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ConversationHandler : Photon.MonoBehaviour
{
    public event EnterDialogHandler EnterDialogEvent;
    public event ExitingDialogHandler ExitingDialogEvent;
    
    //----------------------------------------------------
    public delegate void EnterDialogHandler();
    public delegate void ExitingDialogHandler();
    //----------------------------------------------------

    private static class RpcFunction
    {
        /// <summary>
        /// Action codes passed as the first RPC argument; the switch in RPC_ConversationHandler
        /// dispatches on these exact values, so both must change together.
        /// </summary>
        public const Byte RpcSendDialogueFolder = 0;
        public const Byte RpcRecieveDialogueFolder = 1;
        public const Byte RpcSendPlaybackContexts = 2;
        public const Byte RpcCreatePlaybackContext = 3;
        public const Byte RpcUpdatePlaybackContext = 4;
        public const Byte RpcRemovePlaybackContext = 5;
    }

    /// <summary>
    /// Assigned in Awake, so it points to the most recently awakened handler; the static IsInDialog
    /// reads it.
    /// </summary>
    public static ConversationHandler instance;

    public bool showdebug;

    private enum MCDialogueState
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// Remembers whether the hacker dialogue view is on, so ChangeConversationState toggles it only
    /// on a real transition and not on every state change.
    /// </summary>
    private MCDialogueState mcDialogueState = MCDialogueState.Disabled;
    private bool isPaused = false;
    //information is stored here about the target AI you hack in the RV3 dialogue scene
    private ConversationParticipant targetParticipant;
    /// <summary>
    /// Cleared in ChangeConversationState whenever the Dialog state is left.
    /// </summary>
    public ConversationParticipant TakeDownTargetParticipant
    {
        get { return targetParticipant; }
        set { targetParticipant = value; }
    }
    private Transform playerTransform;
    /// <summary>
    /// Found through the player's avatar on first use and cached; PlayAIBark reads it for its
    /// distance check, so the avatar must exist by then.
    /// </summary>
    public Transform PlayerTransform
    {
        get
        {
            if (playerTransform == null)
            {
                playerTransform = GameInfoHelper.GetMyAvatar().transform;
            }

            return playerTransform;
        }
    }

    //playback contexts that are synchronized in the network
    public Dictionary<int, CPlaybackContext> LocalPlaybackContexts = new Dictionary<int, CPlaybackContext>();
    //playback contexts that have not been synchronized yet
    public Dictionary<int, CPlaybackContext> RemotePlaybackContexts = new Dictionary<int, CPlaybackContext>();
    //in both sets (RemotePlaybackContexts and LocalPlaybackContexts), dictionary key is ID of the playbackContext

    //sorted list of all playback contexts (including both local and remote)
    public LinkedList<CPlaybackContext> AllPlaybackContexts = new LinkedList<CPlaybackContext>();

    /// <summary>
    /// Swaps the client between its desktop view and the dialogue cinematic view, with the switch
    /// hidden behind a 0.5 s fade to and from black.
    /// </summary>
    private void SetHackerDialogueModeActive(bool active)
    {
        Debug.Log("Set Hacker Dialog mode: " + active);
        // The switch is wrapped in a delegate so it can run either as the fade-completion callback
        // or immediately.
        System.Action action = () =>
        {
            //this maybe can happen if we started a dialogue after we started our evaluation
            if(MissionEvaluationManager.instance != null && MissionEvaluationManager.instance.isShowingEvaluation)
            {
                return;
            }

            // When entering, the fade can finish after the dialog has already ended; in that case
            // the views are left alone and only the fade is reversed.
            if (active && ConversationState != ConversationStates.Dialog)
            {
                // this is ok here as it's starting to fade in and the dialog will start after fade-in is done
                CameraFade.StartAlphaFade(Color.black, true, 0.5f, 0f, null);
                Debug.Log("Please let know Jonas if you see this, this means you have logged in a game in the middle of quitting a dialogue! Does everything look ok?");
                return;
            }

            PlayerControls.instance.ShowHideHackerView(active ? PlayerControls.MCInterfaceState.Enabled : PlayerControls.MCInterfaceState.Disabled, false);

            AgentCameraController.instance.gameObject.SetActive(active);
            ConversationHUDManager.instance.gameObject.SetActive(active);
            ConversationHUDManager.instance.transform.parent.gameObject.SetActive(active);

            // These HUDs are hidden in both directions, so none of them stays visible over the
            // dialogue view or comes back on leaving it.
            AgentHUDManager.instance.gameObject.SetActive(false);
            PCLoginHUD.instance.gameObject.SetActive(false);
            ReadableIObjectPopUp.instance.gameObject.SetActive(false);
            RespawnigHUDMessage.instance.gameObject.SetActive(false);

            GameInfo.MCGameView = active ? MCView.Dialogue : MCView.Desktop;

            if (active)
            {
                AgentInit.CameraInitFunctions();
            }

            CameraFade.StartAlphaFade(Color.black, true, 0.5f, 0f, null);
        };

        // Entering waits for the screen to go black before swapping views; leaving swaps at once.
        if (active)
        {
            CameraFade.StartAlphaFade(Color.black, false, 0.5f, 0f, action);
        }
        else
        {
            action();
        }
    }

    /// <summary>
    /// False when no handler has awakened yet, so callers such as head tracking can query it at any
    /// time.
    /// </summary>
    public static bool IsInDialog()
    {
        return instance != null && instance.ConversationState == ConversationStates.Dialog;
    }

    /// <summary>
    /// Disabling the component stops Unity from calling its per-frame methods, which freezes the
    /// displayed context; with nothing displayed this does nothing.
    /// </summary>
    public void PauseResumeConversation(bool isPaused)
    {
        if (DisplayedPlaybackContext != null)
        {
            DisplayedPlaybackContext.enabled = !isPaused;
        }
    }

    /// <summary>
    /// Only called from RefreshContexts when the HUD state changes; it does nothing when the state
    /// is unchanged, so events fire once per transition.
    /// </summary>
    private void ChangeConversationState (ConversationStates newState)
    {
        ConversationStates oldState = ConversationState;

        if (oldState == newState)
        {
            return;
        }

        ConversationState = newState;

        if (newState == ConversationStates.Dialog)
        {
            if (EnterDialogEvent != null)
            {
                EnterDialogEvent();
            }
        }
        else
        {
            // Exit work runs only when leaving Dialog, not when moving between Radio, OverHead,
            // AIBarks or None.
            if (oldState == ConversationStates.Dialog)
            {
                TakeDownTargetParticipant = null;

                if (ExitingDialogEvent != null)
                {
                    ExitingDialogEvent();
                }
            }
        }

        // The hacker view is toggled only on clients where GameInfo.IsAlnevan is false.
        if(GameInfo.isClient && !GameInfo.IsAlnevan)
        {
            if (mcDialogueState == MCDialogueState.Disabled && GameInfo.MCGameView == MCView.Desktop && ConversationState == ConversationStates.Dialog)
            {
                // DisplayedPlaybackContext is non-null here, because Dialog is only reached when
                // the head context reports a Dialog HUD state.
                if (DisplayedPlaybackContext.NodeStructure.Meta.ShowCinematicForHacker)
                {
                    mcDialogueState = MCDialogueState.Enabled;
                    SetHackerDialogueModeActive(true);
                }
            }
            else if (mcDialogueState == MCDialogueState.Enabled && GameInfo.IsHackerInDialogue && ConversationState != ConversationStates.Dialog)
            {
                mcDialogueState = MCDialogueState.Disabled;
                SetHackerDialogueModeActive(false);
            }
        }
    }

    public CPlaybackContext DisplayedPlaybackContext
    {
        get { return _displayedPpContext; }

        // Calls OnHide on the outgoing context before OnShow on the incoming one; assigning the
        // same context again does nothing.
        private set
        {
            if (value == _displayedPpContext)
            {
                return;
            }

            if (_displayedPpContext != null)
            {
                _displayedPpContext.OnHide();
            }

            _displayedPpContext = value;

            if (_displayedPpContext != null)
            {
                _displayedPpContext.OnShow();
            }
        }
    }
    private CPlaybackContext _displayedPpContext;

    public ConversationHUDManager.HUDState CurrentHUDState { get; private set; }
    public ConversationStates ConversationState { get; private set; }
    /// <summary>
    /// Zero when nothing is displayed; the list keeps the highest priority at its head, so this is
    /// the highest priority in play. The radio and bark methods refuse to start while it is above
    /// zero.
    /// </summary>
    public int CurrentPriority
    {
        get
        {
            if (DisplayedPlaybackContext == null)
            {
                return 0;
            }

            return DisplayedPlaybackContext.Priority;
        }
    }


    /// <summary>
    /// Must run after PlayerControls.instance exists, so that the space key can skip dialogue
    /// lines.
    /// </summary>
    public void Init()
    {
        PlayerControls.instance.SpaceKeyPressedEvent += SkipKeyPressedHandler;
    }

    /// <summary>
    /// showdebug is forced off here, overriding any serialized value.
    /// </summary>
    void Awake()
    {
        instance = this;
        showdebug = false;
        ConversationState = ConversationStates.None;
    }

    void Update()
    {
        // Runs every frame so that contexts finishing on their own are removed and the displayed
        // one is updated without any other trigger.
        RefreshContexts();
    }

    private void SkipKeyPressedHandler()
    {
        if (DisplayedPlaybackContext != null)
        {
            // The skip goes to the displayed context only; hidden contexts never receive it.
            DisplayedPlaybackContext.EnqueueMessage("Skip");
        }
    }

    /// <summary>
    /// Drops null or finished contexts, shows the head of the list, and turns a change in HUD state
    /// into a conversation state change.
    /// </summary>
    public void RefreshContexts()
    {
        if (AllPlaybackContexts.Count == 0)
        {
            return;
        }

        // -- remove all invalid and finished playback contexts
        ConversationHUDManager.HUDState prevHUDState = CurrentHUDState;

        var node = AllPlaybackContexts.First;
        LinkedListNode<CPlaybackContext> next;
        while (node != null)
        {
            // Next is read before Remove, because Remove detaches the node from the list.
            next = node.Next;
            if (node.Value == null || node.Value.IsDone)
            {
                AllPlaybackContexts.Remove(node);

                if (node.Value != null)
                {
                    // A context that faded the screen out while displayed would otherwise leave it
                    // black, so the fade is reversed here.
                    if (node.Value.FadedOut && node.Value.IsDisplayed)
                    {
                        ScreenEffects.FadeScreen.Fade(FadeScreen.Direction.FromColor, 0.5f, Color.black);
                    }

                    if (node.Value.IsLocal)
                    {
                        LocalPlaybackContexts.Remove(node.Value.ID);
                    }
                    else
                    {
                        RemotePlaybackContexts.Remove(node.Value.ID);
                    }

                    // Destroying the GameObject also destroys the context component; the context
                    // is already out of the list and its dictionary.
                    UnityEngine.Object.Destroy(node.Value.gameObject);
                }
            }
            node = next;
        }


        // -- refresh displayed context
        if (AllPlaybackContexts.First != null)
        {
            // The setter takes care of calling OnHide and OnShow; this runs on every refresh, but
            // repeating the same context has no effect.
            DisplayedPlaybackContext = AllPlaybackContexts.First.Value;
            CurrentHUDState = DisplayedPlaybackContext.HUDState;
        }
        else
        {
            DisplayedPlaybackContext = null;
            CurrentHUDState = ConversationHUDManager.HUDState.Disabled;
        }

        if (CurrentHUDState != prevHUDState)
        {
            ConversationStates newConversationState;
            switch (CurrentHUDState)
            {
                case ConversationHUDManager.HUDState.Dialog:
                    newConversationState = ConversationStates.Dialog;
                    break;

                case ConversationHUDManager.HUDState.Overhead:
                    // The head is non-null here, since an empty list yields Disabled; Overhead HUD
                    // maps to AIBarks only for AIBark structures.
                    if (DisplayedPlaybackContext.NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.AIBark)
                    {
                        newConversationState = ConversationStates.AIBarks;
                    }
                    else
                    {
                        newConversationState = ConversationStates.OverHead;
                    }
                    break;

                case ConversationHUDManager.HUDState.Radio:
                    newConversationState = ConversationStates.Radio;
                    break;

                default:
                    newConversationState = ConversationStates.None;
                    break;
            }

            ChangeConversationState(newConversationState);
        }
    }

    /// <summary>
    /// The context starts at CName.Start before insertion; a local context whose StartingNode is
    /// still null at that point is destroyed by AddPlaybackContext.
    /// </summary>
    public void PlayConversation(Conversation conversation)
    {
        CPlaybackContext context = AddNewContext();
        context.Init(conversation, this);
        context.Begin(CName.Start);

        AddPlaybackContext(context);
    }

    /// <summary>
    /// Returns false only when a priority context is showing; otherwise it replaces any radio
    /// message already playing.
    /// </summary>
    public bool PlayRadioMessage(string radioMessageTag)
    {
        // -- if there is a priority playbackContext, don't play radio message
        if (CurrentPriority > 0)
        {
            return false;
        }

        // -- kill all playing radio messages
        foreach (CPlaybackContext pc in AllPlaybackContexts)
        {
            // Aborted contexts stay in the list until RefreshContexts finds them done; the new one
            // is inserted alongside them.
            if (pc.NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.RadioMessage)
            {
                pc.Abort();
            }
        }

        Conversation radioMsgConversation = new Conversation();

        // Every radio message comes from the one "RadioMessages" structure; the tag picks the
        // starting node.
        radioMsgConversation.NodeStructure = CLocalData.Instance.GetNodeStructure("RadioMessages");
        radioMsgConversation.Priority = 0;

        CPlaybackContext playbackContext = AddNewContext();
        playbackContext.Init(radioMsgConversation, this);
        playbackContext.Begin(radioMessageTag);

        AddPlaybackContext(playbackContext);

        return true;
    }

    /// <summary>
    /// Rejects the bark when a priority context is showing, or when the AI's squared distance from
    /// the player is over 441 (more than 21 units). It also rejects an unknown structure or bark
    /// type, a repeat of the same type within 4.5 s, or an existing bark on that AI that compares
    /// equal or higher. On success the context is returned through the out parameter.
    /// </summary>
    public bool PlayAIBark(ConversationAIBarks.BarkXML barkXML, CName type, GameObject aiCharacter, out CPlaybackContext cPlaybackContext)
    {
        cPlaybackContext = null;

        //This added restriction helps optimize the barks and enhances immersion so they don't play over long distances
        if (CurrentPriority > 0 || (PlayerTransform.position - aiCharacter.transform.position).sqrMagnitude > 441.0f)
        {
            return false;
        }

        CNodeStructure nodeStructure = CLocalData.Instance.GetNodeStructure(barkXML.ToString());

        if (nodeStructure == null)
        {
            return false;
        }

        // -- check if there is such a bark
        bool barkExists = false;
        // The type must match the TypeName of one of the structure's starting nodes, so
        // Begin(type) later has a node to start from.
        for (int i = 0; i < nodeStructure.Meta.StartingNodes.Length; i++)
        {
            CNode startingNode = nodeStructure.Meta.StartingNodes[i];
            if (startingNode.TypeName == type)
            {
                barkExists = true;
                break;
            }
        }

        if (!barkExists)
        {
            return false;
        }

        // -- check last played time (not in first N seconds)
        if (_lastBarkTypeTimestamps.ContainsKey(type))
        {
            // Uses unscaled real time, so pausing or slowing the game does not shorten the wait.
            // Example: played at 10.0 s, a request at 13.0 s gives 3.0 and is rejected; one at
            // 15.0 s gives 5.0 and passes.
            float barkPeriod = Time.realtimeSinceStartup - _lastBarkTypeTimestamps[type];
            if (barkPeriod > 0.0f && barkPeriod < 4.5f)
            {
                return false;
            }
        }

        // Only one bark per AI: barks from the same owner are compared with the new type, and any
        // that are weaker are aborted.
        for (LinkedListNode<CPlaybackContext> node = AllPlaybackContexts.First; node != null; node = node.Next)
        {
            CPlaybackContext pc = node.Value;

            if (pc.NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.AIBark && pc.Conversation.Owner == aiCharacter)
            {
                // A non-positive result means the new type is not stronger than the one playing,
                // so the playing bark is kept.
                if (pc.StartingNode != null && ConversationAIBarks.CompareBarks(type, pc.StartingNode.TypeName) <= 0)
                {
                    return false;
                }
                pc.Abort();
            }
        }

        Conversation barkConversation = new Conversation();
        barkConversation.Owner = aiCharacter;
        barkConversation.NodeStructure = nodeStructure;
        barkConversation.Priority = 0;

        cPlaybackContext = AddNewContext();
        cPlaybackContext.Init(barkConversation, this);

        cPlaybackContext.Begin(type);

        AddPlaybackContext(cPlaybackContext);

        // Recorded only after a bark actually starts, so rejected attempts do not restart the
        // cooldown.
        _lastBarkTypeTimestamps[type] = Time.realtimeSinceStartup;
        return true;
    }

    /// <summary>
    /// Works like PlayAIBark without the owner, distance and cooldown checks. Existing Alnevan
    /// barks are matched by structure name, and the new bark replaces them only if its type
    /// compares higher.
    /// </summary>
    public bool PlayAlnevanBark(CName type, out CPlaybackContext playbackContext)
    {
        playbackContext = null;

        // -- if there is a priority playbackContext, don't play radio message
        if (CurrentPriority > 0)
        {
            return false;
        }


        foreach (CPlaybackContext pc in AllPlaybackContexts)
        {
            if (pc.NodeStructure.Name == "AlnevanBarks")
            {
                if (pc.StartingNode != null && ConversationAIBarks.CompareBarks(type, pc.StartingNode.TypeName) <= 0)
                {
                    return false;
                }
                pc.Abort();
            }
        }

        // The barks come with the level's dialogue folder; before it is loaded there is none to play.
        CNodeStructure barks = CLocalData.Instance.GetNodeStructure("AlnevanBarks");
        if (barks == null)
        {
            return false;
        }

        Conversation barkConversation = new Conversation();

        barkConversation.NodeStructure = barks;
        barkConversation.Priority = 0;

        playbackContext = AddNewContext();
        playbackContext.Init(barkConversation, this);

        playbackContext.Begin(type);

        AddPlaybackContext(playbackContext);

        return true;
    }

    /// <summary>
    /// Inserts into the sorted list, then registers the context by ID in the dictionary matching
    /// IsLocal, then refreshes. The refresh happens right away, so a higher-priority context is
    /// displayed in the same frame.
    /// </summary>
    private void AddPlaybackContext(CPlaybackContext playbackContext)
    {
        // A local context without a starting node failed to begin and is discarded; remote
        // contexts are always kept.
        if (playbackContext.IsLocal && playbackContext.StartingNode == null)
        {
            UnityEngine.Object.Destroy(playbackContext.gameObject);
            return;
        }

        // Walks past every context that sorts strictly ahead, so a newcomer goes in front of equal
        // ones. Example: priorities [3, 1] plus a new 1 gives [3, new 1, old 1].
        LinkedListNode<CPlaybackContext> contextLinkedListNode = AllPlaybackContexts.First;
        while (contextLinkedListNode != null && CompareContext(contextLinkedListNode.Value, playbackContext) > 0)
        {
            contextLinkedListNode = contextLinkedListNode.Next;
        }

        if (contextLinkedListNode == null)
        {
            AllPlaybackContexts.AddLast(playbackContext);
        }
        else
        {
            AllPlaybackContexts.AddBefore(contextLinkedListNode, playbackContext);
        }

        if (playbackContext.IsLocal)
        {
            // Indexer assignment, so a repeated ID overwrites the earlier entry instead of
            // throwing.
            LocalPlaybackContexts[playbackContext.ID] = playbackContext;
        }
        else
        {
            RemotePlaybackContexts[playbackContext.ID] = playbackContext;
        }

        RefreshContexts();
    }

    /// <summary>
    /// Positive when context1 should come first: higher priority wins, and for equal priorities the
    /// structure type's weight decides. Equal types compare as 0.
    /// </summary>
    private static int CompareContext(CPlaybackContext context1, CPlaybackContext context2)
    {
        if (context1.Priority != context2.Priority)
        {
            return context1.Priority - context2.Priority;
        }
        if (context1.NodeStructure.Meta.Type != context2.NodeStructure.Meta.Type)
        {
            return GetStructureWeight(context1.NodeStructure) - GetStructureWeight(context2.NodeStructure);
        }
        return 0;
    }

    /// <summary>
    /// Cinematic conversations and radio messages outrank overheard conversations, which outrank
    /// barks and unknown types.
    /// </summary>
    private static int GetStructureWeight(CNodeStructure nodeStructure)
    {
        switch (nodeStructure.Meta.Type)
        {
            case CNodeStructureMeta.StructureType.AIBark:
                return 0;
            case CNodeStructureMeta.StructureType.ConversationCinematic:
                return 2;
            case CNodeStructureMeta.StructureType.ConversationOverheard:
                return 1;
            case CNodeStructureMeta.StructureType.RadioMessage:
                return 2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Created on first use as a child of the handler, so every context object is grouped under it
    /// and shares the handler's lifetime.
    /// </summary>
    private Transform PlaybackContextsParent
    {
        get
        {
            if (_playbackContextsParent == null)
            {
                GameObject parent = new GameObject("_PlaybackContexts");
                parent.transform.parent = transform;
                _playbackContextsParent = parent.transform;
            }

            return _playbackContextsParent;
        }
    }

    private Transform _playbackContextsParent;

    /// <summary>
    /// For contexts started on this client; the Unity instance ID serves as its network ID.
    /// </summary>
    private CPlaybackContext AddNewContext()
    {
        GameObject newContextObj = new GameObject();
        newContextObj.transform.parent = PlaybackContextsParent;
        CPlaybackContext newContext = newContextObj.AddComponent<CPlaybackContext>();
        newContext.ID = newContext.GetInstanceID();

        return newContext;
    }

    /// <summary>
    /// For contexts described by another client; the sender's ID is kept so later update and remove
    /// RPCs can find it.
    /// </summary>
    private CPlaybackContext AddNewContext(int id)
    {
        GameObject newContextObj = new GameObject();
        newContextObj.transform.parent = PlaybackContextsParent;
        CPlaybackContext newContext = newContextObj.AddComponent<CPlaybackContext>();
        newContext.ID = id;

        return newContext;
    }

    public void SetTargetParticipant(ConversationParticipant participant)
    {
        TakeDownTargetParticipant = participant;
    }

    /// <summary>
    /// Last start time of each bark type, in real seconds; entries are overwritten and never
    /// removed.
    /// </summary>
    readonly Dictionary<CName, float> _lastBarkTypeTimestamps = new Dictionary<CName, float>();
    /// <summary>
    /// Guards the create, update and remove handlers; without it, contexts could be built before
    /// the folder their node structures come from is loaded.
    /// </summary>
    private bool CanReceiveRPCs
    {
        get
        {
            // Messages should not come in until we have completed the level load, and have 
            // completed the dialog folder & dialog set up correctly.

            return _playerJoined && _dialogueFolderRecieved;
        }
    }

    private bool _playerJoined;
    private bool _dialogueFolderRecieved;
    /// <summary>
    /// Set when another client asked for the folder before this one knew it; the reply is sent from
    /// OnDialogueFolderDetermined.
    /// </summary>
    private bool _dialogueFolderRequested;

    /// <summary>
    /// Called either when we are in single player mode and we have our level loaded and we are
    /// ready to play bark conversations, or we are in multi-player mode and we have connected to
    /// a multi game and need to synchronize the game folders.
    /// </summary>
    public void OnPlayerJoinedLevel()
    {
        // The flag is set before the RPCs go out, so a folder reply arriving later can go on to
        // request the playback contexts.
        _playerJoined = true;

        // The master client in a multiplayer game owns the folder choice, so it does not ask
        // anyone.
        bool isNetMaster = PhotonNetwork.isMasterClient && GameInfo.IsMulti();
        if (isNetMaster)
        {
            return;
        }

        if (!_dialogueFolderRecieved)
        {
            CallRpc(RpcFunction.RpcSendDialogueFolder);
        }
        else
        {
            CallRpc(RpcFunction.RpcSendPlaybackContexts);
        }
    }

    /// <summary>
    /// Called by the networking systems when we have determined which game version to use
    /// </summary>
    public void OnDialogueFolderDetermined()
    {
        // Marks the folder as known and loads it before answering any request that was deferred
        // earlier.
        _dialogueFolderRecieved = true;

        CLocalData.Instance.LoadMissionFolder();

        if (_dialogueFolderRequested)
        {
            _dialogueFolderRequested = false;
            RPC_SendDialogueFolder();
        }
    }

    /// <summary>
    /// Sends the full description of a context to every other client; single-player games skip
    /// this.
    /// </summary>
    public void CreatePlaybackContextForOthers(CPlaybackContext playbackContext)
    {
        if (!GameInfo.IsMulti())
        {
            return;
        }

        // Marked as synchronized before sending, including when the context is resent during a
        // late-joiner catch-up.
        playbackContext.HasSynchronized = true;
        byte[] buffer = MiscUtils.ObjectToByteArray(playbackContext.ToNetworkFullDTO(), true);
        CallRpc(RpcFunction.RpcCreatePlaybackContext, buffer);
    }

    /// <summary>
    /// Sends only the lighter NetworkDTO; receivers apply it to a context already created from a
    /// full DTO.
    /// </summary>
    public void SynchronizePlaybackContext(CPlaybackContext playbackContext)
    {
        if (!GameInfo.IsMulti())
        {
            return;
        }

        CPlaybackContext.NetworkDTO dto = playbackContext.ToNetworkDTO();
        byte[] buffer = MiscUtils.ObjectToByteArray(dto, true);
        CallRpc(RpcFunction.RpcUpdatePlaybackContext, buffer);
    }

    public void RemovePlaybackContext(CPlaybackContext playbackContext)
    {
        if (!GameInfo.IsMulti())
        {
            return;
        }
        // The ID travels as four BitConverter bytes and is decoded with ToInt32 in the dispatcher.
        CallRpc(RpcFunction.RpcRemovePlaybackContext, playbackContext.ID);
    }

    #region Networking

    #region RPC handlers

    /// <summary>
    /// Single RPC entry point: the byte chooses the action and the byte array carries its payload,
    /// which is empty for requests.
    /// </summary>
    [RPC]
    private void RPC_ConversationHandler(Byte function, byte[] dto)
    {
        switch (function)
        {
            case RpcFunction.RpcSendDialogueFolder:
                RPC_SendDialogueFolder();
                break;
            case RpcFunction.RpcRecieveDialogueFolder:
                // The folder arrives as an Int32 in the payload's first four bytes.
                int folder = BitConverter.ToInt32(dto, 0);
                RPC_RecieveDialogueFolder(folder);
                break;
            case RpcFunction.RpcSendPlaybackContexts:
                RPC_SendPlaybackContexts();
                break;
            case RpcFunction.RpcCreatePlaybackContext:
                RPC_CreatePlaybackContext(dto);
                break;
            case RpcFunction.RpcUpdatePlaybackContext:
                RPC_UpdatePlaybackContext(dto);
                break;
            case RpcFunction.RpcRemovePlaybackContext:
                int id = BitConverter.ToInt32(dto, 0);
                RPC_RemovePlaybackContext(id);
                break;
        }
    }

    #endregion

    #region RPC caller functions

    /// <summary>
    /// Every call goes to all other clients, so a reply meant for one joiner also reaches everyone
    /// else.
    /// </summary>
    private void CallRpc(Byte function)
    {
        photonView.RPC("RPC_ConversationHandler", PhotonTargets.Others, function, new byte[] { });
    }

    private void CallRpc(Byte function, int id)
    {
        photonView.RPC("RPC_ConversationHandler", PhotonTargets.Others, function, BitConverter.GetBytes(id));
    }

    private void CallRpc(Byte function, byte[] dto)
    {
        photonView.RPC("RPC_ConversationHandler", PhotonTargets.Others, function, dto);
    }

    #endregion

    #region RPC Remote Actions

    /// <summary>
    /// Answers a folder request only if the folder is known; otherwise the request is remembered
    /// and answered once it is determined.
    /// </summary>
    private void RPC_SendDialogueFolder()
    {
        if (_dialogueFolderRecieved)
        {
            CallRpc(RpcFunction.RpcRecieveDialogueFolder, (int)InfoLevel.instance.dialogueFolder);
        }
        else
        {
            _dialogueFolderRequested = true;
        }
    }

    /// <summary>
    /// Adopts the sender's folder and loads it. If the player has already joined, this client then
    /// asks the others for their running contexts.
    /// </summary>
    private void RPC_RecieveDialogueFolder(int dialogueFolder)
    {
        InfoLevel.instance.dialogueFolder = (InfoLevel.DialogueName)dialogueFolder;
        CLocalData.Instance.LoadMissionFolder();

        _dialogueFolderRecieved = true;

        if (_playerJoined)
        {
            CallRpc(RpcFunction.RpcSendPlaybackContexts);
        }
    }

    /// <summary>
    /// Resends every local context as a full DTO to all others; receivers drop IDs they already
    /// track.
    /// </summary>
    private void RPC_SendPlaybackContexts()
    {
        foreach (CPlaybackContext pbc in LocalPlaybackContexts.Values)
        {
            CreatePlaybackContextForOthers(pbc);
        }
    }

    private void RPC_CreatePlaybackContext(byte[] buffer)
    {
        if (!CanReceiveRPCs)
        {
            return;
        }

        CPlaybackContext.NetworkFullDTO dto = MiscUtils.ByteArrayToObject<CPlaybackContext.NetworkFullDTO>(buffer);

        if (dto == null)
        {
            return;
        }

        // Duplicates are ignored, since a catch-up resend reaches clients that already track the
        // context.
        if (RemotePlaybackContexts.ContainsKey(dto.ID))
        {
            return;
        }

        CPlaybackContext playbackContext = AddNewContext(dto.ID);
        playbackContext.InitAndBegin(dto, this);

        AddPlaybackContext(playbackContext);
    }

    private void RPC_UpdatePlaybackContext(byte[] buffer)
    {
        if (!CanReceiveRPCs)
        {
            return;
        }

        // The payload is deserialized without a null check before its ID is used.
        CPlaybackContext.NetworkDTO dto = MiscUtils.ByteArrayToObject<CPlaybackContext.NetworkDTO>(buffer);

        if (!RemotePlaybackContexts.ContainsKey(dto.ID))
        {
            Debug.LogError("There is no playback context with ID: " + dto.ID);
            return;
        }

        RemotePlaybackContexts[dto.ID].Synchronize(dto);
    }

    private void RPC_RemovePlaybackContext(int ID)
    {
        if (!CanReceiveRPCs)
        {
            return;
        }

        if (!RemotePlaybackContexts.ContainsKey(ID))
        {
            return;
        }

        // The context is marked through Done instead of being removed here; unlinking and
        // destruction happen in RefreshContexts.
        RemotePlaybackContexts[ID].Done();
    }

    #endregion

    #endregion
}
