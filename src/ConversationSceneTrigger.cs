/*
 * Decides when one conversation, looked up in CLocalData by the XML asset's name, is handed to
 * ConversationHandler to play. Unity trigger callbacks record which objects and conversation
 * participants are inside the volume. FixedUpdate re-checks ConditionsSatisfied on every physics
 * step. Prompt-driven conversations keep a talk prompt up and wait for the interaction key, while
 * proximity-driven ones use a cooldown and a once-per-entry flag. With overridePlayerPosition set,
 * starting the conversation sends the player along the navmesh to PlayerPositionGameObject, and
 * Update then blends position and rotation onto it over half a second. StartLevel must run first:
 * until then Update and FixedUpdate do nothing and ConversationObject returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConversationSceneTrigger : MonoBehaviour
{
    public static bool HideGizmos;

    /// <summary>
    /// Marker the player is moved onto when overridePlayerPosition is set; Awake hides its
    /// renderer, so it must have one.
    /// </summary>
    public GameObject PlayerPositionGameObject;
    [Tooltip("The player will automatically move to the trigger's Player Position when the conversation starts")]
    public bool overridePlayerPosition;
    public TextAsset XmlAsset;
    [Tooltip("The conversation will not fire unless every participant in the list below is inside the trigger volume")]
    public bool CheckParticipants;
    public List<GameObject> ParticipantsList;
    [Tooltip("Lines with the same priority can play at the same time, lines with higher priority interrupt lines with lower priority")]
    public int Priority = 0;
    [Tooltip("If the conversation is playing, moving beyond this distance will abort it")]
    public float minimumAudibleDistance = 15.0f;
    [Tooltip("For proximity triggered conversations, this is the amount of seconds that must pass before the conversation is retriggered")]
    public float cooldownTimeSeconds = 2.0f;
    [Tooltip("For proximity triggered conversations, the conversation will not fire again as long as the player stays within the trigger")]
    public bool triggerOncePerEnter = true;
    [Tooltip("The local story dictionary requires the following keys before this conversation can play")]
    public string[] RequiredLocalStoryDictionaryKeys;
    [Tooltip("The conversation will not fire unless the player is unarmed and wearing a Low Profile outfit")]
    public bool CheckPlayerIncognito;
    [Tooltip("If true, all AI must be in the patrolling state before the conversation will trigger")]
    public bool RequiresPatrollingStateOnAllAI;

    public Color colorGizmoCollider;
    public bool showGizmos = true;
    
    private string _xmlName;

    /// <summary>
    /// Used as a set: the distinct bindName values of the AISpawner components in ParticipantsList,
    /// each mapped to true.
    /// </summary>
    private Dictionary<string , bool> _bindNames;
    /// <summary>
    /// Number of non-null entries in ParticipantsList. With CheckParticipants, the conversation
    /// needs _participantsCurrentCount to equal it exactly.
    /// </summary>
    private int _participantsTargetCount;
    /// <summary>
    /// Raised by AddParticipant and lowered by RemoveParticipant for participants whose bind name
    /// is in _bindNames.
    /// </summary>
    private int _participantsCurrentCount;
    private GameObject _promptedParticipant;
    /// <summary>
    /// Keyed by the transform's instance ID, so a second enter callback for the same object, for
    /// example from another of its colliders, is ignored until it exits.
    /// </summary>
    private Dictionary<int , GameObject> _gameObjectsInsideTrigger = new Dictionary<int , GameObject>();
    /// <summary>
    /// Keyed by participant.InstanceID. OnTriggerExit looks up entries here using the exiting
    /// object's transform instance ID.
    /// </summary>
    private Dictionary<int , ConversationParticipant> _participantsInsideTrigger = new Dictionary<int , ConversationParticipant>();
    /// <summary>
    /// Set when this trigger starts the conversation, or when the player enters while it is
    /// playing. Cleared when the player participant leaves. With triggerOncePerEnter it blocks
    /// proximity refiring until then.
    /// </summary>
    private bool _conversationTriggeredInCurrentSession;
    private float _cooldownRemaining;
    private ConversationParticipant _playerParticipant;
    private bool _levelHasStarted;

    private GameObject _playerGameObject;
    /// <summary>
    /// Re-queries GameInfoHelper.GetMyAvatar on each access while no avatar has been found, then
    /// caches it.
    /// </summary>
    private GameObject PlayerGameObject
    {
        get
        {
            if (_playerGameObject == null)
            {
                _playerGameObject = GameInfoHelper.GetMyAvatar();
            }
            return _playerGameObject;
        }
    }
    private AgentCameraController _agentCameraController;
    private AgentCameraController AgentCameraController
    {
        get
        {
            if (!_agentCameraController)
                _agentCameraController = global::AgentCameraController.instance;

            return _agentCameraController;
        }
    }
    private AgentLocomotionController _agentLocomotionController;
    /// <summary>
    /// Cached from the player avatar, so it depends on PlayerGameObject having been found first.
    /// </summary>
    private AgentLocomotionController AgentLocomotionController
    {
        get
        {
            if (_agentLocomotionController == null)
            {
                _agentLocomotionController = PlayerGameObject.GetComponent<AgentLocomotionController>();
            }
            return _agentLocomotionController;
        }
    }
    private GameObject _aiManager;
    private GameObject AIManager
    {
        get
        {
            if (_aiManager == null)
            {
                _aiManager = GameObject.FindGameObjectWithTag("AIManager");
            }
            return _aiManager;
        }
    }
    private AICoordinator _aiCoordinator;
    private AICoordinator AICoordinator
    {
        get
        {
            if (_aiCoordinator == null)
            {
                _aiCoordinator = AIManager.GetComponent<AICoordinator>();
            }
            return _aiCoordinator;
        }
    }

    private bool _playerInsideTriggerRequirementDisabled;
    /// <summary>
    /// Forced to true by DisableRequirementForPlayerInsideTrigger; otherwise true while a player
    /// participant has entered and not yet left.
    /// </summary>
    public bool IsPlayerInsideTrigger
    {
        get
        {
            return _playerInsideTriggerRequirementDisabled ? true : _playerParticipant != null;
        }
    }

    private Conversation _conversation;
    /// <summary>
    /// A conversation counts as playing while its CurrentPlaybackContext is non-null; always false
    /// before StartLevel.
    /// </summary>
    public bool IsConversationPlaying
    {
        get
        {
            if (ConversationObject == null)
                return false;

            return ConversationObject.CurrentPlaybackContext != null;
        }
    }

    /// <summary>
    /// Built lazily after StartLevel. If no node structure exists for _xmlName, it returns null and
    /// the lookup is retried on the next access. The audible-distance condition is attached once,
    /// when the object is created.
    /// </summary>
    public Conversation ConversationObject
    {
        get
        {
            if (!_levelHasStarted)
                return null;
            
            if (_conversation == null)
            {
                CNodeStructure nodes = CLocalData.Instance.GetNodeStructure(_xmlName);
                if (nodes == null)
                    return null;

                _conversation = new Conversation();
                _conversation.Priority = Priority;
                _conversation.NodeStructure = nodes;
                _conversation.SceneTrigger = this;
                _conversation.AddCondition(new Conversation.ConversationCondition(PlayerIsWithinAudibleDistance));
            }
            return _conversation;
        }
    }

    private bool _promptRequirementDisabled;
    /// <summary>
    /// DisableRequirementForPrompt forces proximity behaviour. Otherwise the conversation's own
    /// flag decides, so callers must already have a non-null ConversationObject.
    /// </summary>
    public bool IsProximityTriggered
    {
        get
        {
            return _promptRequirementDisabled ? true : ConversationObject.IsProximityTriggered;
        }
    }

    /// <summary>
    /// Must run before this trigger does anything. If the node structure cannot be found, the
    /// component is disabled, so Unity stops calling Update and FixedUpdate on it.
    /// </summary>
    public void StartLevel()
    {
        _levelHasStarted = true;
        if (CLocalData.Instance.GetNodeStructure(_xmlName) == null)
        {
            Debug.LogError("Conversation trigger " + name + " could not load node structure");
            enabled = false;
        }
    }

    /// <summary>
    /// Set by the interaction key handler and cleared at the end of every FixedUpdate, so a key
    /// press only counts for the next physics step's condition check.
    /// </summary>
    private bool PlayerHasRequestedConversation { get; set; }

    private void InteractionKeyPressedEventHandler()
    {
        PlayerHasRequestedConversation = true;
    }

    private bool IsActivePrompt
    {
        get
        {
            if (_promptedParticipant == null)
                return false;

            // Requires the prompt queued for _promptedParticipant to be the one PromptManager
            // currently shows, not merely one still in its queue.
            return PromptManager.instance.IsCurrentPromptSender(_promptedParticipant);
        }
    }

    private bool _isPlayerMoving;

    private bool _navmeshMoveComplete;

    /// <summary>
    /// Latches true once the locomotion state is an AgentNavmeshMove reporting isDone, and cancels
    /// that move at the same moment. It stays false while the state is anything else, and is reset
    /// only when a new conversation starts with a position override.
    /// </summary>
    public bool NavmeshMoveComplete
    {
        get
        {
            if (_navmeshMoveComplete)
            {
                return true;
            }

            if (AgentLocomotionController.state is AgentNavmeshMove)
            {
                _navmeshMoveComplete = (AgentLocomotionController.state as AgentNavmeshMove).isDone;
                if (_navmeshMoveComplete)
                {
                    AgentLocomotionController.CancelNavmeshMove();
                }
            }

            return _navmeshMoveComplete;
        }
    }

    private bool _hasPlayerReachedPosition;
    /// <summary>
    /// Latches true only once the player is moving, the navmesh leg has finished and the final
    /// blend has reached 1. FixedUpdate clears it when a conversation starts.
    /// </summary>
    public bool HasPlayerReachedPosition
    {
        get
        {
            if (_hasPlayerReachedPosition)
            {
                return true;
            }

            if (!_isPlayerMoving)
                return false;

            if (!NavmeshMoveComplete)
                return false;

            if (_finalPositionLerpProgress < 1.0f)
                return false;

            _hasPlayerReachedPosition = true;
            return _hasPlayerReachedPosition;
        }
    }
    /// <summary>
    /// Blend factor from 0 to 1 for the final snap onto PlayerPositionGameObject. Update advances
    /// it by 2 per second, so the blend lasts about half a second.
    /// </summary>
    private float _finalPositionLerpProgress;

    private Quaternion _originalRotation;
    private Vector3 _originalPosition;

    /// <summary>
    /// On clients the whole trigger object is destroyed, so only non-client instances evaluate
    /// conversations.
    /// </summary>
    private void Awake()
    {
        if (GameInfo.isClient)
        {
            Destroy(gameObject);
            return;
        }

        // Empty entries are dropped so they do not act as story keys that must be set.
        RequiredLocalStoryDictionaryKeys = RequiredLocalStoryDictionaryKeys.Where(o => !string.IsNullOrEmpty(o)).ToArray();
        
        // Clean invalid entries from the inspector prior to containment checks and count.
        ParticipantsList = ParticipantsList.Where(o => o).ToList();
        
        _participantsTargetCount = ParticipantsList.Count;
        _participantsCurrentCount = 0;

        // All the bindnames in ParticipantsList, no duplicates
        _bindNames = ParticipantsList
						.Select((p) => p.GetComponent<AISpawner>())
						.Where((ais) => ais != null)
						.GroupBy((ais) => ais.bindName)
						.ToDictionary((group) => group.Key, (group) => true);

        if (PlayerPositionGameObject != null)
        {
            PlayerPositionGameObject.renderer.enabled = false;
        }

        if (XmlAsset != null)
        {
            // With no XmlAsset, _xmlName stays null and StartLevel will disable the component.
            _xmlName = XmlAsset.name;
        }
    }

    /// <summary>
    /// The object is recorded before the consciousness and bind-name checks. An unconscious player
    /// or AI that wakes inside, or an AI without a bind name, is not added until it exits and
    /// enters again.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        GameObject g = col.gameObject;
        int id = g.transform.GetInstanceID();
        if (_gameObjectsInsideTrigger.ContainsKey(id))
        {
            return;
        }
        _gameObjectsInsideTrigger[id] = g;

        if (g.tag == "Player")
        {
            if (!g.GetComponent<HealthBase>().IsConscious())
            {
                return;
            }
            AddParticipant(ConversationBindNames.Instance.GetParticipantFromBindName("Player"));
        }
        else if (g.tag == "AI")
        {
            if (!g.GetComponent<HealthBase>().IsConscious())
            {
                return;
            }
            var aiConversationInfo = col.GetComponent<AIConversationInfo>();
            if (!aiConversationInfo.HasBindName)
                return;
            
            // With CheckParticipants, AI whose bind name is not listed are ignored; without it,
            // any AI carrying a bind name becomes a participant.
            if (CheckParticipants && !_bindNames.ContainsKey(aiConversationInfo.BindName))
                return;
            
            AddParticipant(ConversationBindNames.Instance.GetParticipantFromBindName(aiConversationInfo.BindName));
		}
    }

    /// <summary>
    /// Both dictionaries are cleaned independently, so an object that never became a participant is
    /// still forgotten here.
    /// </summary>
    private void OnTriggerExit(Collider col)
    {
        int id = col.gameObject.transform.GetInstanceID();

        if (_gameObjectsInsideTrigger.ContainsKey(id))
        {
            _gameObjectsInsideTrigger.Remove(id);
        }
        
        if (_participantsInsideTrigger.ContainsKey(id))
        {
            RemoveParticipant(_participantsInsideTrigger[id]);
        }
    }

    /// <summary>
    /// The cooldown drains before the movement early-outs, so it keeps running when no player
    /// movement is in progress.
    /// </summary>
    private void Update()
    {
        if (!_levelHasStarted)
            return;
        
        if (!IsConversationPlaying && _cooldownRemaining > 0.0f)
        {
            _cooldownRemaining -= Time.deltaTime;
        }

        if (!_isPlayerMoving)
        {
            return;
        }

        // The blend waits for the navmesh move to finish, so the lerp only covers the final
        // distance to the marker.
        if (!NavmeshMoveComplete)
            return;

        if (_finalPositionLerpProgress >= 1.0f)
        {
            return;
        }

        // The start pose is captured on the first blended frame only, so each later frame lerps
        // from that fixed pose, not from the previous frame's result.
        if (_finalPositionLerpProgress <= 0.0f)
        {
            _originalRotation = PlayerGameObject.transform.rotation;
            _originalPosition = PlayerGameObject.transform.position;
        }

        // At 60 frames per second each frame adds about 0.033, so roughly 30 frames reach 1; the
        // clamp below keeps the last step from overshooting.
        _finalPositionLerpProgress += Time.deltaTime * 2.0f;

        if (_finalPositionLerpProgress > 1.0f)
        {
            _finalPositionLerpProgress = 1.0f;
        }

        PlayerGameObject.transform.rotation = Quaternion.Lerp(_originalRotation, PlayerPositionGameObject.transform.rotation, _finalPositionLerpProgress);
        PlayerGameObject.transform.position = Vector3.Lerp(_originalPosition, PlayerPositionGameObject.transform.position, _finalPositionLerpProgress);
    }

    /// <summary>
    /// Runs at physics rate and is the only place the conversation is started.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_levelHasStarted)
            return;
        
        // A play-once conversation that has already played is skipped entirely, including prompt
        // upkeep.
        if (ConversationObject == null || (ConversationObject.PlayOnlyOnce && ConversationObject.HasPlayed))
            return;

        if (!IsConversationPlaying)
        {
            if (!IsProximityTriggered)
            {
                UpdatePrompt();
            }
            if (ConditionsSatisfied)
            {
                ConversationHandler.instance.PlayConversation(ConversationObject);
                _conversationTriggeredInCurrentSession = true;
                _cooldownRemaining = cooldownTimeSeconds;

                // Movement override
                if (overridePlayerPosition)
                {
                    // The early return below skips the reset at the end of this method, so the key
                    // request and movement latches are cleared here.
                    PlayerHasRequestedConversation = false;
                    _hasPlayerReachedPosition = false;
                    _navmeshMoveComplete = false;
                    _finalPositionLerpProgress = 0.0f;

                    // Returning here keeps the StopMovement call below from cancelling the navmesh
                    // move that was just issued.
                    DoPlayerMovement();
                    return;
                }
            }
            // Reached whenever the conversation is idle and not being started on this step, so any
            // leftover movement from a finished conversation is cancelled.
            StopMovement();
        }
        else
        {
            RemovePrompt();

            // Once the player is on the marker, StopMovement clears _isPlayerMoving, which also
            // ends Update's blending.
            if (overridePlayerPosition && HasPlayerReachedPosition)
            {
                StopMovement();
            }
        }
		
		PlayerHasRequestedConversation = false;
    }

    private bool _bypassSceneTriggerConditions;

    /// <summary>
    /// Makes ConditionsSatisfied return true whenever the conversation exists. Nothing in this
    /// class clears the flag. Returns this so the builder calls can be chained.
    /// </summary>
    public ConversationSceneTrigger TriggerConversation()
    {
        _bypassSceneTriggerConditions = true;
        return this;
    }

    /// <summary>
    /// Makes IsPlayerInsideTrigger always true from now on; chainable like the other builder calls.
    /// </summary>
    public ConversationSceneTrigger DisableRequirementForPlayerInsideTrigger()
    {
        _playerInsideTriggerRequirementDisabled = true;
        return this;
    }

    /// <summary>
    /// Makes the trigger behave as proximity-triggered, so no prompt or key press is needed;
    /// chainable.
    /// </summary>
    public ConversationSceneTrigger DisableRequirementForPrompt()
    {
        _promptRequirementDisabled = true;
        return this;
    }

    /// <summary>
    /// Casts a 5-unit ray from the camera along its view direction against the Default and HitBox
    /// layers. A prompt is shown for the first non-player participant whose Transform matches the
    /// hit, after GetTopParent is applied. If nothing matches, any existing prompt is removed.
    /// </summary>
    private void UpdatePrompt()
    {
        // conditional checks for prompting: Priority is high enough, the conversation can run, dictionary keys are met
        if (Priority < ConversationHandler.instance.CurrentPriority || !ConversationObject.CanRun || !StoryDictionaryContainsRequiredKeys())
        {
            RemovePrompt();
            return;
        }

        // Make sure player is inside before fiddling with raycasts.
        if (!IsPlayerInsideTrigger)
            return;

        Transform raycastResult = null;
        Ray cameraRay = new Ray(AgentCameraController.transform.position, AgentCameraController.transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(cameraRay, out hit, 5.0f, MiscUtils.MakeLayerMask(new string[] { "Default", "HitBox" })))
        {
            raycastResult = hit.collider.transform.GetTopParent();
        }

        foreach (ConversationParticipant partic in ConversationObject.Participants)
        {
            // Player not considered for raycast
            if (partic.IsPlayer)
                continue;

            if (raycastResult != partic.Transform)
                continue;

            // Need to make a new prompt
            if (_promptedParticipant != partic.GameObject)
            {
                RemovePrompt();
                // The key handler is subscribed only when the prompted participant changes, and
                // RemovePrompt unsubscribes it, so it is never subscribed twice.
                PromptManager.instance.EnqueuePrompt(partic.GameObject, GamePrompts.TalkToNPC, false, string.Empty, false);
				_promptedParticipant = partic.GameObject;
                PlayerControls.instance.InteractionKeyPressedEvent += InteractionKeyPressedEventHandler;
            }
            // Returning here keeps an existing prompt for the same participant instead of
            // re-queuing it every physics step.
            return;
        }

        // If we're here, we couldn't start a prompt, so we should remove any existing one.
        RemovePrompt();
    }

    /// <summary>
    /// Does nothing when no prompt is up, so it can be called every step while a conversation
    /// plays.
    /// </summary>
    private void RemovePrompt()
    {
        if (_promptedParticipant != null)
        {
            PromptManager.instance.DequeuePrompt(_promptedParticipant, false, true);
            _promptedParticipant = null;
            PlayerControls.instance.InteractionKeyPressedEvent -= InteractionKeyPressedEventHandler;
        }
    }

    private bool PlayerCanSeeTransform(Transform canISeeThis)
    {
        // constants
        Transform player = PlayerGameObject.transform;
        const int visibilityRadius = 3;
        const float viewCone = 60;
        const float bufferHeight = 2.0f;
        const int radius = visibilityRadius;

        Vector3 raycastTarget = new Vector3(canISeeThis.position.x, canISeeThis.position.y + bufferHeight, canISeeThis.position.z);
        Vector3 raycastStart = new Vector3(player.position.x, player.position.y + bufferHeight, player.position.z);
        Vector3 delta = raycastTarget - raycastStart;
        float sqrDistance = delta.sqrMagnitude;

        // trivial case: outside of the sqrRadius
        if (sqrDistance > (radius * radius))
        {
            return false;
        }

        // test if player is facing it
        float angle = Vector3.Angle(delta, PlayerGameObject.transform.forward);
        if ((angle > (viewCone / 2.0f)))
        {
            return false;
        }

        RaycastHit raycastHit;
        if (Physics.Raycast(raycastStart, delta.normalized, out raycastHit, radius, MiscUtils.RaycastFromPlayerLayer))
        {
            if (raycastHit.collider.transform.root == canISeeThis)
                return true;

            return (raycastHit.point - raycastStart).sqrMagnitude < sqrDistance;
        }

        return true;
    }

    /// <summary>
    /// Ignores null results from the bind-name lookup. Counted participants subscribe to OnDespawn,
    /// so one that despawns inside the volume is removed and uncounted without an exit callback.
    /// </summary>
    private void AddParticipant(ConversationParticipant participant)
    {
        if (participant == null)
            return;
        
        _participantsInsideTrigger[participant.InstanceID] = participant;
        
        if (participant.IsPlayer)
        {
            _playerParticipant = participant;
            if (IsConversationPlaying)
                _conversationTriggeredInCurrentSession = true;
        }
        
        if (_bindNames.ContainsKey(participant.BindName))
        {
            _participantsCurrentCount++;
            participant.OnDespawn += OnDespawn;
        }
    }

    private void RemoveParticipant(ConversationParticipant participant)
    {
        if (participant == null)
            return;
        
        _participantsInsideTrigger.Remove(participant.InstanceID);
        
        if (participant.IsPlayer)
        {
            _playerParticipant = null;
            // Leaving the volume resets once-per-entry, allowing a proximity conversation to fire
            // again on the next entry.
            _conversationTriggeredInCurrentSession = false;
        }

        if (_bindNames.ContainsKey(participant.BindName))
        {
            _participantsCurrentCount--;
            participant.OnDespawn -= OnDespawn;
        }
    }

    private void OnDespawn(ConversationParticipant conversationParticipant)
    {
        RemoveParticipant(conversationParticipant);
    }

    /// <summary>
    /// The checks run in a fixed order and stop at the first failure. Only the conversation's
    /// existence is checked before the bypass flag, and IsProximityTriggered is consulted only
    /// after that existence check.
    /// </summary>
    private bool ConditionsSatisfied
    {
        get
        {
            //precondition 0: conversation exists
            if (ConversationObject == null)
            {
                return false;
            }

            // if this value is set, we're sidestepping all conditions - ignore all below
            if (_bypassSceneTriggerConditions)
            {
                return true;
            }

            // precondition 1: player must be within the trigger
            if (!IsPlayerInsideTrigger)
            {
                return false;
            }

            // precondition 2: local story dictionary must contain the required keys (if any)
            if (!StoryDictionaryContainsRequiredKeys())
            {
                return false;
            }

            // precondition 3: the conversation must be of sufficient priority
            if (ConversationObject.Priority < ConversationHandler.instance.CurrentPriority)
            {
                return false;
            }

            // precondition 4: the conversation must be able to run
            if (!ConversationObject.CanRun)
            {
                return false;
            }

            // precondition 5: specific to the trigger type
            if (IsProximityTriggered)
            {
                // cooldown must have elapsed
                if (_cooldownRemaining > 0.0f)
                {
                    return false;
                }

                // trigger once per enter must be false, or the trigger must have been exited
                if (triggerOncePerEnter && _conversationTriggeredInCurrentSession)
                {
                    return false;
                }
            }
            else
            {
                // the player must have activated the prompt with the interaction key
                if (!PlayerHasRequestedConversation)
                {
                    return false;
                }

                // the prompt must be the current one
                if (!IsActivePrompt)
                {
                    return false;
                }
            }

            if (CheckPlayerIncognito)
            {
                // Falls back to the bind-name lookup when no player is recorded inside, for
                // example after DisableRequirementForPlayerInsideTrigger.
                var playerParticipant = _playerParticipant ?? ConversationBindNames.Instance.GetParticipantFromBindName("Player");
                if (playerParticipant == null)
                {
                    return false;
                }

                // the player must be low-profile
                if (!playerParticipant.AgentInit.IsLowProfile())
                {
                    return false;
                }

                // the player must be unarmed
                if (playerParticipant.AgentWeaponController.currentWeapon != null)
                {
                    return false;
                }
            }

            // check that all specified participants are inside the trigger
            if (CheckParticipants && _participantsCurrentCount != _participantsTargetCount)
            {
                return false;
            }

            // check that all AI are currently patrolling
            if (RequiresPatrollingStateOnAllAI)
            {
                // AI without an AIKnowledge component are skipped, and an empty activeAI list
                // passes.
                foreach (var ai in AICoordinator.activeAI)
                {
                    var knowledge = ai.GetComponent<AIKnowledge>();
                    if (knowledge == null)
                        continue;

                    if (knowledge.state != AIState.Patrolling)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Issues the navmesh order only once per movement; repeated calls while moving have no effect.
    /// </summary>
    private void DoPlayerMovement()
    {
        if (!_isPlayerMoving)
        {
            _isPlayerMoving = true;
            _hasPlayerReachedPosition = false;
            AgentLocomotionController.NavmeshMoveTo(PlayerPositionGameObject.transform.position);
        }
    }

    private void StopMovement()
    {
        if (_isPlayerMoving)
        {
            _isPlayerMoving = false;
            AgentLocomotionController.CancelNavmeshMove();
        }
    }

    /// <summary>
    /// Attached to the Conversation as a run condition. Bounds.SqrDistance is 0 for a point inside
    /// the collider's bounds. With 15, the player passes at up to 225 squared units, so 10 units
    /// away (100) passes and 16 units away (256) fails.
    /// </summary>
    private bool PlayerIsWithinAudibleDistance(Conversation conversation)
    {
        if (minimumAudibleDistance < 0.0f)
            return true;

        if (PlayerGameObject == null)
            return false;

        float sqrDistance = collider.bounds.SqrDistance(PlayerGameObject.transform.position);
        return (sqrDistance < minimumAudibleDistance * minimumAudibleDistance);
    }

    /// <summary>
    /// An empty key list passes; every key must read true in LocalStoryDictionary, not merely
    /// exist.
    /// </summary>
    private bool StoryDictionaryContainsRequiredKeys()
    {
        // true until proven false
        foreach (var key in RequiredLocalStoryDictionaryKeys)
        {
            if (!LocalStoryDictionary.instance.GetBool(key))
            {
                return false;
            }
        }

        return true;
    }
}
