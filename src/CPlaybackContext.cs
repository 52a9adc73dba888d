/*
 * Drives the playback of one conversation as a MonoBehaviour. Init (local) or InitAndBegin
 * (remote) sets up the node structure, conversation and audio, and a Begin overload picks the
 * starting node. After that, Update runs node logic each frame until the current node becomes
 * null, and then Done runs. A local context picks each next node itself and pushes its state to
 * other instances through the ConversationHandler. A remote context runs node logic but takes node
 * changes only from Synchronize. Node contexts form a stack alongside a stack of return nodes, so
 * popping a context can resume an earlier node.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

public class CPlaybackContext : MonoBehaviour
{
    [System.Serializable]
    public class NetworkDTO
    {
        public int ID;
        public int CurrentNode;
        public float ElapsedTime;
        public CPlaybackContext.PlaybackState PlaybackState;
        public ConversationHUDManager.HUDState HUDState;
        public bool FadedOut;
        public CameraProperties CurrentCameraProperties;

        public NetworkDTO() { }

        /// <summary>
        /// Writes a fixed 14-byte record: three 4-byte values from BitConverter in the machine's
        /// byte order, then each enum as one byte. For example, ID 7, node 3 and time 1.5 take
        /// 4+4+4 bytes, followed by 1+1 bytes for the states.
        /// </summary>
        public static void WriteToStream(NetworkDTO nwDTO, System.IO.MemoryStream stream)
        {
            byte[] bytesOfID = System.BitConverter.GetBytes(nwDTO.ID);
            byte[] bytesOfCurrentNode = System.BitConverter.GetBytes(nwDTO.CurrentNode);
            byte[] bytesOfElapsedTime = System.BitConverter.GetBytes(nwDTO.ElapsedTime);
            byte bytesOfPlaybackState = (byte)nwDTO.PlaybackState;
            byte bytesOfHUDState = (byte)nwDTO.HUDState;

            stream.Write(bytesOfID, 0, bytesOfID.Length);
            stream.Write(bytesOfCurrentNode, 0, bytesOfCurrentNode.Length);
            stream.Write(bytesOfElapsedTime, 0, bytesOfElapsedTime.Length);
            stream.WriteByte(bytesOfPlaybackState);
            stream.WriteByte(bytesOfHUDState);
        }

        /// <summary>
        /// Reads back the layout of WriteToStream, in the same order, from the stream's current
        /// position. Both ends must share byte order. It fills the object passed in rather than
        /// returning a new one.
        /// </summary>
        public static void ReadFromStream(NetworkDTO nwDTO, System.IO.MemoryStream stream)
        {
            byte[] bytesOfID = new byte[4];
            byte[] bytesOfCurrentNode = new byte[4];
            byte[] bytesOfElapsedTime = new byte[4];

            stream.Read(bytesOfID, 0, bytesOfID.Length);
            stream.Read(bytesOfCurrentNode, 0, bytesOfCurrentNode.Length);
            stream.Read(bytesOfElapsedTime, 0, bytesOfElapsedTime.Length);
            int bytesOfPlaybackState = stream.ReadByte();
            int bytesOfHUDState = stream.ReadByte();

            nwDTO.ID = System.BitConverter.ToInt32(bytesOfID, 0);
            nwDTO.CurrentNode = System.BitConverter.ToInt32(bytesOfCurrentNode, 0);
            nwDTO.ElapsedTime = System.BitConverter.ToSingle(bytesOfElapsedTime, 0);
            nwDTO.PlaybackState = (CPlaybackContext.PlaybackState)bytesOfPlaybackState;
            nwDTO.HUDState = (ConversationHUDManager.HUDState)bytesOfHUDState;
        }
    }

    /// <summary>
    /// Full state used to create this context on another instance. Unlike NetworkDTO, it also
    /// carries the conversation's network form, which InitAndBegin instantiates.
    /// </summary>
    [System.Serializable]
    public class NetworkFullDTO
    {
        public int ID;
        public int CurrentNode;
        public Conversation.NetworkDTO Conversation;
        public CPlaybackContext.PlaybackState PlaybackState;
        public ConversationHUDManager.HUDState HUDState;
        public float ElapsedTime;
        public CameraProperties CurrentCameraProperties;
        public bool FadedOut;

        public NetworkFullDTO() { }
    }

    /// <summary>
    /// In Normal state Update checks priority and CanRun and applies forced positions. Skipping
    /// bypasses those checks while the node logic keeps running.
    /// </summary>
    public enum PlaybackState
    {
        Normal,
        Skipping
    }

    private CNode _currentNode;
    private bool _isOverridingViewToggle;
    private bool _overrideViewToggleValue;
    private bool _isPlaying;
    private CNodeLogic _currentNodeLogic;
    /// <summary>
    /// Seconds spent on the current node. It is passed to new node logic on Start so a synchronized
    /// node can resume partway, and a local context resets it to zero when it moves on.
    /// </summary>
    private float _elapsedTime;
    private ConversationHandler _conversationHandler;
    /// <summary>
    /// Set once a remote context has pushed its camera properties to the dialog camera. It is never
    /// cleared here, so that push happens at most once per context.
    /// </summary>
    private bool _hasSyncedCamera;
    /// <summary>
    /// Stack of return nodes: each time a node context is popped, the top entry becomes the current
    /// node.
    /// </summary>
    private List<CNode> _contextChangedBackNodes = new List<CNode>();
    /// <summary>
    /// Stack of active node contexts; its last entry is CurrentNodeContext.
    /// </summary>
    private List<CNodeContext> _nodeContexts = new List<CNodeContext>();
    /// <summary>
    /// Messages queued by EnqueueMessage and handed to the current node logic during Update.
    /// </summary>
    private LinkedList<string> _messages = new LinkedList<string>();
    /// <summary>
    /// Target positions that are reapplied to their transforms on every Normal-state frame until
    /// EndForcePosition removes them.
    /// </summary>
    private Dictionary<Transform, Vector3> _forcePositionToTransform = new Dictionary<Transform, Vector3>();

    #region Properties

    public int ID { get; set; }
    public PlaybackState CurrentPlaybackState { get; private set; }
    public bool IsDisplayed
    {
        get
        {
            // Reads the handler, so it needs Init or InitAndBegin to have run first.
            return _conversationHandler.DisplayedPlaybackContext == this;
        }
    }
    public bool FadedOut { get; set; }
    public bool IsLocal { get; set; }
    public bool AbortBranchEnabled { get; set; }
    public CNodeStructure NodeStructure { get; private set; }
    public Conversation Conversation { get; private set; }
    public ConversationAudioSystem AudioSystem { get; private set; }
    public CNode StartingNode { get; private set; }

    public void AddContextChangedBackNode(CNode node)
    {
        _contextChangedBackNodes.Add(node);
    }

    /// <summary>
    /// Null pops the top context and, if a return node is queued, jumps back to that node. A
    /// non-null value is pushed unless it is already on top. Null on an empty stack does nothing.
    /// </summary>
    public CNodeContext CurrentNodeContext
    {
        get
        {
            return _nodeContexts.LastOrDefault();
        }
        private set
        {
            if (!_nodeContexts.Any())
            {
                if (value != null)
                    _nodeContexts.Add(value);
            }
            else
            {
                if (value == null)
                {
                    _nodeContexts.RemoveAt(_nodeContexts.Count - 1);
                    if (_contextChangedBackNodes.Any())
                    {
                        // Assigning CurrentNode here re-enters this setter, which pushes the
                        // return node's own context unless that context is already on top.
                        CurrentNode = _contextChangedBackNodes.Last();
                        _contextChangedBackNodes.RemoveAt(_contextChangedBackNodes.Count - 1);
                    }
                }
                else if (_nodeContexts.LastOrDefault() != value)
                    _nodeContexts.Add(value);
            }
        }
    }

    public CNode CurrentNode
    {
        get { return _currentNode; }
        private set
        {
            // The logic is cleared before the equality check, so even reassigning the same node
            // makes Update build fresh logic and restart that node.
            _currentNodeLogic = null;
            if (_currentNode == value)
                return;

            _currentNode = value;
            // Moving between nodes that share one context leaves the stack unchanged, because the
            // push is skipped when that context is already on top.
            if (_currentNode == null)
                CurrentNodeContext = null;
            else
                CurrentNodeContext = _currentNode.Context;
        }
    }
    public int CurrentNodeID
    {
        // -1 stands for no node.
        get { return CurrentNode != null ? CurrentNode.ID : -1; }
        private set
        {
            // A negative value clears the node. Otherwise the ID indexes NodeStructure.Nodes, so 3
            // selects Nodes[3]; NodeStructure must already be set.
            if (value < 0)
                CurrentNode = null;
            else
                CurrentNode = NodeStructure.Nodes[value];
        }
    }

    public int Priority
    {
        get { return this.Conversation.Priority; }
    }
    public bool IsDone { get; private set; }
    public bool DisablesViewToggle
    {
        // An override set by OverrideDisablesViewToggleValue wins. Otherwise the toggle is
        // disabled only while the HUD is in Dialog state.
        get { return _isOverridingViewToggle ? _overrideViewToggleValue : HUDState == ConversationHUDManager.HUDState.Dialog; }
    }
    public bool IsSkippable { get; set; }

    public ConversationHUDManager.HUDState HUDState { get; set; }
    public CameraProperties CurrentCameraProperties { get; set; }
    public bool HasSynchronized { get; set; }

    #endregion

    public event IsDonedHandler IsDoneEvent;
    public event StateChangedHandler StateChangedEvent;
    
    /// <summary>
    /// Local setup, which must run before Begin. Radio messages get the Radio HUD, and barks,
    /// overheard and cinematic conversations get the Overhead HUD. Any other type keeps whatever
    /// HUDState already holds. The abort branch is enabled only when the structure defines
    /// OnAbortNode.
    /// </summary>
    public void Init(Conversation conversation, ConversationHandler handler)
    {
        conversation.CurrentPlaybackContext = this;

        NodeStructure = conversation.NodeStructure;
        Conversation = conversation;

        name = "(Local) " + NodeStructure.Name;
        IsLocal = true;
        AbortBranchEnabled = (NodeStructure.Meta.OnAbortNode != null);

        AudioSystem = new ConversationAudioSystem(this);      

        switch (NodeStructure.Meta.Type)
        {
            case CNodeStructureMeta.StructureType.AIBark:
            case CNodeStructureMeta.StructureType.ConversationOverheard:
            case CNodeStructureMeta.StructureType.ConversationCinematic:
                HUDState = ConversationHUDManager.HUDState.Overhead;
                break;

            case CNodeStructureMeta.StructureType.RadioMessage:
                HUDState = ConversationHUDManager.HUDState.Radio;
                break;
        }

        _conversationHandler = handler;
    }

    /// <summary>
    /// The current node travels as its ID, or as -1 when no node is set.
    /// </summary>
    public NetworkDTO ToNetworkDTO()
    {
        return new NetworkDTO
        {
            ID = ID,
            CurrentNode = CurrentNodeID,
            PlaybackState = CurrentPlaybackState,
            HUDState = HUDState,
            ElapsedTime = _elapsedTime,
            FadedOut = FadedOut,
            CurrentCameraProperties = CurrentCameraProperties,
        };
    }

    /// <summary>
    /// Builds its own Conversation copy from the snapshot, restores node, time and states, then
    /// starts at once. CurrentNodeID must be set after NodeStructure because the ID indexes it. The
    /// handler must be set before CheckCameraSync because IsDisplayed reads it.
    /// </summary>
    public void InitAndBegin(NetworkFullDTO fullDTO, ConversationHandler handler)
    {
        Conversation = fullDTO.Conversation.Instantiate();
        Conversation.CurrentPlaybackContext = this;

        NodeStructure = Conversation.NodeStructure;

        name = "(Remote) " + NodeStructure.Name;
        IsLocal = false;
        AudioSystem = new ConversationAudioSystem(this);

        CurrentNodeID = fullDTO.CurrentNode;
        _elapsedTime = fullDTO.ElapsedTime;
        CurrentPlaybackState = fullDTO.PlaybackState;
        HUDState = fullDTO.HUDState;        
        CurrentCameraProperties = fullDTO.CurrentCameraProperties;
        FadedOut = fullDTO.FadedOut;

        _conversationHandler = handler;

        CheckCameraSync();
        Begin();
    }

    public NetworkFullDTO ToNetworkFullDTO()
    {
        return new NetworkFullDTO
        {
            ID = ID,
            CurrentNode = CurrentNodeID,
            Conversation = Conversation.ToNetworkDTO(),      
            PlaybackState = CurrentPlaybackState,
            HUDState = HUDState,
            ElapsedTime = _elapsedTime,
            CurrentCameraProperties = CurrentCameraProperties,
            FadedOut = FadedOut,
        };
    }

    /// <summary>
    /// Starts at the first starting node whose Tag parameter equals startTag. With no match it only
    /// logs an error, so _isPlaying stays false and Update does nothing.
    /// </summary>
    public void Begin(string startTag)
    {
        CNode startingNode = NodeStructure.Meta.StartingNodes.FirstOrDefault((n) => n.GetParameter(CName.Tag, false).StringValue == startTag);
        if (startingNode == null)
        {
            Debug.LogError("Conversation XML " + NodeStructure.Name + " has no starting node with tag " + startTag);
            return;
        }

        StartingNode = startingNode;
        CurrentNode = startingNode;
        Begin();
    }

    /// <summary>
    /// Same as the tag overload, but it matches on the node's type name.
    /// </summary>
    public void Begin(CName startNodename)
    {
        CNode startingNode = NodeStructure.Meta.StartingNodes.FirstOrDefault((n) => n.TypeName == startNodename);
        if (startingNode == null)
        {
            Debug.LogError("Conversation XML " + NodeStructure.Name + " has no starting node named " + startNodename);
            return;
        }

        StartingNode = startingNode;
        CurrentNode = startingNode;
        Begin();
    }

    /// <summary>
    /// Setting _isPlaying lets Update start stepping nodes. Participants are put into dialog
    /// animation once, at start.
    /// </summary>
    private void Begin()
    {
        IsSkippable = true;
        _isPlaying = true;
        EnterDialogAnimation();
    }

    /// <summary>
    /// sameNode is read before CurrentNodeID changes, and a real node change also stops audio.
    /// Assigning CurrentNodeID clears the node logic in every case, so Update restarts it from the
    /// received elapsed time.
    /// </summary>
    public void Synchronize(NetworkDTO networkDTO)
    {
        CurrentCameraProperties = networkDTO.CurrentCameraProperties;

        bool sameNode = CurrentNodeID == networkDTO.CurrentNode;
        CurrentNodeID = networkDTO.CurrentNode;
        _elapsedTime = networkDTO.ElapsedTime;
        CurrentPlaybackState = networkDTO.PlaybackState;
        HUDState = networkDTO.HUDState;

        // The screen fades only when the fade flag actually flips, over half a second, toward
        // black or back from black.
        if (FadedOut != networkDTO.FadedOut)
        {
            FadedOut = networkDTO.FadedOut;
            ScreenEffects.FadeScreen.Fade(FadedOut ? FadeScreen.Direction.ToColor : FadeScreen.Direction.FromColor, 0.5f, Color.black);
        }

        if (!sameNode)
        {
            _currentNodeLogic = null;
            AudioSystem.StopAudio();
        }

        CheckCameraSync();
    }

    /// <summary>
    /// A local context removes itself from the handler. If an abort node exists, it jumps there and
    /// keeps playing in Skipping state; otherwise it keeps its current node. A remote context
    /// finishes at once.
    /// </summary>
    public void Abort()
    {
        CurrentPlaybackState = PlaybackState.Skipping;
        AudioSystem.StopAudio();
        if (IsLocal)
        {
            _conversationHandler.RemovePlaybackContext(this);            
            if (AbortBranchEnabled)
                CurrentNode = NodeStructure.Meta.OnAbortNode;
        }
        else
        {
            Done();
        }
    }

    /// <summary>
    /// Fades back to black for a faded-out dialog, and lets a remote context sync its camera now
    /// that it may be displayed.
    /// </summary>
    public void OnShow()
    {
        if (HUDState == ConversationHUDManager.HUDState.Dialog && FadedOut)
            ScreenEffects.FadeScreen.Fade(FadeScreen.Direction.ToColor, 0.5f, Color.black);

        CheckCameraSync();
    }

    public void OnHide()
    {
        
    }

    /// <summary>
    /// For remote contexts only. It pushes the camera properties once, and only while in Dialog HUD
    /// state and displayed; otherwise the push waits for a later Synchronize or OnShow call.
    /// </summary>
    private void CheckCameraSync()
    {
        if (IsLocal)
            return;

        if (!_hasSyncedCamera && HUDState == ConversationHUDManager.HUDState.Dialog && IsDisplayed)
        {
            _hasSyncedCamera = true;
            AgentCameraController.instance.UpdateDialogCamera(CurrentCameraProperties);
        }
    }

    /// <summary>
    /// Pins DisablesViewToggle to the given value until EndDisablesViewToggleOverride is called.
    /// </summary>
    public void OverrideDisablesViewToggleValue(bool disablesViewToggle)
    {
        _isOverridingViewToggle = true;
        _overrideViewToggleValue = disablesViewToggle;
    }

    public void EndDisablesViewToggleOverride()
    {
        _isOverridingViewToggle = false;
    }

    /// <summary>
    /// Stops Update from playing and exits dialog animation. A local context records a story
    /// variable made of the conversation's XMLName plus "_Played". Audio stops and asset bundles
    /// are released. If the context is displayed, subtitles are cut and, when the camera properties
    /// report effects, the analog TV effect is switched off. A local context then leaves the
    /// handler.
    /// </summary>
    public void Done()
    {
        IsDone = true;
        _isPlaying = false;
        ExitDialogAnimation();
        if (IsLocal)
            LocalStoryDictionary.instance.SetVariable(this.Conversation.XMLName + "_Played", true);

        AudioSystem.StopAudio();
        AudioSystem.ReleaseAssetBundles();

        if (IsDisplayed)
        {
            ConversationHUDManager.instance.InterruptSubtitles();

            if (CurrentCameraProperties.GetEffects())
            {
                var aCC = FindObjectOfType<AgentCameraController>();
              
                // if the camera property has that effect it dosen't need to be on forever.
                if (aCC != null)
                    aCC.GetComponent<CC_AnalogTV>().enabled = false;
            }        
        }

        if (IsLocal)
            _conversationHandler.RemovePlaybackContext(this);
    }

    /// <summary>
    /// Messages are delivered in order on a later Update, but only while the current node logic is
    /// not done.
    /// </summary>
    public void EnqueueMessage(string message)
    {
        _messages.AddLast(message);
    }

    #region Unity methods
    /// <summary>
    /// IsDoneEvent fires when the GameObject is destroyed, not when Done runs.
    /// </summary>
    void OnDestroy()
    {
        if (IsDoneEvent != null)
            IsDoneEvent(this); 
    }
    void Awake()
    {
        IsDone = false;
    }
    
    void Update()
    {
        if (!_isPlaying)
            return;

        // A null node, for example after the last logic returned no next node, ends playback.
        if (CurrentNode == null)
        {
            Done();
            return;
        }

        if (CurrentPlaybackState == PlaybackState.Normal)
        {
            // Aborts when a higher-priority conversation holds the handler or this conversation
            // can no longer run. For example, priority 2 against a handler priority of 5 aborts.
            if (Conversation.Priority < _conversationHandler.CurrentPriority || !Conversation.CanRun)
            {
                Abort();
            }
            else
            {
                ForceTransformPositions();

                // Idle random acts play only for the displayed dialog.
                if (IsDisplayed && HUDState == ConversationHUDManager.HUDState.Dialog)
                {
                    foreach (var participant in Conversation.Participants)
                    {
                        participant.UpdateRandomAct(Time.deltaTime);
                    }
                }
            }
        }

        // New logic is built here on the first frame after any CurrentNode assignment. It starts
        // at _elapsedTime so a synchronized node resumes partway.
        if (_currentNodeLogic == null)
        {
            if (IsDisplayed)
                ConversationHUDManager.instance.ResetOptionsLabels();

            _currentNodeLogic = GetNodeLogicInstanceForNode(CurrentNode);
            _currentNodeLogic.Start(_elapsedTime);

            // Only a local context in Normal state broadcasts, and only when the node logic asks
            // for it. HasSynchronized chooses between creating the context on other instances and
            // sending a sync update.
            if (IsLocal && _currentNodeLogic.SynchronizeOnStart && CurrentPlaybackState == PlaybackState.Normal)
            {
                if (HasSynchronized)
                {
                    _conversationHandler.SynchronizePlaybackContext(this);
                }
                else
                {
                    _conversationHandler.CreatePlaybackContextForOthers(this);
                }
            }
        }

        if (!_currentNodeLogic.IsDone)
        {
            // Time only accumulates while the logic is still running.
            _elapsedTime += Time.deltaTime;
            _currentNodeLogic.Update(Time.deltaTime);
            // Each message is removed right after delivery. The next link is saved first so the
            // removal does not break the walk.
            for (var node = _messages.First; node != null;)
            {
                var nextNode = node.Next;
                _currentNodeLogic.RecieveMessage(node.Value);
                _messages.Remove(node);
                node = nextNode;
            }
        }
        else
        {
            // Only a local context advances. A remote one waits for Synchronize to supply the next
            // node. Assigning CurrentNode clears the logic, so the next frame starts the new node
            // from zero time.
            if (IsLocal)
            {
                CurrentNode = _currentNodeLogic.GetNextNode();
                _elapsedTime = 0.0f;
            }
        }
    }
    #endregion

    private void EnterDialogAnimation()
    {       
        // Radio messages, AI barks and overheard conversations skip the dialog pose, but every
        // participant that has a transform still gets its face layer.
        bool noDialog = NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.RadioMessage 
                     || NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.AIBark
                     || NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.ConversationOverheard;

        if (!noDialog)
        {
            foreach (var participant in Conversation.Participants)
            {
                if (participant.Transform == null)
                    continue;
                    
                participant.EnterDialog();
            }
        }
        
        foreach (var participant in Conversation.Participants)
        {
            if (participant.Transform == null)
                continue;
                    
            participant.ActivateFaceLayer();
        }
    }

    public void ExitDialogAnimation()
    {
        // Uses the same type rule as EnterDialogAnimation, and also ends each participant's
        // head-tracking point override.
        bool noDialog = NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.RadioMessage 
                     || NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.AIBark
                     || NodeStructure.Meta.Type == CNodeStructureMeta.StructureType.ConversationOverheard;
 
        if (!noDialog)
        {
            foreach (var participant in Conversation.Participants)
            {
                if (participant.Transform == null)
                    continue;
                participant.ExitDialog();
            }
        }               
    
        foreach (var participant in Conversation.Participants)
        {
            if (participant.Transform == null)
                continue;

            participant.DeactivateFaceLayer();
            participant.ConversationHeadTracking.EndPointOverride();
        }


    }

    public void ForceCharacterPosition(Transform transform, Vector3 position)
    {
        // A second call for the same transform replaces its target position.
        _forcePositionToTransform[transform] = position;
    }

    public void EndForcePosition(Transform transform)
    {
        _forcePositionToTransform.Remove(transform);
    }

    /// <summary>
    /// Positions are written directly during Update, on each Normal-state frame.
    /// </summary>
    private void ForceTransformPositions()
    {
        if (_forcePositionToTransform.Count > 0)
        {
            foreach (var element in _forcePositionToTransform)
            {
                element.Key.position = element.Value;
            }
        }
    }

    /// <summary>
    /// Creates logic by reflection from the type that CGlobalData maps the node to, so that type
    /// needs a public parameterless constructor. A new instance is made on every call.
    /// </summary>
    public CNodeLogic GetNodeLogicInstanceForNode(CNode node)
    {
        CNodeLogic logicInstance = (CNodeLogic)Activator.CreateInstance(CGlobalData.Instance.GetNodeLogicTypeForNode(node));
        logicInstance.Init(node, this);
        return logicInstance;
    }

    public delegate void IsDonedHandler(CPlaybackContext sender);
    public delegate void StateChangedHandler(CPlaybackContext sender, ConversationHUDManager.HUDState newState);
}
