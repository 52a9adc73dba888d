/*
 * Runs a networked security camera: a sweep between two yaw limits, a player-awareness meter that
 * rises while the local avatar is in view, and a state machine (Active, Scanning, Alarm,
 * Destroyed, Disabled). State changes go out by Photon RPC, so every client applies the same light
 * colours, noise and alarm effects. In the automatic branch of Update, awareness is raised or
 * decayed first and fed to the Detectometer. HandleCameraStateMachine then turns awareness
 * thresholds into state requests through SetNewCameraState, and the sweep runs last; manual mode
 * instead turns the camera from the rotate flags. All motion is applied to the parent transform,
 * whose rotation the owner streams while other clients smooth toward it. Awake and FirstStart
 * cache the parent, the initial pose and the avatar controllers that later code reads without
 * checks, and saved state is replayed through the state RPC on load.
 */
using Analytics;
using Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Attached to the camera head; everything that moves works on its parent transform, while this
/// transform's forward and local rotation define the view direction and the offset used when aiming
/// at the player.
/// </summary>
public class SecurityCamInteractable : InteractableObject, IDestroyable, ISpyTaggable
{
    /// <summary>
    /// Raised on every client at the end of SwitchSecurityCameraStateNetwork, after the per-state
    /// effects, with the state just applied.
    /// </summary>
    public event CameraStateSwitchHandler CameraStateSwitched;
    /// <summary>
    /// Raised at the start of every UpdateManualRotation call, whether or not any rotate flag is
    /// set or this client owns the camera.
    /// </summary>
    public event RotationManuallyUpdatedHandler RotationManuallyUpdated;

    /// <summary>
    /// Seconds for awareness to go from 0 to 1 when the player is seen standing still;
    /// UpdatePlayerAwareness divides it by the action factor, so faster movement shortens it.
    /// </summary>
    public const float alarmTriggerTime = 6.0f;
    /// <summary>
    /// Manual pitch limit in degrees either side of level; UpdateManualRotation adds a 10 degree
    /// margin on one side of each test.
    /// </summary>
    const int rotationLimit = 45;
    /// <summary>
    /// Degrees per second for both manual pitch and manual yaw.
    /// </summary>
    const float manualRotationSpeed = 60f;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the lerp factor that non-owning clients use to chase
    /// the streamed pose; at 60 fps it closes about 8% of the gap per frame.
    /// </summary>
    const float SmoothingDelay = 5f;
    /// <summary>
    /// Only read by amountPerDelta, which pins mDuration to it.
    /// </summary>
    public const float durationCooldown = 20.0f;
    /// <summary>
    /// Seconds from ApplyCooldown until Update ends the cooldown and shows the light beam again.
    /// </summary>
    public const float durationCooldownAfterDisabled = 30.0f;
    /// <summary>
    /// Awareness lost per second once awarenessResetTimer has run out; at 1.0 a full meter drains
    /// in one second.
    /// </summary>
    private const float IncreaseCooldownFactor = 1.0f;
    public enum RotationAxis
    {
        X,
        Y
    };

    public GameObject brokenCameraModel;
    public SecurityCamStates previousState;

    /// <summary>
    /// Member names serve as keys in save data because SaveData and LoadData call ToString on them,
    /// so renaming a member makes existing saves unreadable for that field.
    /// </summary>
    private enum SavedCameraIOData
	{
		previousState,
		cameraDirection,
		cameraCurrentRotationState,
		cameraState,
		securityCamMode,
		partialAngle,
		currentTime,
		getNewCheckTime,
        rotationAxis,
        angle
	}

    /// <summary>
    /// BlinkingLightBeam draws an integer from 1 to 99 and blinks when it is below this, so 3 gives
    /// 2 chances in 99 per call.
    /// </summary>
    private int failureProbability = 3;
    /// <summary>
    /// Mean seconds the beam stays off during one blink; downtimeVariation is capped at this so the
    /// drawn time never goes negative.
    /// </summary>
    private float averageDowntime = 0.2f;
    private float downtimeVariation = 0.1f;
    /// <summary>
    /// Downtime chosen for the current blink; currentDowntime counts up to it and is then reset.
    /// </summary>
    private float targetDowntime;
    private float currentDowntime;

    public enum SecurityCamMode
    {
        Auto,
        Manual,
    }
    enum CameraDirection
    {
        Right,
        Left,
    }
    enum CameraRotationState
    {
        Rotate,
        InitialState,
    }
    public delegate void CameraStateSwitchHandler(SecurityCamStates newState);
    public delegate void RotationManuallyUpdatedHandler();
    public enum SecurityCamStates
    {
        Active,
        Scanning,
        Alarm,
        Destroyed,
        Disabled
    }

    /// <summary>
    /// Besides Awake and LoadData, only SwitchSecurityCameraStateNetwork writes it, so use
    /// SetNewCameraState to change it on all clients at once.
    /// </summary>
    public SecurityCamStates cameraState = SecurityCamStates.Active;
    /// <summary>
    /// Held-input flags read by UpdateManualRotation; a flag and its opposite set together cancel
    /// out.
    /// </summary>
    public bool rotateLeft;
    public bool rotateRight;
    public bool rotateUp;
    public bool rotateDown;
    /// <summary>
    /// Meter from 0 to 1, clamped on each UpdatePlayerAwareness call; reaching 1 while Scanning
    /// raises the alarm, and falling to 0 steps the state back down.
    /// </summary>
    public float playerAwareness = 0;
    /// <summary>
    /// Seconds of grace after the player leaves view before awareness starts to drain; set back to
    /// 5 on each frame the player is seen.
    /// </summary>
    public float awarenessResetTimer = 0;
    /// <summary>
    /// Full sweep width as set in the inspector; Awake halves it, so afterwards it holds the swing
    /// on either side of the centre, for example 90 becomes 45.
    /// </summary>
    public int rotationAngle = 90;
    /// <summary>
    /// When set, HandleCameraRotation never reverses and keeps turning in the current direction.
    /// </summary>
    public bool isOnlyOneDirection = false;
    /// <summary>
    /// Y sweeps about the local up axis, X about the local right axis.
    /// </summary>
    public RotationAxis rotationAxis;

    /// <summary>
    /// Eye point for SeesPlayer's distance check and occlusion ray; Awake replaces it with a direct
    /// child of that name when one exists.
    /// </summary>
    public Transform hackerCameraPosition;
    /// <summary>
    /// Full cone angle in degrees; SeesPlayer accepts targets within half of it from forward.
    /// </summary>
    public float FOVAngle = 90.0f;
    public ParticleSystem cameraBrokenParticle;
    public Light cameraLight;
    public GameObject lightBeam;
    [Tooltip("Can this camera see the player and trigger an alarm?")]
    public bool CanDetectPlayer = true;
    public void SetCanDetectPlayer(bool canDetect)
    {
        CanDetectPlayer = canDetect;
        SetLightbeamActive(canDetect);
    }
    public string cameraLocation = string.Empty;
    public string camName = string.Empty;

    /// <summary>
    /// Invoked with this camera from the Destroyed branch of the state RPC, so it fires on every
    /// client that applies that state, including when a save is loaded.
    /// </summary>
    public Action<IDestroyable> OnDestroyed { get; set; }

    Renderer lightBeamRenderer;

    /// <summary>
    /// InitialState means the camera is swinging back to its sweep start; Rotate means it is
    /// sweeping. Entering Active resets this to InitialState.
    /// </summary>
    CameraRotationState cameraCurrentRotationState = CameraRotationState.InitialState;
    /// <summary>
    /// Sweep direction; Left turns by negative rotationSpeed.
    /// </summary>
    CameraDirection _cameraDirection;

    public float rotationSpeed = 5.0f;
    public int viewDistance = 30;
    /// <summary>
    /// Auto lets the MC run the sweep and the awareness logic in Update; Manual hands rotation to
    /// the rotate flags. The ToggleManualCamera RPC sets it on all clients.
    /// </summary>
    public SecurityCamMode cameraMode { get; set; }
    private float partialAngle;

    /// <summary>
    /// Fetched lazily in Update from the local avatar; HandleCameraStateMachine and SeesPlayer read
    /// the head position from it.
    /// </summary>
    Joints playerJoints;
    /// <summary>
    /// Beam colours; the alpha goes to the beam material, while the spot light always gets
    /// lightAlpha instead.
    /// </summary>
    Color colorActive = new Color(1, 1, 1, .25f);
    Color colorManual = new Color(.28f, 1, .8f, .25f);
    Color colorScanning = new Color(.93f, .85f, .36f, .5f);
    Color colorAlarm = new Color(.88f, .24f, .18f, .5f);
    private float lightAlpha = 1f;

    Quaternion initialRotation;
    float mAmountPerDelta = 1000f;
    /// <summary>
    /// The first read finds mDuration (0) far from durationCooldown (20), so it sets mDuration and
    /// replaces the 1000 default with 50/1000 = 0.05; every later read returns 0.05 unchanged.
    /// </summary>
    public float amountPerDelta
    {
        get
        {
            if (Mathf.Abs(mDuration - durationCooldown) > 0.01f)
            {
                mDuration = durationCooldown;
                mAmountPerDelta = Mathf.Abs(50f / 1000f);
            }
            return mAmountPerDelta;
        }
    }
    float mDuration;

    /// <summary>
    /// Target pose that non-owners smooth toward in Update, while the owner keeps it equal to its
    /// current pose. Only the rotation is refreshed from the network stream and from
    /// SyncDefaultCameraRotation.
    /// </summary>
    Vector3 correctPos;
    Quaternion correctRot;

    /// <summary>
    /// Set on the first Alarm frame so the spotted footprint and the analytics count are recorded
    /// once per alarm; cleared when the alarm falls back to Scanning.
    /// </summary>
    private bool spottedPlayerState;

    protected override void Awake()
	{
        base.Awake();
        // Converts the full sweep width into the half-width used by every later angle test.
        rotationAngle = rotationAngle / 2;

        // Later lines dereference the parent without a check, so the camera head needs a parent
        // object.
        parentTransform = transform.parent;

	    if (lightBeam != null)
	    {
	        lightBeamRenderer = lightBeam.GetComponent<Renderer>();
        }

        if (!CanDetectPlayer)
	    {
	        SetLightbeamActive(false);
	    }
	    type = InteractableObjectType.SecurityCamera;
	    cameraState = SecurityCamStates.Active;

		previousState = SecurityCamStates.Active;

        // Iterating a Transform walks only its direct children, so the eye point must be an
        // immediate child named HackerCameraPosition.
        foreach (Transform child in GetComponentInChildren<Transform>())
        {
            if (child.gameObject.name == "HackerCameraPosition")
            {
                hackerCameraPosition = child;
                break;
            }
        }
        // Captured before the yaw offset below, so initialForwardVector and initialRotation
        // describe the centre of the sweep that HandleCameraRotation and RestartCameraMovement
        // measure from.
        initialForwardVector = parentTransform.forward;
        initialRotation = parentTransform.rotation;
        // Starts the camera at the edge of its sweep: centre yaw plus the half-width, with pitch
        // and roll cleared; for example a centre yaw of 10 with a 90 sweep gives 55.
        parentTransform.rotation = Quaternion.Euler(0, parentTransform.rotation.eulerAngles.y + rotationAngle, 0);

		detectometer = new Detectometer(transform, true);
        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        // Highlightable objects are passed only when the array has entries, otherwise null.
        spyTagHelper.InitHelper(this, controlMapIconScale, spyTagHighlightableObjects.Length > 0 ? spyTagHighlightableObjects : null);
    }
    private AgentCoverController agentCoverController;
    private AgentAnimationController agentAnimationController;
    private AgentLocomotionController agentLocomotionController;

    
	void Start () 
	{
        if (cameraState != SecurityCamStates.Destroyed)
		{
			// The broken model stays visible only when the state is already Destroyed at this
			// point.
			brokenCameraModel.SetActive(false);
		}
        // Seeds the smoothing targets with the starting pose so non-owners don't drift toward the
        // origin before the first network update.
        correctPos = parentTransform.position;
        correctRot = parentTransform.rotation;

        if (!string.IsNullOrEmpty(eventTag))
        {
            // Links the camera to the alarm found by its eventTag; both TriggerEvent calls require
            // this link to be set. Every alarm sharing the tag gets a back reference to this
            // camera.
            alarmInteractable = (AlarmInteractable)MiscUtils.GetFirstInteractableObjectByTag(eventTag);

            List<InteractableObject> relatedAlarmList = MiscUtils.GetInteractableObjectByTagName(eventTag);
            for (int i = 0; i < relatedAlarmList.Count; i++)
            {
                (relatedAlarmList[i] as AlarmInteractable).relatedIOCamera = this;
            }
        }
        // Checks once per second from the first frame, so the feed-time stat is bumped once per
        // second that the camera spends Disabled on the MC.
        InvokeRepeating("CheckCameraFeedTime", 0f, 1f);
	}

    private void CheckCameraFeedTime()
    {
        if (cameraState == SecurityCamStates.Disabled && GameInfo.gameRole == GameRole.MC)
        {
            SteamStatsAndAchievements steamAchievements = GameAchievements.SteamAchievements();
            if (steamAchievements)
            {
                steamAchievements.IncreaseCameraFeedTimeStat();
            }
        }
    }

    /// <summary>
    /// Caches the local avatar's controllers that UpdatePlayerAwareness and SeesPlayer read, so it
    /// must run before Update reaches those; the sweep then begins leftward.
    /// </summary>
    public override void FirstStart()
    {
        _cameraDirection = CameraDirection.Left;
        agentCoverController = GameInfoHelper.GetMyAvatar().GetComponent<AgentCoverController>();
        agentAnimationController = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
        agentLocomotionController = GameInfoHelper.GetMyAvatar().GetComponent<AgentLocomotionController>();
    }

    public override void InitAfterLoading()
    {

    }

    /// <summary>
    /// On the master client only, a Disabled camera is reset to Active for everyone; otherwise the
    /// current state is replayed to the newcomer alone. Mode and sweep pose follow, so the new
    /// client starts in step.
    /// </summary>
    protected override void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        base.OnPhotonPlayerConnected(player);
        if (PhotonNetwork.isMasterClient)
        {
            // If the camera is disabled, we reset it to active
            if (cameraState == SecurityCamStates.Disabled)
            {
                SetNewCameraState(SecurityCamStates.Active);
            }
            // Otherwise, we just send the rpc to apply the current state to the new player
            else
            {
                photonView.RPC("SwitchSecurityCameraStateNetwork", player, (int)cameraState);
            }

            // Sync default camera mode
            photonView.RPC("ToggleManualCamera", player, cameraMode == SecurityCamMode.Manual);
            // Lands in correctRot, so the new client smooths toward the master's pose rather than
            // snapping to it.
            photonView.RPC("SyncDefaultCameraRotation", player, parentTransform.rotation);
        }
    }

    /// <summary>
    /// Empty here; TriggerAction still calls it locally and buffers it for other clients.
    /// </summary>
    [RPC]
    public override void Action(int aiViewID = InteractableObject.INVALID_ID_ACTION)
    {
    }

    [RPC]
    void SyncDefaultCameraRotation(Quaternion rotation)
    {
        correctRot = rotation;
    }

    /// <summary>
    /// Runs on every client for each state change, including the sender, and applies the effects of
    /// that state. The field is assigned before the switch, so handlers and the event already see
    /// the new state.
    /// </summary>
    [RPC]
    void SwitchSecurityCameraStateNetwork(int newStateParameter)
    {
        var newState = (SecurityCamStates)newStateParameter;
        cameraState = newState;
        switch (cameraState)
        {
            case SecurityCamStates.Active:
                TVNoiseController.instance.DisableNoise();
                SetLightColor(colorActive);
                // Entering Active turns the beam on through SetLightColor, so a camera that cannot
                // detect has its beam hidden again straight after.
                if (!CanDetectPlayer)
                {
                    SetLightbeamActive(false);
                }
                // Makes the camera swing back to its sweep start before sweeping again, since
                // tracking may have left it pointing anywhere.
                cameraCurrentRotationState = CameraRotationState.InitialState;
                break;
            case SecurityCamStates.Scanning:
                TVNoiseController.instance.DisableNoise();
                SetLightColor(colorScanning);
                break;
            case SecurityCamStates.Alarm:
                TVNoiseController.instance.DisableNoise();
                SetLightColor(colorAlarm);
                // Only the server fires the linked alarm, so it triggers once rather than once per
                // client.
                if (GameInfo.isServer && alarmInteractable != null)
                {
                    TriggerEvent();
                }
                break;
            case SecurityCamStates.Destroyed:
                SetLightbeamActive(false);
                hasBeenDestroyed = true;
                // The broken model takes this head's local rotation, so it matches where the
                // camera was pointing.
                brokenCameraModel.transform.localRotation = transform.localRotation;
                brokenCameraModel.SetActive(true);
                TVNoiseController.instance.EnableNoiseFromInteractable();
                cameraBrokenParticle.Play();

                if (GetComponent<LODGroup>() != null)
                {
                    GetComponent<LODGroup>().enabled = false;
                }
                // Destroying a camera that can detect the player also sets off its alarm, on the
                // server only.
                if (GameInfo.isServer && alarmInteractable != null && CanDetectPlayer)
                {
                    TriggerEvent();
                }
                if (OnDestroyed != null)
                {
                    OnDestroyed(this);
                }
                break;
            case SecurityCamStates.Disabled:
                SetLightColor(colorManual);
                // Analytics for disabling are sent only by the server, bucketed from the awareness
                // at the moment of disabling; a failed conversion is only logged.
                if (GameInfo.isServer)
                {
                    ApproxPercentageValue currentAwarenessPercentage;
                    if (ClandestineAnalytics.FloatToApproxPercentageValue(playerAwareness, out currentAwarenessPercentage))
                    {
                        ClandestineAnalytics.SendOneShotEvent(AnalyticsEvent.CameraDisabled, currentAwarenessPercentage.ToString());
                    }
                    else
                    {
                        Debug.LogError("Failed converting player awarness to ApproxPercentageValue");
                    }
                }
                break;
        }

        if (CameraStateSwitched != null)
        {
            CameraStateSwitched(newState);
        }
    }

    /// <summary>
    /// Requests a state change on every client, this one included; PhotonTargets.All runs it here
    /// at once, so cameraState is updated before this call returns.
    /// </summary>
    public void SetNewCameraState(SecurityCamStates newState)
    {
        photonView.RPC("SwitchSecurityCameraStateNetwork", PhotonTargets.All, (int)newState);
    }

    /// <summary>
    /// Acts only when the input matches how this interactable expects to be used (a tap for tap
    /// interactables, a hold for hold ones), and only while the player is in range and has it
    /// selected.
    /// </summary>
    public override void TriggerAction(bool isHolding = false)
    {
        if ((isHolding == false && hasToHoldButton == false) || (isHolding == true && hasToHoldButton == true))
        {
            if (isPlayerInRange && isSelected)
            {
                Action();
                // Buffered so that clients joining later replay it.
                photonView.RPC("Action", PhotonTargets.OthersBuffered, INVALID_ID_ACTION);
            }
        }
    }
    /// <summary>
    /// Set by ApplyCooldown; while true the detectometer is paused and the beam stays hidden
    /// (unless the camera is Disabled) for durationCooldownAfterDisabled seconds from startTime.
    /// </summary>
    bool isInCooldown = false;
    float startTime;

    void Update()
	{
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }
        // && binds tighter than ||, so this branch runs for an MC in Auto mode, or for anyone in
        // MultiCoop or playing coop alone; otherwise only the colour and manual handling below
        // apply.
        if (GameInfo.gameRole == GameRole.MC && cameraMode == SecurityCamMode.Auto || GameInfo.gameMode == GameMode.MultiCoop || GameInfo.IsOnlyPlayerInCoop)
        {
            // The expiry check runs before IsBlinking, so on the frame the cooldown ends the beam
            // is restored instead of blinking.
            if (isInCooldown && Time.time - startTime > durationCooldownAfterDisabled)
            {
                isInCooldown = false;
                SetLightbeamActive(true);
            }
            else if (isInCooldown)
            {
                // During cooldown a Disabled camera shows the manual colour, which also re-enables
                // the beam; any other state keeps the beam hidden.
                if (cameraState == SecurityCamStates.Disabled)
                    SetLightColor(colorManual);
                else
                    SetLightbeamActive(false);
            }

            // Blinking covers the last blinkingStartTime seconds of the cooldown, for example
            // seconds 25 to 30 of a 30 second cooldown.
            if (IsBlinking())
            {
                BlinkingLightBeam();
            }

            // Retried each frame until the local avatar exists; HandleCameraStateMachine reads it
            // below without a check.
            if (playerJoints == null)
            {
                if (GameInfoHelper.GetMyAvatar() != null)
                {
                    playerJoints = GameInfoHelper.GetMyAvatar().GetComponent<Joints>();
                }
                else
                {
                    Debug.LogWarning("Trying to get current avatar");
                }
            }
            UpdatePlayerAwareness();
            // Paused while the camera cannot act on a detection or a dialog is open; SeesPlayer is
            // still evaluated and passed along.
            bool isDetectometerPaused = cameraState == SecurityCamStates.Destroyed ||
                                        cameraState == SecurityCamStates.Disabled ||
                                        !CanDetectPlayer ||
                                        isInCooldown || ConversationHandler.IsInDialog();
            bool sees = SeesPlayer();
            detectometer.Update(playerAwareness, isDetectometerPaused, sees);

            // Awareness was updated above, so the state machine reacts to this frame's value; the
            // sweep runs after it and only moves the camera in Active or Disabled while in Auto
            // mode.
            HandleCameraStateMachine();

            switch (cameraCurrentRotationState)
            {
                case CameraRotationState.InitialState:
                    RestartCameraMovement();
                    break;
                case CameraRotationState.Rotate:
                    HandleCameraRotation();
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (cameraState == SecurityCamStates.Disabled)
                SetLightColor(colorManual);
            if (GameInfo.gameRole == GameRole.MC && cameraMode == SecurityCamMode.Manual )
            {
                UpdateManualRotation();
            }
        }

        // Non-owners ease toward the last received pose; the owner records its own pose so the
        // targets stay current if ownership changes.
        if (!photonView.isMine)
		{
            parentTransform.position = Vector3.Lerp(parentTransform.position, correctPos, Time.deltaTime * SmoothingDelay);
            parentTransform.rotation = Quaternion.Lerp(parentTransform.rotation, correctRot, Time.deltaTime * SmoothingDelay);
        }
		else
		{
            correctPos = parentTransform.position;
            correctRot = parentTransform.rotation;
        }
       // Roll is cleared every frame, so sweeps, tracking and manual turns never tilt the image
       // sideways.
       parentTransform.rotation = Quaternion.Euler(parentTransform.rotation.eulerAngles.x, parentTransform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// With startTime 100, at time 126 the test is 26 &gt; 30 - 5, so the beam blinks until Update
    /// ends the cooldown after time 130. Cameras that cannot detect never blink.
    /// </summary>
    public bool IsBlinking()
    {
        return isInCooldown && CanDetectPlayer && Time.time - startTime > durationCooldownAfterDisabled - blinkingStartTime;
    }

    /// <summary>
    /// While the player is seen, awareness rises at actionFactor / alarmTriggerTime per second:
    /// standing still fills it in 6 s, crouch-walking (1.5) in 4 s and sprinting (5) in 1.2 s, and
    /// a takedown adds 1 to the factor. When the player is unseen the grace timer must run out
    /// first, then the meter drains at IncreaseCooldownFactor per second.
    /// </summary>
    private void UpdatePlayerAwareness()
    {
        if (CanDetectPlayer && cameraState != SecurityCamStates.Destroyed && cameraState != SecurityCamStates.Disabled && SeesPlayer())
        {
            // Each frame in view restarts the 5 second grace period before decay.
            awarenessResetTimer = 5.0f;
            float speedFactor = 0.0f;
            // Crouching counts as slow whatever the move mode; a moving player in none of the
            // listed modes adds nothing.
            if (agentLocomotionController.IsMoving())
            {
                if (agentLocomotionController.isCrouching)
                {
                    speedFactor = 0.5f;
                }
                else
                {
                    if (agentLocomotionController.IsSprinting())
                    {
                        speedFactor = 4f;
                    }
                    else if (agentLocomotionController.moveMode == PlayerModeMode.Run)
                    {
                        speedFactor = 2f;
                    }
                    else if (agentLocomotionController.moveMode == PlayerModeMode.Walk)
                    {
                        speedFactor = 0.5f;
                    }
                }
            }

            float awarenessFactor = 0.0f;
            if (agentAnimationController.InTakedownState())
            {
                awarenessFactor = 1.0f;
            }


            float actionFactor = (1f + speedFactor + awarenessFactor);
            // 1 / (6 / actionFactor) equals actionFactor / 6, scaled by frame time, so the rate
            // does not depend on frame rate.
            playerAwareness += (1.0f / (alarmTriggerTime / actionFactor)) * Time.deltaTime;
        }
        else if (playerAwareness > 0)
        {
            // The grace timer only counts down while awareness is above zero.
            if (awarenessResetTimer <= 0) {
                playerAwareness -= Time.deltaTime * IncreaseCooldownFactor;
            } else {
                awarenessResetTimer -= Time.deltaTime;
            }
        }
        // Keeps the meter in 0..1, so the >= 1 and <= 0 tests in HandleCameraStateMachine are
        // reached exactly.
        playerAwareness = Mathf.Clamp01(playerAwareness);
    }

    /// <summary>
    /// Turns awareness into state requests: Active becomes Scanning as soon as awareness is above
    /// 0, Scanning becomes Alarm at 1 or Active at 0, and Alarm falls back to Scanning at 0.
    /// Destroyed has no case, so a destroyed camera neither moves nor changes state here.
    /// </summary>
    private void HandleCameraStateMachine()
    {
        // lookRot aims the parent at the avatar's head, with this head's local pitch and yaw
        // subtracted to compensate for its offset on the parent; roll is dropped.
        var direction = (playerJoints.head.position - parentTransform.position);
        var lookRot = Quaternion.LookRotation(direction.normalized);

        var localEuler = transform.localRotation.eulerAngles;
        lookRot = Quaternion.Euler(lookRot.eulerAngles.x - localEuler.x, lookRot.eulerAngles.y - localEuler.y, 0);
        switch (cameraState)
        {
            case SecurityCamStates.Active:
                if (cameraMode == SecurityCamMode.Manual)
                {
                    UpdateManualRotation();
                    SetLightColor(colorManual);
                }
                else
                {
                    RestartCameraMovement();
                }
                // Each request goes through the RPC, which updates cameraState locally at once, so
                // the next frame already runs the new case.
                if (playerAwareness > 0)
                {
                    SetNewCameraState(SecurityCamStates.Scanning);
                }
                break;
            case SecurityCamStates.Disabled:
                if (cameraMode == SecurityCamMode.Manual)
                    UpdateManualRotation();
                else
                    RestartCameraMovement();
                break;
            case SecurityCamStates.Scanning:

                // RotateTowards caps the turn at rotationSpeed degrees per second; at 5, a player
                // 90 degrees off takes 18 seconds to be centred.
                parentTransform.rotation = Quaternion.RotateTowards(parentTransform.rotation, lookRot, Time.deltaTime * rotationSpeed);

                if (playerAwareness >= 1.0f)
                {
                    SetNewCameraState(SecurityCamStates.Alarm);
                }
                if (playerAwareness <= 0)
                {
                    SetNewCameraState(SecurityCamStates.Active);
                }
                break;
            case SecurityCamStates.Alarm:
                if (!spottedPlayerState)
                {
                    FootprintManager.instance.SecCamSpottedPlayer();
                    ClandestineAnalytics.IncrementParameter(AnalyticsParameter.SpottedCount);
                    spottedPlayerState = true;
                }
                parentTransform.rotation = Quaternion.RotateTowards(parentTransform.rotation, lookRot, Time.deltaTime * rotationSpeed);

                if (playerAwareness <= 0)
                {
                    SetNewCameraState(SecurityCamStates.Scanning);
                    spottedPlayerState = false;
                }
                break;
        }
    }

    // Inner camera front face frustum check
    public bool IsPlayerInViewArea()
    {
        // View area frustum check
        if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), GameInfoHelper.GetMyAvatar().collider.bounds) == false)
        {
            return false;
        }


        // Front face check
        var relativePlayerPosition = GameInfoHelper.GetMyAvatar().transform.position - transform.position;

        // The frustum test uses the Camera component on this object against the avatar's collider
        // bounds; the ray then has to hit the Player-tagged collider first, with no distance limit
        // or layer mask, so any collider in between hides the player.
        RaycastHit info;
        return Physics.Raycast(transform.position, relativePlayerPosition, out info) && info.collider.CompareTag("Player");
    }

    /// <summary>
    /// Swings the camera back to the sweep start (centre yaw plus the half-width, at
    /// initialRotation's pitch) at twice rotationSpeed degrees per second. Within 0.01 degrees it
    /// snaps into place, restarts the sweep leftward from angle 0 and switches to Rotate. Does
    /// nothing in Scanning, Alarm, Destroyed or Manual mode.
    /// </summary>
    private void RestartCameraMovement()
    {
        if (!CanRotate())
            return;
        switch (cameraCurrentRotationState)
        {
            case CameraRotationState.InitialState:
            {
                var angleTotake = Quaternion.Angle(parentTransform.rotation, Quaternion.Euler(initialRotation.eulerAngles.x,
                    initialRotation.eulerAngles.y + rotationAngle, 0));
                // Snapping avoids waiting for RotateTowards to cover the last fraction of a
                // degree; angle 0 lets the first Left step run.
                if (angleTotake < 0.01f)
                {
                    parentTransform.rotation = Quaternion.Euler(initialRotation.eulerAngles.x,
                        initialRotation.eulerAngles.y + rotationAngle, 0);
                    angle = 0;
                    _cameraDirection = CameraDirection.Left;
                    SetLightColor(colorActive);
                    cameraCurrentRotationState = CameraRotationState.Rotate;
                }
                else
                {
                    parentTransform.rotation = Quaternion.RotateTowards(parentTransform.rotation,
                        Quaternion.Euler(initialRotation.eulerAngles.x,
                            initialRotation.eulerAngles.y + rotationAngle, 0), rotationSpeed*2*Time.deltaTime);
                }
                break;
            }
        }
    }

    public override void SendPromptMessage()
    {
        // Shows the camera tag prompt for this object, held or tapped according to
        // hasToHoldButton.
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.CameraTag, hasToHoldButton); 
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject); 
    }

    /// <summary>
    /// Sweep centre direction, captured in Awake before the start offset; HandleCameraRotation
    /// measures angle from it.
    /// </summary>
    Vector3 initialForwardVector;
    /// <summary>
    /// Set in Start from eventTag; when null, state changes never trigger an alarm.
    /// </summary>
    AlarmInteractable alarmInteractable;

    /// <summary>
    /// Signed sweep angle from initialForwardVector, as computed by MiscUtils.SignedAngle; reset to
    /// 0 at each reversal.
    /// </summary>
    private float angle;
    /// <summary>
    /// Sweeps back and forth: Left keeps turning while angle &gt; -rotationAngle and Right while
    /// angle &lt; rotationAngle, flipping direction and zeroing angle at each limit. Zeroing lets
    /// the first step in the new direction run and recompute the angle.
    /// </summary>
    void HandleCameraRotation()
    {
        if (!CanRotate()) return;
        if (cameraCurrentRotationState == CameraRotationState.InitialState)
            return;
        // Transform.Rotate(axis, angle) with no space argument turns in local space, so an X sweep
        // tilts about the camera's own right axis.
        var dir = rotationAxis == RotationAxis.Y ? Vector3.up : Vector3.right;
        switch (_cameraDirection)
        {
            case CameraDirection.Left:
                if (isOnlyOneDirection || angle > -rotationAngle)
                {
                    parentTransform.Rotate(dir, -rotationSpeed * Time.deltaTime);
                    angle = MiscUtils.SignedAngle(initialForwardVector, parentTransform.forward);
                }
                else
                {
                    angle = 0;
                    _cameraDirection = CameraDirection.Right;
                }
                break;
            case CameraDirection.Right:
                if (isOnlyOneDirection || angle < rotationAngle)
                {
                    parentTransform.Rotate(dir, rotationSpeed * Time.deltaTime);
                    angle = MiscUtils.SignedAngle(initialForwardVector, parentTransform.forward);
                }
                else
                {
                    angle = 0;
                    _cameraDirection = CameraDirection.Left;
                }
                break;
        }
        // Eases pitch back toward initialRotation's pitch each frame, keeping the sweep's yaw and
        // roll, with a lerp factor of rotationSpeed * deltaTime.
        parentTransform.rotation = Quaternion.Lerp(parentTransform.rotation, Quaternion.Euler(initialRotation.eulerAngles.x, parentTransform.rotation.eulerAngles.y, parentTransform.rotation.eulerAngles.z), rotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Tracking states are excluded, so the sweep never fights RotateTowards in Scanning or Alarm;
    /// Manual mode leaves rotation to UpdateManualRotation.
    /// </summary>
    private bool CanRotate()
    {
        return (cameraState == SecurityCamStates.Active || cameraState == SecurityCamStates.Disabled) && cameraMode == SecurityCamMode.Auto;
    }

    public void SetRotateLeft(bool rotate)
    {
        rotateLeft = rotate;
    }

    public void SetRotateRight(bool rotate)
    {
        rotateRight = rotate;
    }

    public void SetRotateUp(bool rotate)
    {
        rotateUp = rotate;
    }

    public void SetRotateDown(bool rotate)
    {
        rotateDown = rotate;
    }

    /// <summary>
    /// Only the owning MC in Manual mode turns the camera. Pitch reads eulerAngles.x in 0..360, so
    /// 315 means 45 degrees up. Each limit test has a 10 degree margin on the opposite side: at x =
    /// 50 down is blocked but up is still allowed, so an overshoot can always be undone.
    /// </summary>
    public void UpdateManualRotation()
    {
        if (RotationManuallyUpdated != null)
        {
            RotationManuallyUpdated();
        }
        if (cameraMode == SecurityCamMode.Manual && GameInfo.gameRole == GameRole.MC && photonView.isMine)
        {
            if (rotateUp && !rotateDown)
            {
                if (parentTransform.eulerAngles.x < rotationLimit + 10 || parentTransform.eulerAngles.x > 360 - rotationLimit)
                {
                    parentTransform.Rotate(Vector3.right, -manualRotationSpeed * Time.deltaTime, Space.Self);
                }
            }
            if (rotateDown && !rotateUp)
            {
                if (parentTransform.eulerAngles.x < rotationLimit || parentTransform.eulerAngles.x > 360 - rotationLimit - 10)
                {
                    parentTransform.Rotate(Vector3.right, manualRotationSpeed * Time.deltaTime, Space.Self);
                }
            }
            // Yaw turns about world up, so it stays level whatever the pitch.
            if (rotateLeft && !rotateRight)
            {
                parentTransform.Rotate(Vector3.up, -manualRotationSpeed * Time.deltaTime, Space.World);
            }
            if (rotateRight && !rotateLeft)
            {
                parentTransform.Rotate(Vector3.up, manualRotationSpeed * Time.deltaTime, Space.World);
            }
        }
    }

    /// <summary>
    /// Tests in order and returns false at the first failure: cheat invisibility, a cleared and
    /// harmless player, distance above viewDistance, angle above half the FOV, a camera behind a
    /// player in cover, and finally any blocking collider on the listed layers between eye and
    /// head.
    /// </summary>
    public bool SeesPlayer()
    {
        if (CheatManager.instance.invisibility)
        {
            return false;
        }
		// A player with zone clearance is ignored unless armed, lockpicking or performing a
		// takedown.
		if (SecurityZoneManager.PlayerHasClearance() && !AgentWeaponController.instance.isArmed && !LockPickingHUD.instance.IsVisible && !agentAnimationController.InTakedownState() )
		{
			return false;
		}

        var direction = playerJoints.head.position - hackerCameraPosition.position;
        // The squared comparison avoids a square root: viewDistance 30 allows up to 900.
        if (direction.sqrMagnitude > viewDistance * viewDistance)
        {
            return false;
        }

        // The angle is measured between the eye point's offset and this head's forward, so the FOV
        // follows the head's rotation.
        float angle = Vector3.Angle(direction, transform.forward);
        if (angle > FOVAngle / 2.0f)
        {
            return false;
        }
        RaycastHit hit;
        var mask = MiscUtils.MakeLayerMask(
            "Default",
            "BlockVisibility",
            "Cover",
            "Door",
            "Reflected");
 
        // Additional logic to see behind
        if (agentCoverController.inCover)
        {
            // In cover, the horizontal direction from player to camera is compared with the
            // avatar's back; within 45 degrees the camera counts as behind the player and cannot
            // see them.
            Vector3 directionNoY = new Vector3(direction.x, 0, direction.z);

            Vector3 dirFromCamToPlayer = directionNoY.normalized * -1;

            Vector3 dirCamForward = GameInfoHelper.GetMyAvatar().transform.forward * -1;

            float angleToConsiderBehind = Vector3.Angle(dirFromCamToPlayer, dirCamForward);
            if (angleToConsiderBehind < 45f)
            {
                return false;
            }
        }
        // The ray length is the distance to the head, so colliders beyond the player don't block.
        return !Physics.Raycast(hackerCameraPosition.position, direction.normalized, out hit, direction.magnitude, mask);
    }

    /// <summary>
    /// hasBeenDestroyed is set by the state RPC, which runs locally at once, so a second shot does
    /// not count another break.
    /// </summary>
    public void HasBeenShot()
    {
        if (!hasBeenDestroyed)
        {
            FootprintManager.instance.IncreaseIObjectBroken(GetType());
            SetNewCameraState(SecurityCamStates.Destroyed);
        }
    }

    [RPC]
    public void ToggleManualCamera(bool value)
    {
        cameraMode = value ? SecurityCamMode.Manual : SecurityCamMode.Auto;
    }

    /// <summary>
    /// The owner writes the parent rotation and the others read it into correctRot for Update to
    /// smooth toward; nothing is exchanged before the game starts, and position is never streamed.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }
        if (stream.isWriting)
        {
            stream.SendNext(parentTransform.rotation);
        }
        else
        {
            correctRot = (Quaternion)stream.ReceiveNext();
        }
    }

    #region INTERACTABLE
    public override void TriggerActionFromMC()
    {

    }

    [RPC]
    private void ToggleOwner(int otherId)
    {
        photonView.ownerId = otherId;
    }

    /// <summary>
    /// A Disabled camera goes back to Active on disconnect, and the view's owner id is cleared to
    /// 0.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (cameraState == SecurityCamStates.Disabled)
        {
            SetNewCameraState(SecurityCamStates.Active);
        }
        photonView.ownerId = 0;
    }
    #endregion
    #region Save/Load
    /// <summary>
    /// Writes one key per saved field into a serializer and appends the text to the last io info
    /// entry; LoadData reads the same keys back.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        var builder = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref builder, SavedCameraIOData.previousState.ToString(), previousState);
        SaveSerialization.Append(ref builder, SavedCameraIOData.cameraDirection.ToString(), _cameraDirection);
        SaveSerialization.Append(ref builder, SavedCameraIOData.cameraCurrentRotationState.ToString(), cameraCurrentRotationState);
        SaveSerialization.Append(ref builder, SavedCameraIOData.cameraState.ToString(), cameraState);
        SaveSerialization.Append(ref builder, SavedCameraIOData.securityCamMode.ToString(), cameraMode);
        SaveSerialization.Append(ref builder, SavedCameraIOData.partialAngle.ToString(), partialAngle);
        SaveSerialization.Append(ref builder, SavedCameraIOData.rotationAxis.ToString(), rotationAxis);
        SaveSerialization.Append(ref builder, SavedCameraIOData.angle.ToString(), angle);
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, builder.ToString());
    }
    /// <summary>
    /// Floats are parsed with the invariant culture. The restored state is sent through the state
    /// RPC so visuals, events and alarms are replayed; a saved Disabled state comes back as Active,
    /// as it does on join and disconnect.
    /// </summary>
    public override void LoadData(SaveDictionary infoIO)
	{
        base.LoadData(infoIO);
		previousState = EnumOptimization.Generics.Enum<SecurityCamStates>.Parse(infoIO[SavedCameraIOData.previousState.ToString()], ignoreCase: false, useZeroAllocPath: true);
		_cameraDirection = EnumOptimization.Generics.Enum<CameraDirection>.Parse(infoIO[SavedCameraIOData.cameraDirection.ToString()], ignoreCase: false, useZeroAllocPath: true);
		cameraCurrentRotationState = EnumOptimization.Generics.Enum<CameraRotationState>.Parse(infoIO[SavedCameraIOData.cameraCurrentRotationState.ToString()], ignoreCase: false, useZeroAllocPath: true);
		cameraState = EnumOptimization.Generics.Enum<SecurityCamStates>.Parse(infoIO[SavedCameraIOData.cameraState.ToString()], ignoreCase: false, useZeroAllocPath: true);
		partialAngle = float.Parse(infoIO[SavedCameraIOData.partialAngle.ToString()], System.Globalization.CultureInfo.InvariantCulture);
		rotationAxis = EnumOptimization.Generics.Enum<RotationAxis>.Parse(infoIO[SavedCameraIOData.rotationAxis.ToString()], ignoreCase: false, useZeroAllocPath: true);
		angle = float.Parse(infoIO[SavedCameraIOData.angle.ToString()], System.Globalization.CultureInfo.InvariantCulture);

		if (cameraState == SecurityCamStates.Disabled)
		{
			SetNewCameraState(SecurityCamStates.Active);
		}
		else
		{
			SetNewCameraState(cameraState);
		}
	}
    #endregion
    #region Color

    /// <summary>
    /// Always shows the beam first; the spot light gets the colour at full lightAlpha, while the
    /// beam material keeps the colour's own alpha. Renderer.material gives this renderer its own
    /// material instance.
    /// </summary>
    private void SetLightColor(Color color)
    {
        SetLightbeamActive(true);
        cameraLight.color = new Color(color.r, color.g, color.b, lightAlpha);
        if (lightBeamRenderer != null)
        {
            lightBeamRenderer.material.color = color;
        }
    }

    /// <summary>
    /// Light and beam are toggled together, and only when a beam renderer exists; without one the
    /// light is left as it is.
    /// </summary>
    private void SetLightbeamActive(bool isActive)
    {
        if (lightBeamRenderer != null)
        {
            lightBeamRenderer.enabled = isActive;
            cameraLight.enabled = isActive;
        }       
    }
    #endregion

    public SpyTagHelper SpyTagHelper
    {
        get { return spyTagHelper; }
    }

    /// <summary>
    /// Created in Awake; Update feeds it awareness, pause state and sight each frame.
    /// </summary>
    [HideInInspector]
    public Detectometer detectometer;

    private SpyTagHelper spyTagHelper;

    /// <summary>
    /// Each tag callback forwards to the helper only when SpyTagHelper.AssertHelperExists passes.
    /// </summary>
    public void OnTagHoverStart(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverStart();
        }
    }

    public void OnTagHover(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHover();
        }
    }

    public void OnTagHoverFinished()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverFinished();
        }
    }

    public void OnTagged()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagged(
                () =>
                {
                    // Connects the network view to this camera by the GameObject's tag.
                    NetworkViewLogic.instance.ConnectToCamera(tag);
                }
            );
        }
    }

    /// <summary>
    /// Disabled or destroyed cameras cannot be tagged; no report message is given either way.
    /// </summary>
    public bool CanBeTagged(out string reportMessage)
    {
        reportMessage = null;
        return cameraState != SecurityCamStates.Disabled && cameraState != SecurityCamStates.Destroyed;
    }

    Transform parentTransform;

    /// <summary>
    /// Awareness is zeroed before the state request so that the Active case does not go straight
    /// back to Scanning.
    /// </summary>
    public void ResetPlayerAwareness()
    {
        playerAwareness = 0;
        SetNewCameraState(SecurityCamStates.Active);
    }

    /// <summary>
    /// Starts the timed cooldown that Update ends after durationCooldownAfterDisabled seconds; the
    /// beam is hidden now and blinks during the last blinkingStartTime seconds.
    /// </summary>
    public void ApplyCooldown()
    {
        startTime = Time.time;
        SetLightbeamActive(false);
        isInCooldown = true;
    }

    /// <summary>
    /// Seconds before the end of the cooldown at which blinking starts.
    /// </summary>
    private float blinkingStartTime = 5;
    /// <summary>
    /// While the beam is on, each call may switch it off with a 2 in 99 chance and pick a downtime
    /// of averageDowntime plus or minus downtimeVariation, 0.1 to 0.3 s with the defaults. While it
    /// is off, each call adds Time.fixedDeltaTime and turns the beam back on once the target is
    /// reached. Only the beam renderer flickers; the spot light is left on.
    /// </summary>
    private void BlinkingLightBeam()
    {
        if (lightBeamRenderer == null || !CanDetectPlayer)
        {
            return;
        }

        if (lightBeamRenderer.enabled)
        {
            int failure = UnityEngine.Random.Range(1, 100);
            if (failure < failureProbability)
            {
                lightBeamRenderer.enabled = false;
                if(downtimeVariation > averageDowntime)
                {
                    downtimeVariation = averageDowntime;
                }
                targetDowntime = averageDowntime + UnityEngine.Random.Range(-downtimeVariation, downtimeVariation);
            }
        }
        else
        {
            currentDowntime += Time.fixedDeltaTime;
            if (currentDowntime >= targetDowntime)
            {
                lightBeamRenderer.enabled = true;	
                currentDowntime = 0;
            }
        }
    }
}
