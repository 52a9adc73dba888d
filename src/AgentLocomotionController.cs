/*
 * Photon-networked component that owns the agent's current locomotion state and runs it only on
 * the owning client after the mission has started. Each frame it reads stance and sprint input,
 * picks the state by priority (navmesh, dialog, cover, zoom or throw aiming, then normal),
 * finishes any dialog navmesh move with a final slide, and runs the state. It then smooths
 * direction and speed into iDirection and iSpeed. States communicate through the public direction,
 * speed, isCrouching and moveMode members, and the isCrouching setter resizes the
 * CharacterController capsule. Init must run on the owner before ManageState reaches its zoom
 * check, because zoomController is only set there.
 */
using UnityEngine;

public class AgentLocomotionController : Photon.MonoBehaviour {
	private enum TapKeyState { Up, Down };

	/// <summary>
	/// In seconds: continuous sprinting is capped at 6 seconds, after which recuperation is forced.
	/// </summary>
	private const float maxSprintTime 					= 6;
	/// <summary>
	/// Recuperation lasts half the sprint time, so a full 6-second sprint requires 3 seconds of
	/// recovery.
	/// </summary>
	private const float requiredSprintRecupMultiplier   = 0.5f;
	/// <summary>
	/// The run key must be held this long, 0.25 seconds, before sprinting starts.
	/// </summary>
	private const float transitionTimeIntoSprint 		= 0.25f;
	/// <summary>
	/// A press and release shorter than 0.25 seconds counts as a tap, which toggles between walk
	/// and run.
	/// </summary>
	private const float tappingPeriod 					= 0.25f;

	public const float crouchCCCenterY = 0.61f;
	public const float crouchCCHeight = 1.15f;

	/// <summary>
	/// Written by the active state; its meaning differs per state: a signed angle in degrees for
	/// normal and navmesh movement, ±1 in cover, and a sideways axis value while strafing.
	/// </summary>
	[HideInInspector]
	public float direction;
	[HideInInspector]
	public float speed;

	/// <summary>
	/// Smoothed copies of direction and speed, updated at the end of Update.
	/// </summary>
	[HideInInspector]
	public float iDirection;
	[HideInInspector]
	public float iSpeed;

	protected bool _isCrouching;

	public bool isSprinting;
	public bool isRecuperating;
	public bool sprintDecelerate;
	private float holdingRunKeyFor;
	private float sprintingFor;
	private float sprintRecuperationTime;
	private bool sprintInputStatePrevious;
	private float tapRunKeyTimer;

	/// <summary>
	/// Standing capsule values captured in Awake, so crouching can be undone by restoring them.
	/// </summary>
	protected float standCCCenterY;
	protected float standCCHeight;
	protected CharacterController characterController;
	protected AgentAnimationController animationController;
	protected AgentCoverController coverController;
	protected ZoomController zoomController;
	protected ArrestController arrestController;
	protected NavMeshAgent navMeshAgent;
	protected NavMeshObstacle navMeshObstacle;
	protected PlayerHealth playerHealth;
	protected AgentInit agentInit;

	private TapKeyState tapKeyState;

	/// <summary>
	/// State for a dialog navmesh move: the agent walks by navmesh, then slides and rotates to an
	/// exact pose.
	/// </summary>
	private bool _dialogNavmeshMove;
	private bool _doFinalPositionLerp;
	private Vector3 _dialogNavmeshDestination;
	private Quaternion _dialogNavmeshTargetRotation;
	private Quaternion _dialogNavmeshOriginRotation;
	private Vector3 _dialogNavmeshOrigin;

	// public properties

	public PlayerModeMode moveMode {
		get;
		set;
	}

	public AgentLocomotionState state {
		get;
		protected set;
	}

	/// <summary>
	/// Setting the current value does nothing; otherwise only the capsule's center Y and height
	/// change, while X and Z are kept.
	/// </summary>
	public bool isCrouching {
		get {
			return _isCrouching;
		}
		set {
			if (value == _isCrouching) {
				return;
			}

			if (value) {
				// to crouch
				characterController.center = new Vector3 (characterController.center.x, crouchCCCenterY, characterController.center.z);
				characterController.height = crouchCCHeight;
				_isCrouching = true;
			} else {
				// to stand
				characterController.center = new Vector3 (characterController.center.x, standCCCenterY, characterController.center.z);
				characterController.height = standCCHeight;
				_isCrouching = false;
			}
		}
	}

	public bool IsDialogNavmeshMoving {
		get {
			return _dialogNavmeshMove;
		}
	}

	// public methods

	public bool IsMoving() {
        // Keyboard and gamepad axes are summed before the 0.1 dead-zone test, so either device
        // counts as moving.
        float verticalInput = LAInput.GetAxisRaw("Vertical");
        float horizontalInput = LAInput.GetAxisRaw("Horizontal");

        verticalInput += LAInput.GetAxis ("Gamepad Horizontal");
        horizontalInput += LAInput.GetAxis ("Gamepad Vertical");

		return Mathf.Abs (verticalInput) > 0.1f || Mathf.Abs (horizontalInput) > 0.1f;
	}

    public bool IsSprinting() {
		// The flag alone is not enough: direction or speed must also be above 0.1.
		return isSprinting && (Mathf.Abs (direction) > 0.1f || Mathf.Abs (speed) > 0.1f);
	}

	public bool IsNavmeshControlled() {
		return navMeshAgent.enabled;
	}

	/// <summary>
	/// The obstacle is turned off before the agent is enabled, because Unity's NavMeshAgent and
	/// NavMeshObstacle are not meant to be active together on one object. Enabling the agent makes
	/// ManageState switch to AgentNavmeshMove.
	/// </summary>
	public void NavmeshMoveTo(Vector3 destination) {
		navMeshObstacle.enabled = false;
		navMeshAgent.enabled = true;
		navMeshAgent.SetDestination (destination);
	}

	public void CancelNavmeshMove() {
		navMeshAgent.enabled = false;
		navMeshObstacle.enabled = true;
		_dialogNavmeshMove = false;
		_doFinalPositionLerp = false;
	}

	/// <summary>
	/// Like NavmeshMoveTo, but also stores the final rotation; CheckDialogNavmeshMove then adds an
	/// exact slide to the destination once the path is done.
	/// </summary>
	public void DialogNavmeshMoveTo(Vector3 destination, Quaternion rotation) {
		navMeshObstacle.enabled = false;
		navMeshAgent.enabled = true;
		navMeshAgent.SetDestination (destination);
		_dialogNavmeshMove = true;
		_doFinalPositionLerp = false;
		_dialogNavmeshDestination = destination;
		_dialogNavmeshTargetRotation = rotation;
	}

    // Unity

    virtual protected void Awake() {
		characterController = GetComponent<CharacterController> ();
		animationController = GetComponent<AgentAnimationController> ();
		coverController = GetComponent<AgentCoverController> ();
		arrestController = GetComponent<ArrestController> ();
		navMeshAgent = GetComponent<NavMeshAgent> ();
		navMeshObstacle = GetComponent <NavMeshObstacle> ();
		playerHealth = GetComponent<PlayerHealth> ();
		agentInit = GetComponent<AgentInit>();

		state = new AgentNormalMove (gameObject);
		moveMode = PlayerModeMode.Walk;

		standCCCenterY = characterController.center.y;
		standCCHeight = characterController.height;
	}

	public void Init () {
		if (photonView.isMine) {
			zoomController = GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<ZoomController>();
		}
    }

	virtual protected void Update () {
		if (!MissionFlowManager.gameHasStarted || !photonView.isMine) {
			return;
		}

		// The zoom animation flag follows whether the strafe state is active.
		animationController.isZooming = state != null && state.GetType () == typeof(AgentStrafe);

		// for debugging purposes only
		Debug.DrawRay (transform.position, characterController.velocity, Color.blue);

		// Crouch and sprint input are ignored while the HUD or chat is open.
		if (!PlayerControls.instance.IsHUDVisible() && !GameInfo.IsChatOpened) {
			HandleStanceControls ();
		}

		ManageState ();

		CheckDialogNavmeshMove();

		// With a detached, unlocked camera, the state is still chosen but neither updated nor
		// smoothed.
		if (AgentCameraController.instance.IsCameraDetachedAndUnlocked) {
			return;
		}

		if (state != null) {
			state.Update ();
		}

		// The blend factor is 16 times deltaTime; at 60 frames per second that is about 0.27 of
		// the gap per frame.
		iDirection = Mathf.Lerp (iDirection, direction, Time.deltaTime * 16);
		iSpeed = Mathf.Lerp (iSpeed, speed, Time.deltaTime * 16);
	}

    private void OnGUI()
    {
		if (!MissionFlowManager.gameHasStarted || !photonView.isMine) {
			return;
		}

		if (!CheatManager.instance.debuggingMode) {
			return;
		}

		// Velocity in m/s is multiplied by 3.6 to show km/h.
		string velocityStr = (characterController.velocity.magnitude * 3.6f).ToString ("0.0");
		string debugMsg = state + " / " + velocityStr + " km/h";
		GUIContent content = new GUIContent (debugMsg);
		Vector2 size = GUIStyles.Debugging.CalcSize (content);

		GUI.Label (new Rect (Screen.width / 2f - size.x / 2, 70, size.x, 18), content, GUIStyles.Debugging);
	}

    virtual protected void OnControllerColliderHit(ControllerColliderHit hit) {
		if (!MissionFlowManager.gameHasStarted || !photonView.isMine) {
			return;
		}

		state.OnControllerColliderHit (hit);
	}

	// private methods

	virtual protected void ManageState() {
		if (IsNavmeshControlled ()) {
			if (state.GetType () != typeof(AgentNavmeshMove)) {
				state = new AgentNavmeshMove (gameObject);
			}

			return;
		}

		if (ConversationHandler.IsInDialog ()) {
			if (state.GetType () != typeof(AgentDialogMove)) {
				state = new AgentDialogMove (gameObject);
			}

			return;
		}

		if (coverController.inCover || animationController.InEnterCoverState ()) {
			if (state.GetType () != typeof(AgentCoverMove)) {
				state = new AgentCoverMove (gameObject);
			}

			return;
		}

		if (zoomController.isZooming || GadgetController.instance.aimingThrow) {
			if (state.GetType () != typeof(AgentStrafe)) {
				state = new AgentStrafe (gameObject);
			}

			return;
		}

		if (state.GetType () != typeof(AgentNormalMove)) {
			state = new AgentNormalMove (gameObject);
		}
	}

	virtual protected void HandleStanceControls() {
        if (isCrouching)
        {
            if (!IsStandingCapsuleObstructed())
            {
                return;
            }
        }
        

		// Crouch toggling is blocked under navmesh control and in dialog, and also while
		// surrendering unless GameInfo.IsAlnevan is set; the wall-hit flag is cleared before
		// toggling.
		if (!IsNavmeshControlled () && !ConversationHandler.IsInDialog ()) {
			if (LAInput.GetButtonDown (Controls.Spy.Crouch)) {
				if (GameInfo.IsAlnevan || !arrestController.isSurrendering) {
					OverrideWallHit ();
					isCrouching = !isCrouching;
				} else {
					Debug.LogWarning ("Can't crouch while surrendering");
				}
			}
		}

		MoveModeControl();
	}

	/// <summary>
	/// Handles run/walk taps and held sprinting with a stamina-style limit. Tap detection is a
	/// two-state machine: a press edge moves Up to Down, holding accumulates time, and the release
	/// decides the tap; for example, a 0.1 second press is a tap, while 0.4 seconds is not.
	/// </summary>
	void MoveModeControl()
	{
		bool sprintInputState = LAInput.GetButton(Controls.Spy.RunSprint);
		bool didTap = false;

		switch (tapKeyState)
		{
		case TapKeyState.Up:
			if (!sprintInputStatePrevious && sprintInputState)
			{
				tapKeyState = TapKeyState.Down;
			}
			break;
		case TapKeyState.Down:
			if (sprintInputState)
			{
				tapRunKeyTimer += Time.deltaTime;
			}
			else
			{
				didTap = (tapRunKeyTimer < tappingPeriod);
				tapRunKeyTimer = 0.0F;
				tapKeyState = TapKeyState.Up;
			}
			break;
		}

		sprintInputStatePrevious = sprintInputState;

		bool tapSwitchControlsEnabled = (!IsNavmeshControlled() && !ConversationHandler.IsInDialog()
			&& !AgentWeaponController.instance.isAiming);

		if (didTap)
		{
			// A tap always switches to Run when crouching. Otherwise it toggles between Run and
			// Walk while controls are enabled, and falls back to Walk when they are disabled. A
			// tap also always stands the agent up.
			if ((tapSwitchControlsEnabled && moveMode != PlayerModeMode.Run) || isCrouching)
			{
				moveMode = PlayerModeMode.Run;
			}
			else
			{
				moveMode = PlayerModeMode.Walk;
			}

			isCrouching = false;
		}


		// Holding sprint for 0.25 seconds starts sprinting unless the outfit type is
		// AgentEnum.KatyaParty or health is below half; in those cases a message is posted every
		// frame the key stays held, unless chat is open. Reaching 6 seconds of sprint forces
		// recuperation.
		if (tapSwitchControlsEnabled && !isRecuperating && sprintInputState)
		{
			bool lowHealth = false;
			bool katyaParty = (agentInit.outfitType == AgentEnum.KatyaParty);

			if (playerHealth.health < playerHealth.FullHealth / 2.0f) {
				lowHealth = true;
			}

			if (sprintingFor >= maxSprintTime)
			{
				sprintRecuperationTime = sprintingFor * requiredSprintRecupMultiplier;
				sprintingFor = 0.0f;
				isRecuperating = true;
				isSprinting = false;
			}
			else
			{
				holdingRunKeyFor += Time.deltaTime;
				if (holdingRunKeyFor >= transitionTimeIntoSprint)
				{
					if (katyaParty) {
						if (!GameInfo.IsChatOpened) {
							AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_YouCantSprintInHighHeels");
						}
					} else if (lowHealth) {
						if (!GameInfo.IsChatOpened) {
							AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_YouCantSprintInjured");
						}
					} else {
						sprintingFor += Time.deltaTime;
						isSprinting = true;

						if ((tapSwitchControlsEnabled && moveMode != PlayerModeMode.Run) || isCrouching)
						{
							moveMode = PlayerModeMode.Run;
						}

						isCrouching = false;
					}
				}
			}
		} else {
			// if still sprinting, stop sprinting
			if (isSprinting)
			{
				isSprinting = false;
			}

			// On the first frame after releasing, recovery time becomes half the sprint time;
			// sprintingFor is then zeroed, so this runs once. For example, releasing after 4
			// seconds gives 2 seconds during which held sprint input lands in this branch and only
			// counts down.
			if (sprintingFor > 0)
			{
				sprintRecuperationTime = sprintingFor * requiredSprintRecupMultiplier;
			} 

			if (sprintRecuperationTime > 0.0f)
			{
				if (!isRecuperating) {
					isRecuperating = true;
				}

				sprintRecuperationTime -= Time.deltaTime;
			} else {
				isRecuperating = false;

				sprintRecuperationTime = 0.0f;
			}

			// keep the player from sprinting if they re-press the sprint button
			holdingRunKeyFor = 0.0f;
			sprintingFor = 0.0f;
		}
	}

    public void OverrideWallHit() {
		if (state.GetType () == typeof(AgentNormalMove)) {
			(state as AgentNormalMove).OverrideWallHit ();
		}
	}

	/// <summary>
	/// Once the navmesh state reports done, navigation is switched off and the current pose is
	/// recorded as the slide origin. The next ManageState then leaves AgentNavmeshMove, so this is
	/// recorded only once. The agent then moves at 2 units per second toward the destination, with
	/// rotation interpolated by the fraction of distance covered. For example, with 1 unit to
	/// slide, after 0.25 seconds progress is 0.5 and the rotation is halfway. MoveTowards lands
	/// exactly on the destination, so the equality check ends the move.
	/// </summary>
	private void CheckDialogNavmeshMove() {
		if (!_dialogNavmeshMove) {
			return;
		}

		if (state is AgentNavmeshMove && (state as AgentNavmeshMove).isDone) {
			navMeshAgent.enabled = false;
			navMeshObstacle.enabled = true;
			_doFinalPositionLerp = true;
			_dialogNavmeshOrigin = transform.position;
			_dialogNavmeshOriginRotation = transform.rotation;
		}

		if (_doFinalPositionLerp) {
			transform.position = Vector3.MoveTowards (transform.position, _dialogNavmeshDestination, Time.deltaTime * 2);
			// If the slide starts exactly on the destination the rotation goes straight to the
			// target; the equality check below still ends the move.
			float slideDistance = (_dialogNavmeshDestination - _dialogNavmeshOrigin).magnitude;
			float progress = slideDistance > 0f ? (transform.position - _dialogNavmeshOrigin).magnitude / slideDistance : 1f;
			transform.rotation = Quaternion.Lerp (_dialogNavmeshOriginRotation, _dialogNavmeshTargetRotation, progress);

			if (transform.position == _dialogNavmeshDestination) {
				_dialogNavmeshMove = false;
				_doFinalPositionLerp = false;
			}
		}
	}

	/// <summary>
	/// Builds a 1.7-unit-tall capsule starting just above the feet, with the controller's radius,
	/// and returns the negation of its Check against the listed layers.
	/// </summary>
	private bool IsStandingCapsuleObstructed() {
		Capsule capsule = new Capsule (transform.position + Vector3.up * 0.01f, characterController.radius, 1.7f);
		int layerMask = MiscUtils.MakeLayerMask (new string[] { "Default", "BlockPlayer", "Door", "FenceDoor", "Cover", "Glass" });
		return !capsule.Check (layerMask);
	}
}
