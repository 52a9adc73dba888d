/*
 * Wraps one scene character bound to a conversation under a bind name, caching its components on
 * first access and driving its animator, navigation and weapon state during dialog. Conversations
 * register themselves with it, and despawn, kill or knockout frees the bind name and asks each
 * registered conversation to reload its participants. EnterDialog and ExitDialog are reference
 * counted. SetAttitude records what it changed (navmesh agent disabled, weapon holstered, drawn or
 * hidden) in flags that ExitDialog reads to undo exactly those changes. UpdateRandomAct takes an
 * elapsed time per call and plays idle acts only while the last attitude is neutral-like.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConversationParticipant
{
    /// <summary>
    /// Array snapshot of _partOfConversations; null means stale, and PartOfConversations rebuilds
    /// it on the next read.
    /// </summary>
    private Conversation[] _conversations;

    /// <summary>
    /// Set when SetAttitude holstered the current weapon for a non-gunpoint attitude; ExitDialog
    /// clears it and unholsters again.
    /// </summary>
    private bool forcedHolster;

    /// <summary>
    /// Set when the drawn weapon's model was hidden instead of holstered because
    /// Inventory.instance.holster was occupied; cleared when a gunpoint attitude or ExitDialog
    /// shows it again.
    /// </summary>
    private bool forcedGunInvisible;

    /// <summary>
    /// Set when a gunpoint attitude drew a weapon while none was current; ExitDialog holsters it
    /// again.
    /// </summary>
    private bool forcedUnholster;

    private GameObject _gameObject;

    private Joints _joints;

    private AIHealth _aiHealth;

    private AIKnowledge _aiKnowledge;

    private AgentInit _agentInit;

    private AgentWeaponController _agentWeaponController;

    private AIAnimationController _aiAnimationController;

    private AILocomotionController _aiLocomotionController;

    private AgentAnimationController _agetAnimationController;

    private AgentLocomotionController _agentLocomotionController;

    private BehaviourController _behaviourController;

    private ConversationHeadtracking _conversationHeadTracking;

    private Animator _animator;

    private AudioZoneActor _audioZoneActor;

    private WaypointController _waypointController;

    private CharacterController _characterController;

    private NavMeshAgent _navMeshAgent;

    private GameObject _modelRoot;

    private readonly HashSet<Conversation> _partOfConversations = new HashSet<Conversation>();

    /// <summary>
    /// Nesting depth of EnterDialog calls; only the step from 0 to 1 and back to 0 does any work.
    /// </summary>
    private int _enterDialogCount;

    private bool _faceLayerActive;

    /// <summary>
    /// Last attitude passed to SetAttitude as an int, or -1 when there is none; it feeds the
    /// transition lookup and IsIdle.
    /// </summary>
    private int _previousAttitudeIndex = -1;

    private bool isCharacterControllerDisabledInAttitude;

    /// <summary>
    /// True only when SetAttitude turned the NavMeshAgent off, so ExitDialog re-enables it in that
    /// case alone.
    /// </summary>
    private bool isNavMeshAgentDisabledInAttitude;

    /// <summary>
    /// Candidate random act values; with two entries GetNextRandomActIndex alternates between them.
    /// </summary>
    private int[] _randomActs = new int[] { 0, 1 };

    private TimingWindow _timingWindow;

    private int _lastRandomAct = -1;

    /// <summary>
    /// Bounds, in seconds, of the random wait drawn before each act.
    /// </summary>
    private float _minTime = 0.1f;

    private float _maxTime = 1f;

    private float _elapsedTime;

    private float _timeToRandomAct;

    /// <summary>
    /// Seconds left of the lock that follows a random act; it is set to 5 when an act starts.
    /// </summary>
    private float _randomActRemaining;

    public ConversationParticipant(Transform transform, string bindName)
    {
        BindName = bindName;
        Transform = transform;
        InstanceID = transform.GetInstanceID();
    }

    public Transform Transform { get; private set; }

    public string BindName { get; private set; }

    public int InstanceID { get; private set; }

    public Conversation[] PartOfConversations
    {
        get
        {
            // Built once from the set and kept until RegisterConversation or
            // DeregisterConversation nulls it, so repeated reads share one array.
            _conversations = _conversations ?? _partOfConversations.ToArray();
            return _conversations;
        }
    }

    public GameObject GameObject
    {
        get
        {
            if (_gameObject == null)
            {
                _gameObject = Transform.gameObject;
            }
            return _gameObject;
        }
    }

    public Joints Joints
    {
        get
        {
            // Same lazy pattern as the other component properties: the first read calls
            // GetComponent and caches the result. A null result is looked up again on every later
            // read, and Unity's overloaded null check also treats a destroyed component as
            // missing.
            if (_joints == null)
            {
                _joints = Transform.GetComponent<Joints>();
            }
            return _joints;
        }
    }

    public AIHealth AIHealth
    {
        get
        {
            if (_aiHealth == null)
            {
                _aiHealth = Transform.GetComponent<AIHealth>();
            }
            return _aiHealth;
        }
    }

    public AIKnowledge AIKnowledge
    {
        get
        {
            if (_aiKnowledge == null)
            {
                _aiKnowledge = Transform.GetComponent<AIKnowledge>();
            }
            return _aiKnowledge;
        }
    }

    public AgentInit AgentInit
    {
        get
        {
            if (_agentInit == null)
            {
                _agentInit = Transform.GetComponent<AgentInit>();
            }
            return _agentInit;
        }
    }

    public AgentWeaponController AgentWeaponController
    {
        get
        {
            if (_agentWeaponController == null)
            {
                _agentWeaponController = Transform.GetComponent<AgentWeaponController>();
            }
            return _agentWeaponController;
        }
    }

    public AIAnimationController AIAnimationController
    {
        get
        {
            if (_aiAnimationController == null)
            {
                _aiAnimationController = Transform.GetComponent<AIAnimationController>();
            }
            return _aiAnimationController;
        }
    }

    public AILocomotionController AILocomotionController
    {
        get
        {
            if (_aiLocomotionController == null)
            {
                _aiLocomotionController = Transform.GetComponent<AILocomotionController>();
            }
            return _aiLocomotionController;
        }
    }

    public AgentAnimationController AgentAnimationController
    {
        get
        {
            if (_agetAnimationController == null)
            {
                _agetAnimationController = Transform.GetComponent<AgentAnimationController>();
            }
            return _agetAnimationController;
        }
    }

    public AgentLocomotionController AgentLocomotionController
    {
        get
        {
            if (_agentLocomotionController == null)
            {
                _agentLocomotionController = Transform.GetComponent<AgentLocomotionController>();
            }
            return _agentLocomotionController;
        }
    }

    public BehaviourController BehaviourController
    {
        get
        {
            if (_behaviourController == null)
            {
                _behaviourController = Transform.GetComponent<BehaviourController>();
            }
            return _behaviourController;
        }
    }

    public ConversationHeadtracking ConversationHeadTracking
    {
        get
        {
            // Unlike the other lookups, this one returns null instead of calling GetComponent when
            // Transform is null or destroyed.
            if (_conversationHeadTracking == null && Transform != null)
            {
                _conversationHeadTracking = Transform.GetComponent<ConversationHeadtracking>();
            }
            return _conversationHeadTracking;
        }
    }

    public Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                // Prefers the player-side animation controller's animator and falls back to the AI
                // one; it stays null, and is retried on the next read, when neither exists.
                if (AgentAnimationController != null)
                {
                    _animator = AgentAnimationController.animator;
                }
                else if (AIAnimationController != null)
                {
                    _animator = AIAnimationController.animator;
                }
            }
            return _animator;
        }
    }

    public AudioZoneActor AudioZoneActor
    {
        get
        {
            if (_audioZoneActor == null)
            {
                _audioZoneActor = Transform.GetComponent<AudioZoneActor>();
                // A missing actor is created as an AudioZoneMovingActor on the participant's
                // object, so later reads find the cached component.
                if (_audioZoneActor == null)
                {
                    Debug.Log("ADDING MISSING AUDIO ZONE ACTOR ON " + Transform.name);
                    _audioZoneActor = GameObject.AddComponent<AudioZoneMovingActor>();
                }
            }
            return _audioZoneActor;
        }
    }

    public WaypointController WaypointController
    {
        get
        {
            if (_waypointController == null)
            {
                _waypointController = Transform.GetComponent<WaypointController>();
            }
            return _waypointController;
        }
    }

    public CharacterController CharacterController
    {
        get
        {
            if (_characterController == null)
            {
                _characterController = Transform.GetComponent<CharacterController>();
            }
            return _characterController;
        }
    }

    public NavMeshAgent NavMeshAgent
    {
        get
        {
            if (_navMeshAgent == null)
            {
                _navMeshAgent = Transform.GetComponent<NavMeshAgent>();
            }
            return _navMeshAgent;
        }
    }

    public GameObject ModelRoot
    {
        get
        {
            if (_modelRoot == null)
            {
                _modelRoot = Transform.gameObject.GetFirstInHierarchy("Model");
            }
            return _modelRoot;
        }
    }

    public bool IsMoving
    {
        get
        {
            // Uses whichever mover is enabled, NavMeshAgent first. The 0.01 threshold on squared
            // speed means moving faster than 0.1 units per second. Both components must exist,
            // since neither is null-checked.
            if (NavMeshAgent.enabled)
            {
                return NavMeshAgent.velocity.sqrMagnitude > 0.01f;
            }
            else if (CharacterController.enabled)
            {
                return CharacterController.velocity.sqrMagnitude > 0.01f;
            }

            return false;
        }
    }

    public bool IsPlayer
    {
        // The player is recognised only by the bind name "Player".
        get { return BindName == "Player"; }
    }

    public void HideParticipant()
    {
        if (ModelRoot)
        {
            ModelRoot.SetActive(false);
        }
        CharacterController.enabled = false;
    }

    public void ShowParticipant()
    {
        if (ModelRoot)
        {
            ModelRoot.SetActive(true);
        }
        CharacterController.enabled = true;
    }

    public void EnterDialog()
    {
        // Without an animator the call returns before counting, so a later ExitDialog finds
        // nothing to undo.
        if (Animator == null)
        {
            Debug.Log("Animator is null on " + BindName);
            return;
        }

        _enterDialogCount++;

        // Example: two EnterDialog calls leave the count at 2 and fire the trigger once; the first
        // ExitDialog then only decrements.
        if (_enterDialogCount > 1)
        {
            return;
        }

        Animator.SetTrigger("EnterDialog");

        if (CharacterController != null)
        {
            CharacterController.enabled = true;
        }
    }

    public void ExitDialog()
    {
        // Extra exits are ignored so the count never drops below zero.
        if (_enterDialogCount == 0)
            return;

        _enterDialogCount--;

        if (_enterDialogCount > 0)
        {
            return;
        }

        // Failures in the animation controllers are logged and swallowed so that emotion reset,
        // head tracking and weapon restoration below still run.
        try
        {
            if (BehaviourController != null)
            {
                BehaviourController.isPlayingDialogAnimation = false;
            }
            if (isNavMeshAgentDisabledInAttitude)
            {
                NavMeshAgent.enabled = true;
                isNavMeshAgentDisabledInAttitude = false;
            }

            SwitchTalkAnimation(false);
            if (IsPlayer)
            {
                AgentAnimationController.ExitDialog();
            }
            else
            {
                AIAnimationController.ExitDialog();
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to exit dialog on " + Transform.name);
            Debug.LogError(ex);
        }

        SetEmotion(ConversationAnimationsHandler.Emotion.Neutral);
        // Clearing the attitude makes IsIdle false, and the next SetAttitude then starts without a
        // transition.
        _previousAttitudeIndex = -1;

        ConversationHeadTracking.FinishHeadTracking();

        // Undoes the weapon change SetAttitude recorded: a forced holster is unholstered, and a
        // forced draw is holstered.
        if (forcedHolster)
        {
            forcedHolster = false;
            _agentWeaponController.OnUnholster();
            AgentAnimationController.StartUnholster();
        }

        else if (forcedUnholster)
        {
            forcedUnholster = false;
            _agentWeaponController.OnHolster();
            AgentAnimationController.StartHolster();
        }

        if (AgentWeaponController && AgentWeaponController.currentWeapon)
        {
            _agentWeaponController.OnUnholster();
            AgentAnimationController.StartUnholster();
        }

        // A model hidden by SetAttitude is shown again.
        if (forcedGunInvisible && AgentWeaponController.currentWeapon)
        {
            forcedGunInvisible = false;
            AgentWeaponController.currentWeapon.DisableEnableGunModel(true);
        }
    }

    public void ActivateFaceLayer()
    {
        // The _faceLayerActive guard stops repeated calls from setting the weights again;
        // DeactivateFaceLayer is the inverse.
        if (_faceLayerActive)
        {
            return;
        }

        if (Animator == null)
        {
            return;
        }

        _faceLayerActive = true;
        // The player's face layer is index 3. AI layers depend on gender: female sets 6 and 7,
        // male only 6, and any other gender value sets no weight although the flag stays set.
        if (IsPlayer)
        {
            Animator.SetLayerWeight(3, 1);
        }
        else
        {
            switch (AIAnimationController.gender)
            {
                case AIGender.Female:
                    Animator.SetLayerWeight(6, 1);
                    Animator.SetLayerWeight(7, 1);
                    break;
                case AIGender.Male:
                    Animator.SetLayerWeight(6, 1);
                    break;
            }
        }
    }

    public void DeactivateFaceLayer()
    {
        if (!_faceLayerActive)
            return;

        // The flag is cleared before the animator check, so a missing animator still lets a later
        // ActivateFaceLayer run.
        _faceLayerActive = false;
        if (Animator == null)
        {
            return;
        }

        if (IsPlayer)
        {
            Animator.SetLayerWeight(3, 0);
        }
        else
        {
            switch (AIAnimationController.gender)
            {
                case AIGender.Female:
                    Animator.SetLayerWeight(6, 0);
                    Animator.SetLayerWeight(7, 0);
                    break;
                case AIGender.Male:
                    Animator.SetLayerWeight(6, 0);
                    break;
            }
        }
    }

    public void SwitchTalkAnimation(bool isTalking)
    {
        if (Animator == null)
        {
            return;
        }

        // Talking turns the face layer on; stopping talking leaves it on until DeactivateFaceLayer
        // runs.
        if (!_faceLayerActive && isTalking)
        {
            ActivateFaceLayer();
        }

        Animator.SetBool("Dialog_IsSpeaker", isTalking);
    }

    public void SetAttitude(ConversationAnimationsHandler.Attitude attitude, bool sync = true)
    {
        // Marks the behaviour controller as busy with a dialog animation; ExitDialog clears this.
        if (BehaviourController)
        {
            BehaviourController.isPlayingDialogAnimation = true;
        }

        // The navmesh agent is disabled only when the character is not moving through its
        // locomotion controller, and the flag records this for ExitDialog.
        if (AgentLocomotionController)
        {
            if (NavMeshAgent.enabled && !_agentLocomotionController.IsDialogNavmeshMoving)
            {
                NavMeshAgent.enabled = false;
                isNavMeshAgentDisabledInAttitude = true;
            }
        }
        else if (AILocomotionController)
        {
            if (NavMeshAgent.enabled && !_aiLocomotionController.IsMoving())
            {
                NavMeshAgent.enabled = false;
                isNavMeshAgentDisabledInAttitude = true;
            }
        }

        var attitudeIndex = (int)attitude;
        // Looks up a transition animation between the previous and the requested attitude; with no
        // previous attitude (-1) there is none.
        var info = new AttitudeTransitionInfo(_previousAttitudeIndex, attitudeIndex);

        if (AgentWeaponController != null)
        {
            // Gunpoint requested: any forced holster or hidden model is undone, and if no weapon
            // is current one is drawn and forcedUnholster is set.
            if ((AgentWeaponController.currentWeapon == null || forcedHolster || forcedGunInvisible) && attitude == ConversationAnimationsHandler.Attitude.Gunpoint)
            {
                if (forcedHolster)
                {
                    forcedHolster = false;
                }
                if (forcedGunInvisible)
                {
                    forcedGunInvisible = false;
                    AgentWeaponController.currentWeapon.DisableEnableGunModel(true);
                }
                if (AgentWeaponController.currentWeapon == null)
                {
                    forcedUnholster = true;
                    AgentWeaponController.OnUnholster();
                }

            }
            else if (attitude != ConversationAnimationsHandler.Attitude.Gunpoint && info.FromState != ConversationAnimationsHandler.Attitude.Gunpoint && AgentWeaponController.currentWeapon != null && Inventory.instance.holster == null)
            {
                // Non-gunpoint attitude reached from a non-gunpoint one while a weapon is out and
                // Inventory.instance.holster is null: the weapon is holstered and forcedHolster is
                // set. Leaving Gunpoint for another attitude changes no weapon state.
                forcedUnholster = false;
                AgentWeaponController.OnHolster();
                forcedHolster = true;
            }
            else if (attitude != ConversationAnimationsHandler.Attitude.Gunpoint && info.FromState != ConversationAnimationsHandler.Attitude.Gunpoint && AgentWeaponController.currentWeapon != null && Inventory.instance.holster != null)
            {
                // Same case, but with Inventory.instance.holster set: the weapon stays current and
                // only its model is hidden.
                forcedGunInvisible = true;
                AgentWeaponController.currentWeapon.DisableEnableGunModel(false);
            }
        }

        // A found transition is passed with its index and a reversed flag of 1 or 0; otherwise the
        // attitude is set directly. Example: a previous index of -1 gives TransitionIndex -1, so
        // the first attitude of a dialog never plays a transition.
        if (info.TransitionIndex != -1)
        {
            var isReversed = info.IsReversed ? 1 : 0;
            
            if (IsPlayer)
            {
                AgentAnimationController.SyncAttitude(true, attitudeIndex, isReversed, info.TransitionIndex);
            }
            else
            {
                AIAnimationController.SyncAttitude(true, attitudeIndex, isReversed, info.TransitionIndex);
            }
        }
        else
        {

            if (IsPlayer)
            {
                AgentAnimationController.SyncAttitude(false, attitudeIndex);
            }
            else
            {
                AIAnimationController.SyncAttitude(false, attitudeIndex);
            }

           
        }

        // Stored after syncing so the next call transitions from this attitude.
        _previousAttitudeIndex = attitudeIndex;
    }

    public void SetEmotion(ConversationAnimationsHandler.Emotion emotion)
    {
        // The emotion's enum value is scaled by a tenth for the DialogEmotions float; an enum
        // value of 3 becomes 0.3.
        var emotionIndex = (float)emotion;
        var emotionParamIndex = emotionIndex / 10;
        Animator.SetFloat("DialogEmotions", emotionParamIndex);
    }

    public void SetExpression(ConversationAnimationsHandler.Expression expression)
    {
        // The expression type is set before the trigger fires, so the trigger sees the new type.
        Animator.SetInteger("DialogExpressionType", (int)expression);
        Animator.SetTrigger("StartExpression");
    }

    public void SetGesture(ConversationAnimationsHandler.Gesture gesture)
    {
        if (BehaviourController != null)
        {
            BehaviourController.isPlayingDialogAnimation = true;
        }

        // Takedown and shoot gestures also give the gesture and its start time to the takedown
        // target's AI controller and to this participant's agent controller.
        // ConversationHandler.instance.TakeDownTargetParticipant must be set for these gestures,
        // since it is not null-checked.
        if (gesture == ConversationAnimationsHandler.Gesture.NeutralTakedownNonlethal ||
            gesture == ConversationAnimationsHandler.Gesture.NeutralTakedownLethal ||
            gesture == ConversationAnimationsHandler.Gesture.GunpointShoot)
        {
            if (ConversationHandler.instance.TakeDownTargetParticipant.AIAnimationController != null)
            {
                ConversationHandler.instance.TakeDownTargetParticipant.AIAnimationController.CheckEventFallBack(gesture);
                ConversationHandler.instance.TakeDownTargetParticipant.AIAnimationController.StartedGestureTime = Time.time;
            }

            if (AgentAnimationController != null)
            {
                AgentAnimationController.CheckEventFallBack(gesture);
                AgentAnimationController.StartedGestureTime = Time.time;
            }
        }

        Animator.SetInteger("DialogGestureType", (int)gesture);
        Animator.SetTrigger("StartGesture");

        // Hack for MexicoEndKatya.
        if (gesture == ConversationAnimationsHandler.Gesture.MexicoEndKatya)
        {
            AgentAnimationController.DisableCharacterController();
        }
    }

    public void FaceDirection(int rotationAngle)
    {
        // Angle from the current forward to the absolute yaw rotationAngle; for example, facing
        // yaw 30 with rotationAngle 90 gives an angle of magnitude 60.
        var angle = Transform.forward.SignedAngle( (Quaternion.Euler(0, rotationAngle, 0) * Vector3.forward));
        Debug.Log("rotation: " + angle);
        Debug.Log("rotation: " + rotationAngle);



        // The player turns by the relative angle, while the AI receives the absolute
        // rotationAngle.
        if (IsPlayer)
        {
            AgentAnimationController.TurnOnTheSpot(angle);
        }
        else
        {
            Debug.Log("Calling turn on the spot on AIAnimationController with angle: " + angle);
            AIAnimationController.TurnTowardsAngleInDialog(rotationAngle);
        }
    }

    public void FaceCharacter(ConversationParticipant targetParticipant)
    {
        // Direction to the target from the full 3D offset, normalized; the player turns by its
        // angle from the current forward.
        var targetDir = (targetParticipant.Transform.position - Transform.position).normalized;
        var angle = Transform.forward.SignedAngle(targetDir);
        
        if (IsPlayer)
        {
            AgentAnimationController.TurnOnTheSpot(angle);
        }
        else
        {
            // AI animations are in the wrong space.
            angle = Vector3.forward.SignedAngle(targetDir);
            AIAnimationController.TurnTowardsAngleInDialog(angle);
        }
    }

    public TimingWindow RandomActTimingWindow
    {
        get
        {
            if (_timingWindow == null)
            {
                // Created on first use and kept for the participant's lifetime.
                _timingWindow = new TimingWindow();
            }
            return _timingWindow;
        }
    }

    private int GetNextRandomActIndex()
    {
        if (_randomActs.Length == 1)
        {
            return _randomActs[0];
        }

        // The int overload of Range excludes its max, so it picks from 0 to Length-2, and the bump
        // past _lastRandomAct skips the last act. Example with two acts: Range(0,1) is always 0.
        // After act 0 it bumps to 1, and after act 1 it stays 0, so the acts alternate.
        if (_lastRandomAct >= 0)
        {
            var min = 0;
            var max = _randomActs.Length - 1;
            var randomIndex = UnityEngine.Random.Range(min, max);
            if (randomIndex >= _lastRandomAct)
            {
                // randomIndex needs to be different than _lastRandomAct.
                // To do that, increment to the next value, wrapping if necessary.
                randomIndex = (randomIndex + 1) % _randomActs.Length;
            }
            _lastRandomAct = randomIndex; 
        }
        else
        {
            // first time, _lastRandomAct is not defined.
            _lastRandomAct = UnityEngine.Random.Range(0, _randomActs.Length);
        }

        return _lastRandomAct;
    }

    public void UpdateRandomAct(float deltaTime)
    {
        // While a previous act's 5-second lock is running, the call only counts it down; the call
        // that reaches zero carries on.
        if (_randomActRemaining > 0)
        {
            _randomActRemaining -= deltaTime;
            if (_randomActRemaining > 0)
            {
                return;
            }
        }

        // Acts play only when the timing window is open, the last attitude is neutral-like and the
        // character is still.
        if (!RandomActTimingWindow.IsAvailable || !IsIdle || IsMoving)
        {
            return;
        }

        // At least 5 seconds of the window must remain, the same length as the act lock.
        if (RandomActTimingWindow.AvailableTimeRemaining < 5f)
        {
            return;
        }

        // The first eligible call draws a wait between _minTime and _maxTime, which is 0.1 to 1
        // second.
        if (_timeToRandomAct <= 0)
        {
            ResetRandomActCounter();
        }

        // Elapsed time accumulates only on eligible calls. Once it exceeds the wait, a new wait is
        // drawn, the 5-second lock starts and the next act plays.
        _elapsedTime += deltaTime;
        if (_elapsedTime > _timeToRandomAct)
        {
            ResetRandomActCounter();
            _randomActRemaining = 5f;
            PlayAct(GetNextRandomActIndex());
        }
    }

    public void ResetRandomActCounter()
    {
        _timeToRandomAct = UnityEngine.Random.Range(_minTime, _maxTime);
        _elapsedTime = 0f;
    }

    public void PlayAct(int act)
    {
        // The act is written to a float parameter before the trigger fires.
        Animator.SetFloat("RandomDialogAct", act);
        Animator.SetTrigger("StartDialogRandomAct");
    }

    public bool IsIdle
    {
        get
        {
            // No attitude set yet, or an attitude cleared by ExitDialog, counts as not idle.
            if (_previousAttitudeIndex == -1)
            {
                return false;
            }

            var attitude = (ConversationAnimationsHandler.Attitude)_previousAttitudeIndex;
            return IsNeutral(attitude);
        }
    }

    public static bool IsNeutral(ConversationAnimationsHandler.Attitude attitude)
    {
        // The neutral, guarded and interested attitudes and their Alt variants count as idle.
        return attitude == ConversationAnimationsHandler.Attitude.Neutral ||
               attitude == ConversationAnimationsHandler.Attitude.NeutralAlt ||
               attitude == ConversationAnimationsHandler.Attitude.Guarded ||
               attitude == ConversationAnimationsHandler.Attitude.GuardedAlt ||
               attitude == ConversationAnimationsHandler.Attitude.Interested ||
               attitude == ConversationAnimationsHandler.Attitude.InterestedAlt;
    }

    public void RegisterConversation(Conversation conversation)
    {
        // Nulling the cached array forces PartOfConversations to rebuild from the set; the HashSet
        // ignores duplicate registrations.
        _conversations = null;
        _partOfConversations.Add(conversation);
    }

    public void DeregisterConversation(Conversation conversation)
    {
        _conversations = null;
        _partOfConversations.Remove(conversation);
    }

    public void Despawn()
    {
        // Order: the AI is despawned, the bind name is freed, every registered conversation is
        // reloaded, and then OnDespawn listeners are told.
        AICoordinator.instance.DespawnAI(GameObject);
        ConversationBindNames.DeregisterBindName(BindName);

        //for all the conversation this participant is part of
        foreach (var conv in PartOfConversations)
        {
            conv.ForceParticipantReload();
        }

        if (OnDespawn != null)
        {
            OnDespawn(this);
        }
    }

    /// <summary>
    /// Invoked at the end of Despawn with this participant; Kill and Knockout do not raise it.
    /// </summary>
    public Action<ConversationParticipant> OnDespawn;

    public void Kill(IncapacitationType incapacitationType, Vector3 direction)
    {
        AIHealth.ShotInDialog(incapacitationType, direction);
        // Unlike Despawn, this leaves the character in the scene and only frees the bind name and
        // reloads conversations.
        DeregisterParticipant();
    }

    public void Knockout(IncapacitationType incapacitationType, Vector3 direction)
    {
        AIHealth.KnockedOutInDialogue(incapacitationType, direction);
        DeregisterParticipant();
    }

    private void DeregisterParticipant()
    {
        ConversationBindNames.DeregisterBindName(BindName);

        foreach (var conv in PartOfConversations)
        {
            conv.ForceParticipantReload();
        }
    }

    #region Nested Classes

    /// <summary>
    /// Finds which AttitudeTransition animation links two attitude indices and whether it plays
    /// backwards.
    /// </summary>
    private class AttitudeTransitionInfo
    {
        public AttitudeTransitionInfo(int fromStateIndex, int toStateIndex)
        {
            TransitionIndex = -1;
            IsReversed = false;

            FromStateIndex = fromStateIndex;
            ToStateIndex = toStateIndex;

            // An index of -1 on either side leaves TransitionIndex at -1 and IsReversed false.
            if (fromStateIndex == -1 || toStateIndex == -1)
            {
                return;
            }

            // Scans every AttitudeTransition value present in TransitionInfoMap and takes the
            // first one whose two states are both among the from and to attitudes.
            foreach (ConversationAnimationsHandler.AttitudeTransition transitionState in Enum.GetValues(typeof(ConversationAnimationsHandler.AttitudeTransition)))
            {
                if (!ConversationAnimationsHandler.TransitionInfoMap.ContainsKey(transitionState))
                {
                    continue;
                }

                var states = ConversationAnimationsHandler.TransitionInfoMap[transitionState];
                var stateA = states[0];
                var stateB = states[1];

                // Is this the right animation? Needs to be between these two states.
                if (IsAnyThisAttitude(stateB) && IsAnyThisAttitude(stateA))
                {
                    TransitionIndex = (int)transitionState;
                    // Reversed when the map lists the from attitude second; for example, an entry
                    // of Neutral then Guarded, used from Guarded to Neutral, gives IsReversed
                    // true.
                    IsReversed = stateB == FromState;
                    break;
                }
            }
        }

        public int FromStateIndex { get; private set; }
        public int ToStateIndex { get; private set; }

        public ConversationAnimationsHandler.Attitude FromState
        {
            get { return (ConversationAnimationsHandler.Attitude)FromStateIndex; }
        }

        public ConversationAnimationsHandler.Attitude ToState
        {
            get { return (ConversationAnimationsHandler.Attitude)ToStateIndex; }
        }

        public int TransitionIndex { get; private set; }
        public bool IsReversed { get; private set; }

        private bool IsAnyThisAttitude(ConversationAnimationsHandler.Attitude compareTo)
        {
            return FromState == compareTo || ToState == compareTo;
        }
    }

    #endregion
}
