/*
 * Drives a networked humanoid's Animator from its locomotion, cover, weapon and arrest components,
 * and mirrors one-shot actions such as cover moves, shots, throws and takedowns to other Photon
 * clients. While the mission runs and chat is closed, Update runs target matching for turns,
 * climbs, cover entry and cover switches, plus idle variations, takedown barks and a dialog
 * gesture fallback. LateUpdate then copies controller state into Animator parameters and, on the
 * owning agent, bends the spine toward the camera's aim. Continuous values travel
 * owner-to-observers in OnPhotonSerializeView, while most actions are [RPC] methods that act
 * locally and are forwarded only by the owning instance. Dialog hooks change the view's sync mode
 * and record the latest attitude, so clients that ask through RequestInitialSync can be brought up
 * to date.
 */
using UnityEngine;
using System.Linq;
using Character.Animation;

/// <summary>
/// Derives from Photon.MonoBehaviour, which supplies the photonView used here for ownership checks,
/// RPCs and stream serialization.
/// </summary>
public class AgentAnimationController : Photon.MonoBehaviour
{
	/// <summary>
	/// Declaration order fixes each value's int, and Shoot sends that int as the "ShootEnum"
	/// animator integer, so StandShoot is 0 and CoverCrouchLeftCornerShoot is 8; reordering or
	/// inserting members changes which shoot state the Animator controller picks.
	/// </summary>
	protected enum ShootEnum
	{
		StandShoot,
		CrouchShoot,
		CoverOverwallShoot,
		CoverStandOffwallShoot,
		CoverCrouchOffwallShoot,
		CoverStandRightCornerShoot,
		CoverCrouchRightCornerShoot,
		CoverStandLeftCornerShoot,
		CoverCrouchLeftCornerShoot,
	}

	/// <summary>
	/// CheckAIBark_TakeDown compares this against Random.Range(0f, 1f), whose result never exceeds
	/// 1, so at 1.0 every takedown started on the master client schedules a bark.
	/// </summary>
	protected const		float					probabilityBark				= 1.0f;
	private 	 const 		float					TIMELETHALTK				= 1.0f;
	/// <summary>
	/// Seconds Update waits after StartedGestureTime before running the nonlethal takedown event
	/// itself; TIMESHOOTEVENT plays the same role for the gunpoint shoot gesture.
	/// </summary>
	private 	 const 		float					TIMENONLETHALTK				= 1.0f;
	private 	 const 		float					TIMESHOOTEVENT				= 1.0f;
	        	 public		float  				    InterpolationBackTime	 	= 0.2f;

	#region Public Variables

	/// <summary>
	/// Pushed to the Animator as "IsZooming" each LateUpdate and carried in OnPhotonSerializeView,
	/// so remote copies take it from the owner's stream.
	/// </summary>
	[HideInInspector]
	public 	bool 									isZooming 					= false;

	#endregion

	#region Protected Variables

	/// <summary>
	/// Snapshot of locomotion values with a network timestamp; BufferState stores these
	/// newest-first in stateBuffer.
	/// </summary>
	protected struct networkState
	{
		public float direction;
		public float iDirection;
		public float speed;
		public PlayerModeMode moveMode;
		public double timestamp;

		public networkState(float direction, float iDirection, float speed, PlayerModeMode moveMode, double timestamp)
		{
			this.direction 	= direction;
			this.iDirection	= iDirection;
			this.speed 		= speed;
			this.moveMode 	= moveMode;
			this.timestamp 	= timestamp;
		}
	}

	/// <summary>
	/// Number of filled entries at the front of stateBuffer; BufferState caps it at the array
	/// length of 20.
	/// </summary>
	protected 	int 									stateCount 					= 0;
	protected 	networkState[] 							stateBuffer 				= new networkState[20];

	/// <summary>
	/// Goal rotation computed by TriggerTurnOnTheSpot and approached each frame by MatchTurnTarget.
	/// </summary>
	protected 	Quaternion 								turnOnTheSpotRotation;

	/// <summary>
	/// Written by StartVault and StartMantle and read on later frames by ClimbTargetMatching while
	/// the climb state plays; dropCenter is used only in the second half of a vault.
	/// </summary>
	protected 	Vector3 								obstacleCenter;
	protected 	Vector3 								dropCenter;
	protected 	Quaternion 								obstacleRotation;
	protected 	ObstacleTypes 							obstacleType;

	/// <summary>
	/// Counted down by Update each frame while positive; nothing in this class sets it.
	/// </summary>
	protected 	float 									syncTimer;

	/// <summary>
	/// Both serialized in OnPhotonSerializeView, so observers receive the owner's look-at target
	/// and weight.
	/// </summary>
	protected 	Vector3 								targetLookAtPosition;
	protected 	float 									lookAtWeight;

	#endregion

	[HideInInspector]
	public 		Animator 								animator;

	protected 	AgentLocomotionController 				locomotionController;
	protected 	AgentCoverController 					coverController;
	protected 	AgentWeaponController 					weaponController;
	protected 	ArrestController 						arrestController;
	protected 	GameObject 								agentCamera;
	protected 	AgentCameraController 					agentCameraController;
	protected 	ZoomController 							zoomController;
	protected 	Joints 									joints;
	protected 	AgentInit 								agentInit;
	
	/// <summary>
	/// Blend factor from 0 to 1 for the spine bend in LateUpdate; it moves 5 units per second, so
	/// going from no aim to full aim takes 0.2 s.
	/// </summary>
	protected 	float 									aimingWeightControl;

	protected 	Quaternion 								previous;

	/// <summary>
	/// Written by EnterCover and read by EnterCoverTargetMatching as the root target position and,
	/// through LookRotation of the normal, the facing.
	/// </summary>
	protected 	Vector3 								enterCoverPosition;
	protected 	Vector3 								enterCoverNormal;

	protected 	bool 									updatePosition;
	protected 	bool 									updateRotation;

	/// <summary>
	/// Set by StartLockPicking and exposed through LockPickingSide.
	/// </summary>
	protected 	int 									lockPickingSide;

	protected 	Quaternion 								armRotation;

	/// <summary>
	/// Bark scheduling state: CheckAIBark_TakeDown sets it on the master client and Update consumes
	/// it; endTime is the Time.time after which a timed (non-post) bark plays.
	/// </summary>
	protected 	bool 									_isPostTakeDown;
	protected 	bool 									_isLethalTKD;
	protected 	bool 									_showAIBark;
	protected 	float 									endTime;

	/// <summary>
	/// Toggled with the Minus key in Update; OnAnimatorIK honours it only when CheatManager's
	/// debuggingMode is also on.
	/// </summary>
	public 		bool 									useHandIKs 					= true;
	/// <summary>
	/// Random index picked by UpdateIdleVariation and sent as the "IdleVariation" float every
	/// LateUpdate.
	/// </summary>
	private 	float 									idleVariation;
	public 		bool 									canPlayIdleVar 				= true;
	private 	LogicTimer 								idleVariationTimer;
	private 	LogicTimer 								idleVariationStartTimer;
	/// <summary>
	/// Cover-switch target stored by SwitchCover and matched by CoverSwitchTargetMatching.
	/// </summary>
	private 	Vector3 								switchCoverPosition;
	private 	Quaternion 								switchCoverRotation;

	/// <summary>
	/// Set by SyncAttitude on the server or owner and cleared in AfterDialogEvent; while it is set,
	/// RequestInitialSync also replays lastAttitudeStruct to other clients.
	/// </summary>
	protected 	bool                                   	isInAttitude = false;
	private 	LastAttitudeStruct                    	lastAttitudeStruct;

	protected 	PhotonTransformView 					photonTransformView;

	public 		int 									LockPickingSide
	{
		get
		{
			return lockPickingSide;
		}
	}

	/// <summary>
	/// Reads the LockPickingHUD singleton's visibility, not any state held by this agent.
	/// </summary>
	public		bool									IsLockpicking
	{
		get
		{
			return LockPickingHUD.instance.IsVisible;
		}
	}

	/// <summary>
	/// Found or created in Awake, so it is non-null once Awake has run.
	/// </summary>
	public 		AnimationEventCollector 				Events { get; protected set; }

	/// <summary>
	/// Checks run in priority order. Sprinting gives 3 even while crouched, crouching gives 0
	/// whatever the move mode, then Walk gives 1 and Run gives 2; any other move mode logs a
	/// warning and falls back to 2. LateUpdate feeds this to a damped "StanceBlend".
	/// </summary>
	protected 	float									StanceBlend
	{
		get
		{
			if (locomotionController.IsSprinting())
			{
				return 3.0f;
			}
			if (locomotionController.isCrouching)
			{
				return 0.0f;
			}
			if (locomotionController.moveMode == PlayerModeMode.Walk)
			{
				return 1.0f;
			}
			if (locomotionController.moveMode == PlayerModeMode.Run)
			{
				return 2.0f;
			}
			else
			{
				Debug.LogWarning("Couldn't determine stance");
				return 2.0f;
			}
		}
	}

	/// <summary>
	/// Looks up sibling components for later frames; only AnimationEventCollector is added when it
	/// is missing, and the other controllers are taken as found.
	/// </summary>
	protected 	virtual 								void Awake()
	{
		// Find reference components.
		animator 			= transform.GetComponent<Animator>();

		Events = this.GetComponent<AnimationEventCollector>();
		if(!Events)
		{
			Events = this.gameObject.AddComponent<AnimationEventCollector>();
			Events.MainGameObject = this.gameObject;
		}

		locomotionController 	= this.GetComponent<AgentLocomotionController>();
		coverController 		= this.GetComponent<AgentCoverController>();
		weaponController 		= this.GetComponent<AgentWeaponController>();
		arrestController 		= this.GetComponent<ArrestController>();
		joints 					= this.GetComponent<Joints>();
		agentInit 				= this.GetComponent<AgentInit>();

		idleVariationTimer 	= new LogicTimer(1.0f);
		idleVariationStartTimer = new LogicTimer(5.0f);

		// Copies that this client does not own step their Animator in the physics loop.
		if (!photonView.isMine)
		{
			animator.updateMode 	= AnimatorUpdateMode.AnimatePhysics;
		}
		photonTransformView		= GetComponent<PhotonTransformView>();
	}

	protected	virtual	void			Start ()
	{
		// Camera references come from the AgentCameraController singleton, which must already
		// exist when Start runs.
		agentCamera 			= AgentCameraController.instance.gameObject;
		agentCameraController 	= AgentCameraController.instance;
		zoomController 			= agentCamera.GetComponent<ZoomController>();

		// This fixes the desynch between the takedown events and the LookAt Component as well as the TakedownController animation and the katya animator controller
		if (GameInfo.isServer || photonView.isMine)
		{
			// reg to start/end dialog
			ConversationHandler.instance.EnterDialogEvent += StartingDialog;    
			ConversationHandler.instance.ExitingDialogEvent += AfterDialogEvent;
		}

		// Clients and copies this client does not own turn off root motion, so the Animator does
		// not move the transform itself, and ask the master client for the current pose; the
		// master answers in RequestInitialSync.
		if(GameInfo.isClient || !photonView.isMine)
		{
			animator.applyRootMotion = false;
			animator.updateMode = AnimatorUpdateMode.AnimatePhysics;

			// Katya coming from MartinsLab Case
			// She must ask to the server/master where she should be
			photonView.RPC("RequestInitialSync", PhotonTargets.MasterClient);
		}
	}


	/// <summary>
	/// Unsubscribes whether or not Start subscribed; removing a handler that was never added leaves
	/// a C# event unchanged.
	/// </summary>
	private void OnDestroy()
	{
		ConversationHandler.instance.EnterDialogEvent -= StartingDialog;
		ConversationHandler.instance.ExitingDialogEvent -= AfterDialogEvent;
	}



	/// <summary>
	/// Unreliable makes Photon send this view's state on every tick during dialog, not only when it
	/// changes; AfterDialogEvent restores on-change sending.
	/// </summary>
	protected void StartingDialog()
	{		
		photonView.synchronization = ViewSynchronization.Unreliable;	
	}


	/// <summary>
	/// Also re-enables the CharacterController, which DisableCharacterController may have turned
	/// off, and ends the attitude, so RequestInitialSync stops replaying it.
	/// </summary>
	protected void AfterDialogEvent()
	{
		 photonView.synchronization = ViewSynchronization.UnreliableOnChange;	
		 EnableCharacterController();

		isInAttitude = false;

		// It's nesessery to check holding knife after attitude, because
		// if we connect to game between attitude buildling and
		// an attitude is over, there's present knife at katyas hand,
		// but effect was not rendered at particle emitter.
		var knife = GameObject.FindObjectOfType<Knife>();
		if(knife)
		{
			knife.Disappear();
			Debug.Log("The knife was still visible after dialog. Making it dissapear");
		}
	}
	
	/// <summary>
	/// Runs on the master client at a client's request from Start. PhotonTargets.Others sends the
	/// reply to every other client, not just the one that asked, so clients already in sync also
	/// snap to the master's transform.
	/// </summary>
	[RPC]
	void RequestInitialSync()
	{
		Debug.Log("RequestedInitialSync RPC received. Sending information to Client for Katya");
		photonView.RPC("InitialSync", PhotonTargets.Others, this.transform.position, this.transform.rotation);
		
		if (this.isInAttitude) 
		{
			photonView.RPC("SyncAttitude_RPC", PhotonTargets.Others, this.lastAttitudeStruct.Istransition, this.lastAttitudeStruct.NewAttitudeIndex,
			this.lastAttitudeStruct.IsTransitionReversed, this.lastAttitudeStruct.TransitionType);
		}
	}

	/// <summary>
	/// Sets the transform directly, with no interpolation.
	/// </summary>
	[RPC]
	void InitialSync(Vector3 position, Quaternion rotation)
	{
		Debug.Log("Received initial sync values");
		this.transform.position = position;
		this.transform.rotation = rotation;
	}
	
	private void EnableCharacterController()
	{
		var cc = GetComponent<CharacterController>();
		cc.enabled = true;
	}
	
	public void DisableCharacterController()
	{
		var cc = GetComponent<CharacterController>();
		cc.enabled = false;
	}

	/// <summary>
	/// Returns before any animation work while the mission has not started or chat is open, which
	/// pauses target matching, timers and barks. The Minus toggle is an else-if on the same chain,
	/// so it is ignored under the same conditions.
	/// </summary>
	protected	virtual	void Update ()
	{
		if (!MissionFlowManager.gameHasStarted || GameInfo.IsChatOpened) 
		{
			return;
		}
		else if ( Input.GetKeyDown(KeyCode.Minus) ) 
		{
			useHandIKs = !useHandIKs;
			Debug.Log("Hand IK " + (useHandIKs ? "ON" : "OFF"));
		}

		// The state machine behaviours are better than animator overrides
		MatchTurnTarget();
		ClimbTargetMatching();
		EnterCoverTargetMatching();
		CoverSwitchTargetMatching();
		UpdateIdleVariation();

		// Layer 1's weight follows the holster state on layer 2: 0 while holstering or holstered,
		// 1 while unholstering or unholstered. The unholster check runs second, so if both held in
		// the same frame the weight would end at 1.
		if (InHolterState() || animator.GetCurrentAnimatorStateInfo(2).IsName("Upper Body Layer.Holstered"))
		{
			animator.SetLayerWeight(1, 0.0f);
		}
		if (InUnholsterState() || animator.GetCurrentAnimatorStateInfo(2).IsName("Upper Body Layer.Unholstered"))
		{
			animator.SetLayerWeight(1, 1);
		}


		// Synced value
		if (syncTimer > 0.0f)
		{
			syncTimer -= Time.deltaTime;
		}

		// Only the master client sets _showAIBark, since CheckAIBark_TakeDown returns early
		// elsewhere. A timed bark plays once endTime passes, 1 s after the takedown started; a
		// post bark waits until TakedownController reports inTakedown false. Both paths clear the
		// flag, so each scheduled bark plays once.
		if(_showAIBark)
		{
			if(!_isPostTakeDown)
			{
				float _timeLeft = endTime - Time.time;

				if (_timeLeft < 0)
				{
					PlayTakeDownBark();
					_showAIBark = false;
				}
			}
			else
			{
				if(!this.GetComponent<TakedownController>().inTakedown)
				{
					EventPlayTakeDownBarkPost();
					_showAIBark = false;
				}
			}
		}

		// Workaround for the animation state staying default if a phase starts with a non-default gesture state.
		// If the animator doesn't start the takedown or shot within 1 sec, fall back and trigger the event directly.
		if (ConversationHandler.IsInDialog() && checkEventFallBack)
		{
			// Only these two gestures fire anything; for any other gestureType the flag stays set.
			// Example: StartedGestureTime 10.0 and Time.time 11.05 give 1.05 > 1.0, so the event
			// runs once and the flag clears.
			switch (gestureType)
			{
			case ConversationAnimationsHandler.Gesture.NeutralTakedownNonlethal:
				if (Time.time - StartedGestureTime > TIMENONLETHALTK)
				{
					checkEventFallBack = false;
					DialogNonLethalTakedownEvent();
				}
				break;
			case ConversationAnimationsHandler.Gesture.GunpointShoot:
				if (Time.time - StartedGestureTime > TIMESHOOTEVENT)
				{
					checkEventFallBack = false;
					DialogueShootEvent();
				}
				break;
			}
		}
	}


	/// <summary>
	/// Set from outside this class; the dialog fallback in Update measures its delay from this
	/// value.
	/// </summary>
	public float StartedGestureTime { get; set; }

	/// <summary>
	/// Before the mission starts this only zeroes the four speed and direction parameters. After
	/// that, it copies controller state into Animator parameters each frame; on observers these are
	/// the values OnPhotonSerializeView last read. Because it runs after the Animator has posed the
	/// skeleton, the spine rotations below add to that frame's pose.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (!MissionFlowManager.gameHasStarted)
		{
			ResetSpeedAndDirection();
			return;
		}

		// Scripted values
		animator.SetFloat ("Speed", 			locomotionController.speed);
		animator.SetFloat ("ISpeed", 			locomotionController.iSpeed);
		animator.SetFloat ("Direction", 		locomotionController.direction);
		animator.SetFloat ("IDirection", 		locomotionController.iDirection);

		animator.SetInteger("MoveMode", 		(int) locomotionController.moveMode);

		animator.SetBool ("IsCrouching", 		locomotionController.isCrouching);
		animator.SetBool ("IsSprinting", 		locomotionController.isSprinting);

		animator.SetBool ("IsZooming", 			isZooming);
		animator.SetBool ("IsAiming", 			weaponController.isAiming);

		animator.SetBool ("InCover", 			coverController.inCover);
		animator.SetFloat("CoverLookAngle", 	coverController.coverLookAngle);
		animator.SetBool ("AtLeftCorner", 		coverController.atLeftCorner);
		animator.SetBool ("AtRightCorner", 		coverController.atRightCorner);
		animator.SetBool ("CloseToLeftCorner",	coverController.closeToLeftCorner);
		animator.SetBool ("CloseToRightCorner", coverController.closeToRightCorner);

		animator.SetBool ("SurrenderIdle",		arrestController.isSurrendering);

		// Blend Values
		animator.SetFloat("StanceBlend", 		StanceBlend, 					0.2f, Time.deltaTime);
		animator.SetFloat("CoverBlend", 		coverController.inCover					? 1 : 0, 0.2f, Time.deltaTime);

		// if the player is atleftcorner or at rightcorner return true; else return false
		bool 	aimingAtSideCorner 	= coverController.atLeftCorner || coverController.atRightCorner;

		animator.SetFloat("AtCornerBlend", 		aimingAtSideCorner		? 1 : 0, 0.2f, Time.deltaTime);

		// Bone Override
		if (GameInfo.gameRole == GameRole.Agent && photonView.isMine)
		{
			aimingWeightControl 	= Mathf.MoveTowards(aimingWeightControl, weaponController.isAiming ? 1.0f : 0.0f, Time.deltaTime * 5.0f);
			float 	agentCameraYRoation 	= agentCameraController.GetYRotation();
			Vector3 	artCamRight 					= agentCamera.transform.right;
			float 	stomachRot   = -agentCameraYRoation / 2 * aimingWeightControl ;
			joints.stomach.		Rotate(artCamRight, stomachRot, Space.World);
			joints.solarPlexus.	Rotate(artCamRight, stomachRot, Space.World);


			zoomController.RenderKatyaOnTop();
		}



		animator.SetFloat("IdleVariation", 		idleVariation);

		animator.SetFloat("FormalIdle", agentInit.outfitType == AgentEnum.KatyaParty ? 1.0f : 0.0f);

        animator.SetFloat("StrafeAimBlend", weaponController.isAiming ? 1.0f : 0.0f);

        animator.SetBool("CanPlayIdleVariation", !ConversationHandler.IsInDialog() && canPlayIdleVar);
        // Set without damping, so it switches at once with the off-wall aim state.
        animator.SetFloat("OffwallBlend", InCoverAimOffwall() ? 1 : 0);

	}

	/// <summary>
	/// Scratch fields that give stream.Serialize a variable to pass by ref in both directions.
	/// </summary>
	private float direction;
	private float iDirection;
	private float speed;

	/// <summary>
	/// The owner writes and observers read in one fixed order: direction, iDirection, speed, move
	/// mode, crouch, sprint, zoom, aim, cover angle, four corner flags, look-at weight and
	/// position, then surrender. A field added or moved on one side but not the other shifts every
	/// later value into the wrong place.
	/// </summary>
	protected 	virtual 								void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Data Transferance via network
		if (stream.isWriting)
		{
			//Stuff for averages
			direction 	= locomotionController.direction;
			iDirection 	= locomotionController.iDirection;
			speed 		= locomotionController.speed;

			//Stuff for average
			stream.Serialize(ref direction);
			stream.Serialize(ref iDirection);
			stream.Serialize(ref speed);
		}
		else
		{
			stream.Serialize(ref direction);
			stream.Serialize(ref iDirection);
			stream.Serialize(ref speed);

			locomotionController.direction 	= direction;
			locomotionController.iDirection = iDirection;
			locomotionController.speed 			= speed;
		}

		// The move mode travels as an int, and the reader casts it back to PlayerModeMode.
		int movemode = 0;
		if (stream.isWriting)
		{
			movemode = (int)locomotionController.moveMode;
			stream.Serialize(ref movemode);
		}
		else
		{
			stream.Serialize( ref movemode );
			locomotionController.moveMode = (PlayerModeMode) movemode;
		}

		bool crouch = false;
		if (stream.isWriting)
		{
			crouch = locomotionController.isCrouching;
			stream.Serialize(ref crouch);
		}
		else
		{
			stream.Serialize( ref crouch );
			locomotionController.isCrouching = crouch;
		}

		//Dynamic booleans
		stream.Serialize(ref locomotionController.isSprinting);
		stream.Serialize(ref isZooming);
		stream.Serialize(ref weaponController.isAiming);


		stream.Serialize(ref coverController.coverLookAngle);
		stream.Serialize(ref coverController.atLeftCorner);
		stream.Serialize(ref coverController.atRightCorner);
		stream.Serialize(ref coverController.closeToLeftCorner);
		stream.Serialize(ref coverController.closeToRightCorner);

		stream.Serialize(ref lookAtWeight);
		stream.Serialize(ref targetLookAtPosition);
		stream.Serialize(ref arrestController.isSurrendering);	

	}


	protected	void 	OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
	}

	/// <summary>
	/// Shifts each entry one slot toward the end, which drops the one at index 19, and puts the new
	/// state at index 0. stateCount rises by one per call until it stays at 20.
	/// </summary>
	protected void BufferState(networkState state)
	{
		for (int i = stateBuffer.Length - 1; i > 0; i--) 
		{
			stateBuffer[i] = stateBuffer[i - 1];
		}
		stateBuffer[0] = state;
		stateCount = Mathf.Min(stateCount + 1, stateBuffer.Length);
	}
	
	/// <summary>
	/// Each foot goal is set at full weight to the position and rotation the Animator already
	/// reports for it; leftFootIK and rightFootIK are always true here.
	/// </summary>
	protected	void	OnAnimatorIK(int layerIndex)	
	{
		if(!MissionFlowManager.gameHasStarted)
		{
			return;
		}

		bool leftFootIK 	= true;
		bool rightFootIK 	= true;

		// Left foot
		animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 	leftFootIK 	? 1.0f : 0f);
		animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 	leftFootIK 	? 1.0f : 0f);
		animator.SetIKPosition(AvatarIKGoal.LeftFoot, 			animator.GetIKPosition(AvatarIKGoal.LeftFoot));
		animator.SetIKRotation(AvatarIKGoal.LeftFoot, 			animator.GetIKRotation(AvatarIKGoal.LeftFoot));

		// Right foot
		animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 	rightFootIK ? 1.0f : 0f);
		animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 	rightFootIK ? 1.0f : 0f);
		animator.SetIKPosition(AvatarIKGoal.RightFoot, 			animator.GetIKPosition(AvatarIKGoal.RightFoot));
		animator.SetIKRotation(AvatarIKGoal.RightFoot, 			animator.GetIKRotation(AvatarIKGoal.RightFoot));

		// Hands
		if (!useHandIKs && CheatManager.instance.debuggingMode || InReloadState()) 
		{
			return;
		}
		animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 		1f);
		animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 		1f);
		animator.SetIKPosition(AvatarIKGoal.LeftHand, 				animator.GetIKPosition(AvatarIKGoal.LeftHand));
		animator.SetIKRotation(AvatarIKGoal.LeftHand, 				animator.GetIKRotation(AvatarIKGoal.LeftHand));

		animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 		1f);
		animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 		1f);
		animator.SetIKPosition(AvatarIKGoal.RightHand, 				animator.GetIKPosition(AvatarIKGoal.RightHand));
		animator.SetIKRotation(AvatarIKGoal.RightHand, 				animator.GetIKRotation(AvatarIKGoal.RightHand));
	}

	#region State Machine Functions for Locomotion

	// Usefull as a state checker
	// But rotation would be better served via location map points
	public bool InTurnOnTheSpotState()	
	{
		// These checks compare layer 0's current state against "Layer.State" paths, so they match
		// only names spelled exactly as in the Animator controller; after a rename in the
		// controller they return false.
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Sneak.Sneak Turn On The Spot")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Walk.Walk Turn On The Spot" )
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Run.Run Turn On The Spot"   )
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch.Crouch Turn On The Spot");
	}

	public bool InIdleState	()					
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle");
	}

	public bool InNonAimCoverState()			
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Cover");
	}

	/// <summary>
	/// The Next checks read the destination of layer 0's transition; with no transition under way
	/// Unity returns an empty state info, so they return false.
	/// </summary>
	public bool NextNonAimCoverState()			
	{
		return animator.GetNextAnimatorStateInfo(0).IsTag("Cover");
	}

	public bool InPeekLeftState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Left") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Left");
	}

	public bool InCoverLeftState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Walk Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Idle Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Walk Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Idle Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Left");
	}
	
	public bool InPeekRightState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Right") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Right");
	}

	public bool InCoverRightState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Walk Right") || 
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Idle Right") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Right") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Walk Right") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Idle Right") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Right");
	}

	/// <summary>
	/// Counts standing and crouched strafes, every cover aim state, and "Unarmed Layer.Strafe"
	/// checked on layer 0.
	/// </summary>
	public bool InAimingState()					
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Walk.Stand Strafe") || animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch.Crouch Strafe") || InCoverAimState() || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Strafe");
	}

	public bool InCoverAimState()
	{
		return InCoverAimOverwall()|| InCoverAimOffwall() || animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim") || animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim") || animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim");
	}
	
	public bool InCoverAimOverwall()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Overwall Aim") || animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Overwall Aim");
	}
	
	public bool InCoverAimOffwall()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Offwall Aim") || animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Offwall Aim");
	}

	/// <summary>
	/// Shoot, reload, holster, weapon switch and gadget checks read layer 2, matching on tags set
	/// in the controller.
	/// </summary>
	public bool InShootState()	
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("Shoot");
	}

	public bool InReloadState()	
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("Reload");
	}

	public bool InTakedownState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Takedown Lethal") || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Takedown Nonlethal");
	}

	/// <summary>
	/// True for any layer 0 state tagged "Cover" or "Cover Aim".
	/// </summary>
	public bool InCoverState()
	{
		return InNonAimCoverState() || animator.GetCurrentAnimatorStateInfo(0).IsTag("Cover Aim");
	}

	public bool NextCoverState()
	{
		return NextNonAimCoverState() || animator.GetNextAnimatorStateInfo(0).IsTag("Cover Aim"); 
	}
	
	public bool IsInTransition()
	{
		return animator.IsInTransition(0);
	}

	#endregion

	#region Holster State Checkers

	public bool InHolterState()	
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("Holster");
	}

	public bool InUnholsterState()
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("Unholster");
	}

	public bool InSwitchWeaponsState()
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("SwitchWeapons");
	}

	#endregion

	#region Throw State Checkers

	/// <summary>
	/// Covers the free-standing throw and the four in-cover throws.
	/// </summary>
	public bool InThrowState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Throw") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Left Throw") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Right Throw") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Left Throw") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Right Throw");
	}

	public bool NextThrowState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Throw") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Left Throw") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Right Throw") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Left Throw") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Right Throw");
	}

	#endregion

	#region Lock Pick State Checkers

	public bool InMoveState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Move");
	}

	#endregion

	#region Aim Around Corner State Checkers

	/// <summary>
	/// Includes the Start and End states, so it stays true for the whole corner-aim sequence, not
	/// only while holding aim.
	/// </summary>
	public bool InAimingAtLeftCornerState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim End") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim End");
	}
	
	public bool InAimingAtRightCornerState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim End") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim End");
	}
	

	#endregion

	#region In Wall Moving State Checkers
	public bool InCoverMoveState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Walk Right") || 
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Walk Left") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Walk Right") || 
				animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Walk Left");
	}
	
	public bool NextCoverMoveState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Walk Right") || 
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Walk Left") || 
				animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Walk Right") || 
				animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Walk Left");
	}
	
	public bool NextCoverIdleState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Idle Right") || 
			animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Idle Left") || 
				animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Idle Right") || 
				animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Idle Left");
	}


	#endregion

	#region In Wall Enter / Exit Cover State Checkers 

	public bool InEnterCoverState()
	{
		return InEnterCoverLeftState() || InEnterCoverRightState();
	}
	
	public bool InExitCoverState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Exit Cover");
	}
	
	public bool InEnterCoverLeftState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Enter Cover Left");
	}
	
	public bool InEnterCoverRightState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Enter Cover Right");
	}
	
	public bool InLeftPeek()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Left") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Left");
	}
	
	public bool InRightPeek()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Peek Right") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Peek Right");
	}

	#endregion

	/// <summary>
	/// Mixes current and next state checks, so it turns true as soon as a transition into a Start
	/// state begins; on the crouched left side it also checks the next state against the hold
	/// state.
	/// </summary>
	public bool InAimAroundCornerState()
	{
		return
			animator.GetNextAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Left Corner Aim End") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Stand Aim.Right Corner Aim End") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Left Corner Aim End") ||
			animator.GetNextAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim Start") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Crouch Aim.Right Corner Aim End");
	}

	#region Falling State Checkers

	public bool InFallingState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Falling");
	}

	public bool NextFallingState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Falling");
	}

	/// <summary>
	/// True while layer 0 is transitioning into any state tagged "Landing".
	/// </summary>
	public bool NextLandindState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsTag("Landing");
	}

	#endregion
	public bool InSurrenderState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Surrender.Surrender");
	}

	#region Switch Cover State Checkers

	/// <summary>
	/// Unlike most checks this also requires that layer 0 not be in a transition, the same
	/// condition CoverSwitchTargetMatching uses before matching.
	/// </summary>
	public bool InSwitchCoverState()
	{
		return (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Switch Right To Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Switch Left To Right") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Switch Right To Left") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Switch Left To Right")) &&
			!animator.IsInTransition(0);

	}

	#endregion

	#region Climb State Checkers 

	public bool InMantleState() // mantle/climb onto a cube
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Mantle") ||
			animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Mantle To Crouch");
	}

	public bool InVaultState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Vault");
	}

	public bool InClimbState()
	{
		return InMantleState() || InVaultState();
	}

	#endregion

	#region Gadget State Checkers

	public bool InDropGunState()
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsTag("DropGun");
	}

	/// <summary>
	/// Covers both the armed and unarmed radio gadget states.
	/// </summary>
	public bool InActivateRadioGadgetArmedState()
	{
		return animator.GetCurrentAnimatorStateInfo(2).IsName("Upper Body Layer.Activate Radio Gadget Armed") || 
			animator.GetCurrentAnimatorStateInfo(2).IsName("Upper Body Layer.Activate Radio Gadget Unarmed");
	}

	#endregion

	public bool InPickUpState()
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("PickUp");
	}

	public bool NextPickUpState()
	{
		return animator.GetNextAnimatorStateInfo(0).IsTag("PickUp");
	}

	public void		ExitDialog()
	{
		// The attitude animation keeps reading these values as true even after the dialog has ended,
		// since they are only cleared locally. Resetting them here keeps every client consistent.
		animator.SetBool("StartPostureTransition", false);
		animator.SetBool("StartPosture", false);
		animator.SetBool("StartExpression", false);
		animator.SetBool("StartGesture", false);

		animator.SetTrigger("ExitDialog");
	}

	// Cover

	[RPC] public 	void		EnterCover(bool right, bool highCover, bool facing, Vector3 enterCoverPos, Vector3 enterCoverNorm)
	{
		// The action pattern used by most RPCs here: apply to the local Animator, then, only on
		// the owning instance in multiplayer, send the same arguments to Others. Receivers run
		// this method with isMine false, so they do not forward again. EnterCoverCrouch is the
		// inverse of highCover.
		animator.SetBool 	("EnterCoverRight", 	right);
		animator.SetBool 	("EnterCoverCrouch",	!highCover);
		animator.SetBool 	("EnterCoverFacing",	facing);
		animator.SetTrigger	("EnterCover");

		// Stored for EnterCoverTargetMatching, which aligns the root to these while the
		// enter-cover state plays.
		enterCoverPosition	= enterCoverPos;
		enterCoverNormal	= enterCoverNorm;

		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("EnterCover", PhotonTargets.Others, right, highCover, facing, enterCoverPos, enterCoverNorm);
		}
	}

	[RPC] public		void		ExitCover()
	{
		animator.SetTrigger	("ExitCover");

		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("ExitCover", PhotonTargets.Others);
		}
	}

	/// <summary>
	/// Position and rotation are sent along, so every client matches the root to the same target
	/// rather than one it works out for itself.
	/// </summary>
	[RPC] public		void		SwitchCover(float switchDistance, Vector3 pos, Quaternion rot)
	{
		switchCoverPosition = pos;
		switchCoverRotation = rot;

		animator.SetFloat 	("SwitchDistance", 	switchDistance);
		animator.SetTrigger	("Switch");

		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("SwitchCover", PhotonTargets.Others, switchDistance, pos, rot);
		}
	}

	[RPC]	public	void 	Shoot()
	{
		// The RPC carries no arguments; each receiver computes ShootEnum from its own cover and
		// crouch flags and its own layer 0 state.
		animator.SetTrigger ("Shoot");	
		animator.SetInteger("ShootEnum", (int)GetShootEnum());
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("Shoot", PhotonTargets.Others );
		}
	}

	/// <summary>
	/// Out of cover only the crouch flag decides. In cover, layer 0 must be in one of eight named
	/// aim states, and both overwall states share CoverOverwallShoot. An agent in cover in any
	/// other state, for example partway into aiming, logs a warning and gets StandShoot (0).
	/// </summary>
	protected ShootEnum GetShootEnum()
	{
		if (!coverController.inCover) 
		{
			if (!locomotionController.isCrouching) 
			{
				return ShootEnum.StandShoot;
			}
			else
			{
				return ShootEnum.CrouchShoot;
			}
		}
		else
		{
			// Overwall Aim
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Stand Aim.Overwall Aim")) 
			{
				return ShootEnum.CoverOverwallShoot;
			}
			// Overwall Aim Crouch
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Crouch Aim.Overwall Aim")) 
			{
				// Overwall Aim
				return ShootEnum.CoverOverwallShoot;
			}
			// Offwall Aim Stand
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Stand Aim.Offwall Aim")) 
			{
				// Corner Aim
				return ShootEnum.CoverStandOffwallShoot;
			}
			// Offwall Aim Crouch
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Crouch Aim.Offwall Aim")) 
			{
				// Corner Aim Crouch
				return ShootEnum.CoverCrouchOffwallShoot;
			}
			// Stand Aim
			// Stand Right Corner
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Stand Aim.Right Corner Aim")) 
			{
				// Corner Aim
				return ShootEnum.CoverStandRightCornerShoot;
			}
			// Crouch Aim
			// Crouch Right Corner
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Crouch Aim.Right Corner Aim")) 
			{
				// Corner Aim Crouch
				return ShootEnum.CoverCrouchRightCornerShoot;
			}
			// Stand Aim
			// Stand Left Corner
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Stand Aim.Left Corner Aim")) 
			{
				// Corner Aim
				return ShootEnum.CoverStandLeftCornerShoot;
			}
			
			// Crouch Aim
			// Crouch Left Corner
			else if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Crouch Aim.Left Corner Aim")) 
			{
				// Corner Aim Crouch
				return ShootEnum.CoverCrouchLeftCornerShoot;		
			}
		}

		Debug.LogWarning("Could not determine shoot enum. Defaulting to stand shoot.");
		return ShootEnum.StandShoot;
	}

	[RPC]	public	void 	ActivateRadioGadget()
	{
		animator.SetTrigger ("RadioGadget");	
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("ActivateRadioGadget", PhotonTargets.Others );
		}
	}

	/// <summary>
	/// Outside cover the agent snaps to face the camera's forward flattened onto the XZ plane,
	/// using the AgentCameraController instance of whichever client runs this.
	/// </summary>
	[RPC]	public 	void 	Throw(float throwAngle)
	{
		if (!coverController.inCover)
		{
			this.transform.rotation = Quaternion.LookRotation(MiscUtils.NormalizeXZ(AgentCameraController.instance.transform.forward));
		}

		animator.SetFloat 	("ThrowAngle", 	throwAngle);
		animator.SetTrigger	("Throw");

		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("Throw", PhotonTargets.Others, throwAngle );
		}
	}

	/// <summary>
	/// Unlike the owner-forward actions, this broadcasts to All, sender included, so in multiplayer
	/// the local trigger also arrives through Photon, while single-player calls the trigger
	/// directly. The state check avoids re-triggering while a holster is already under way.
	/// </summary>
	public void StartHolster()
	{
		if (!InHolterState())
		{
			if (GameInfo.IsMulti())
			{
				photonView.RPC("HolsterTrigger", PhotonTargets.All);
			}
			else
			{
				HolsterTrigger();
			}
		}
	}

	[RPC]	protected	void	HolsterTrigger()
	{
		animator.SetTrigger	("Holster");
	}
	
	/// <summary>
	/// Same All-broadcast scheme as StartHolster, skipped while an unholster state is current.
	/// </summary>
	[RPC]	public	void	StartUnholster()
	{
		if (!InUnholsterState())
		{
			if (GameInfo.IsMulti())
			{
				photonView.RPC("UnholsterTrigger", PhotonTargets.All);
			}
			else
			{
				UnholsterTrigger();
			}
		}
	}
	
	[RPC]	protected	void	UnholsterTrigger()
	{
		animator.SetTrigger	("Unholster");
	}

	/// <summary>
	/// Same All-broadcast scheme, skipped while already switching weapons.
	/// </summary>
	public	void	StartSwitchWeapons()
	{
		if (!InSwitchWeaponsState())
		{
			if (GameInfo.IsMulti())
			{
				photonView.RPC("SwitchWeaponsTrigger", PhotonTargets.All);
			}
			else
			{
				SwitchWeaponsTrigger();
			}
		}
	}

	[RPC]	protected	void	SwitchWeaponsTrigger()
	{
		animator.SetTrigger	("SwitchWeapons");
	}

	// Pick up
	[RPC]	public void		PickUpItem(Vector3 itemLocation)
	{
		// Height of the item relative to the agent's root: an item at y 1.2 and an agent at y 0.5
		// give 0.7.
		animator.SetFloat 		("PickUpHeight", 		itemLocation.y - transform.position.y);
		animator.SetTrigger 	("PickUp");	
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("PickUpItem", PhotonTargets.Others, itemLocation);
		}
	}
	
	//Weapon handling code 
	[RPC] public		void		PickUpWeapon()
	{
		// Acts, and forwards, only while layer 2 is in Holstered; in any other state the call does
		// nothing.
		if (animator.GetCurrentAnimatorStateInfo(2).IsName("Upper Body Layer.Holstered"))
		{
			animator.SetTrigger	("PickUpWeapon");
			
			if (photonView.isMine && GameInfo.IsMulti())
			{
				// Im the player syincing my agent Sync this command with all other players   
				photonView.RPC("PickUpWeapon", PhotonTargets.Others);
			}
		}
	}
	
	
	/// <summary>
	/// CheckAIBark_TakeDown runs on every client that executes this, but returns at once unless
	/// this is the master client.
	/// </summary>
	[RPC]	public	void 	StartLethalTakedown(float takedownMode)
	{

		CheckAIBark_TakeDown(true);

		animator.SetTrigger	("LethalTakedown");
		animator.SetFloat 	("TakedownMode", takedownMode);
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("StartLethalTakedown", PhotonTargets.Others, takedownMode );
		}	
	}

	/// <summary>
	/// Schedules the takedown bark 1 s ahead. A draw at 0.5 picks between the post-takedown bark,
	/// which waits for the takedown to end, and the timed one, and the lethal flag picks the line.
	/// </summary>
	protected void CheckAIBark_TakeDown(bool islethal)
	{
		if(!PhotonNetwork.isMasterClient)
			return;

		endTime				= Time.time + 1.0f;
		_isPostTakeDown 	= UnityEngine.Random.Range(0f, 1f) >= 0.5f;
		_isLethalTKD 		= islethal;

		// Probability
		_showAIBark = UnityEngine.Random.Range(0f, 1f) <= probabilityBark;
	}
	
	[RPC]	public	void 	StartNonlethalTakedown(float takedownMode)
	{
		CheckAIBark_TakeDown(false);

		animator.SetTrigger	("NonlethalTakedown");
		animator.SetFloat 	("TakedownMode", takedownMode);
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("StartNonlethalTakedown", PhotonTargets.Others, takedownMode );
		}
	}

	//Climbing code 

	public void StartVault(ObstacleTypes newObstacleType, Vector3 newObstacleCenter, Vector3 newDropCenter, Quaternion newObstacleRotation)
	{
		 // The obstacle data is stored before the trigger, so ClimbTargetMatching has targets once
		 // the vault state starts. The enum is sent as an int, and the int overload below converts
		 // it back.
		 obstacleType 	= newObstacleType;
		 obstacleCenter 	= newObstacleCenter;
		 dropCenter 	= newDropCenter;
		 obstacleRotation = newObstacleRotation;
		float newClimbHeight    = GetDescreteObstacleHeight(newObstacleType);
		
		animator.SetTrigger	("Vault");

		animator.SetFloat  	("ClimbHeight",  newClimbHeight);
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("StartVault", PhotonTargets.Others,(int) newObstacleType,  newObstacleCenter, newDropCenter, newObstacleRotation);
		}
	}

	/// <summary>
	/// RPC entry for StartVault; it re-enters the public overload, which does not forward again on
	/// receivers because isMine is false there.
	/// </summary>
	[RPC]
	protected void 	StartVault(int newObstacleType, Vector3 newObstacleCenter, Vector3 newDropCenter, Quaternion newObstacleRotation)
	{
		StartVault( (ObstacleTypes) newObstacleType, newObstacleCenter, newDropCenter, newObstacleRotation);
	}

		
	public void 		StartMantle(ObstacleTypes newObstacleType, Vector3 newObstacleCenter, Quaternion newObstacleRotation)
	{
		obstacleType 		= newObstacleType;
		obstacleCenter 		= newObstacleCenter;
		obstacleRotation 	= newObstacleRotation;
		float    climbHeight    			= GetDescreteObstacleHeight(newObstacleType);

		animator.SetTrigger	("Mantle");

		animator.SetFloat  	("ClimbHeight",  climbHeight);

		// A mantle stores no drop center; the mantle branch of ClimbTargetMatching uses only
		// obstacleCenter, through MatchTargetRightHand.
		if (photonView.isMine && GameInfo.IsMulti())
		{
			// Im the player syincing my agent Sync this command with all other players   
			photonView.RPC("StartMantle", PhotonTargets.Others,(int)newObstacleType,  newObstacleCenter, 	newObstacleRotation);
		}	
	}

	/// <summary>
	/// RPC entry for StartMantle, casting the int back to ObstacleTypes.
	/// </summary>
	[RPC]	
	public 		void 	StartMantle(int 	newObstacleType, 
									Vector3 	newObstacleCenter, 
									Quaternion 	newObstacleRotation)
	{
		StartMantle( (ObstacleTypes)newObstacleType, newObstacleCenter,  newObstacleRotation);
	}

	/// <summary>
	/// Maps the obstacle type to the "ClimbHeight" float: CM50 gives 0.5, CM100 1.0, CM150 1.5, and
	/// any other type 2.0.
	/// </summary>
	protected float GetDescreteObstacleHeight(ObstacleTypes newObstacleType)
	{
		switch(newObstacleType)
		{
		case ObstacleTypes.CM50:
			return 0.5f;
		case ObstacleTypes.CM100:
			return 1.0f;
		case ObstacleTypes.CM150:
			return 1.5f;
		default:
			return 2.0f;
		}
	}

	/// <summary>
	/// Called from Update each frame. Each branch waits until layer 0 is out of its transition,
	/// then turns the agent toward obstacleRotation with a lerp factor of 4×deltaTime per frame
	/// while MatchTarget pulls a body part onto the stored targets.
	/// </summary>
	protected	void 	ClimbTargetMatching()
	{
		if (InMantleState() && !animator.IsInTransition(0))
		{	
			// Rotation adjustment
			transform.rotation = Quaternion.Lerp(transform.rotation, obstacleRotation, Time.deltaTime * 4.0f);
			
			// Each obstacle type pairs its own right-hand offset with its own normalized time
			// window; the final else covers any other type.
			if (obstacleType == ObstacleTypes.CM50)
			{
				MatchTargetRightHand(new Vector3(-0.2590227f, -0.75f, 0.01612854f), 	0.400f, 0.610f);
			}
			else if (obstacleType == ObstacleTypes.CM100)
			{
				MatchTargetRightHand(new Vector3(-0.2843924f, -0.02106816f, -0.06628799f), 	0.100f, 0.207f);	// B
			}
			else if (obstacleType == ObstacleTypes.CM150)
			{
				MatchTargetRightHand(new Vector3(-0.2440653f, -0.02428591f, -0.06754875f), 	0.290f, 0.380f);	// B
			}
			else
			{
				MatchTargetRightHand(new Vector3(-0.2033386f, 0.09378242f, 0.1127338f), 	0.270f, 0.300f); // B
			}
		}

		if (InVaultState() && !animator.IsInTransition(0))
		{
			// Rotation adjustment
			transform.rotation = Quaternion.Lerp(transform.rotation, obstacleRotation, Time.deltaTime * 4.0f);

			if (obstacleType == ObstacleTypes.CM50)
			{
				// First part, landing before the crate.
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.5f) 
				{
					Vector3 offset = new Vector3(0.0001425743f, 0.0f, -0.01747131f); // B
					// TransformDirection turns the offset from agent-local into world space before
					// subtracting it, so the target stays right whichever way the agent faces.
					Vector3 correctedForThisRotation = obstacleCenter - transform.TransformDirection (offset);
					
					animator.MatchTarget (correctedForThisRotation, 
					                      obstacleRotation, 
					                      AvatarTarget.RightFoot,
					                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
					                      0.245f, 0.39f);
				} 
				else // Then we land on the second pohase to land on the floor
				{
					Vector3 offset = new Vector3(-0.09637761f, 0.0003269108f, 0.1597786f); // B
					Vector3 correctedForThisRotation = dropCenter - transform.TransformDirection (offset);
					
					animator.MatchTarget (correctedForThisRotation, 
					                      obstacleRotation, 
					                      AvatarTarget.RightFoot,
					                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
					                      0.684f, 0.752f);
				}
			}
			else if (obstacleType == ObstacleTypes.CM100)
			{
				// CM100 and larger types match the right hand in the first half and the right foot
				// in the second, while CM50 matches the right foot in both halves.
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.5f) 
				{
					// Only target levitation
					Vector3 offset = new Vector3(-0.26f, -0.03f, 0.01f);
					Vector3 correctedForThisRotation = obstacleCenter - transform.TransformDirection (offset);
					
					animator.MatchTarget (correctedForThisRotation,
					                      obstacleRotation,
					                      AvatarTarget.RightHand,
					                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
					                      0.080f, 0.147f); // B
				}
				else
				{
					Vector3 offset = new Vector3(-0.09370518f, -0.0198161f, 0.1279354f); // B
					Vector3 correctedForThisRotation = dropCenter - transform.TransformDirection (offset);
						
					animator.MatchTarget (correctedForThisRotation, 
						                      obstacleRotation, 
						                      AvatarTarget.RightFoot,
						                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
						                      0.630f, 0.744f); // B
				}
			}
			else if (obstacleType == ObstacleTypes.CM150)
			{
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.5f) 
				{
					// Only target levitation
					Vector3 offset = new Vector3(-0.2475872f, -0.0384091f, 0.05432129f); // B
					Vector3 correctedForThisRotation = obstacleCenter - transform.TransformDirection (offset);
					
					animator.MatchTarget (correctedForThisRotation, 
					                      obstacleRotation,
					                      AvatarTarget.RightHand,
					                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
					                      0.231f, 0.253f); // B
				}
				else
				{
					Vector3 offset = new Vector3(-0.1077642f, -0.1032295f, 0.1170387f); // B
					Vector3 correctedForThisRotation = dropCenter - transform.TransformDirection (offset);
						
					animator.MatchTarget (correctedForThisRotation, 
						                      obstacleRotation, 
						                      AvatarTarget.RightFoot,
						                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
						                      0.734f, 0.798f); // B
				}
			}
			else
			{
				if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 0.5f) 
				{
					Vector3 offset = new Vector3(-0.2065601f, -0.05565643f, 0.1418972f); // B
					Vector3 correctedForThisRotation = obstacleCenter - transform.TransformDirection (offset);
					
					animator.MatchTarget (correctedForThisRotation, 
					                      obstacleRotation,
					                      AvatarTarget.RightHand,
					                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
					                      0.180f, 0.220f);  // B
				}
				else
				{
					Vector3 offset = new Vector3(-0.09906197f, -0.2937158f, 0.02153778f); // B
					Vector3 correctedForThisRotation = dropCenter - transform.TransformDirection (offset);
						
					animator.MatchTarget (correctedForThisRotation, 
						                      obstacleRotation, 
						                      AvatarTarget.RightFoot,
						                      new MatchTargetWeightMask (new Vector3 (1.0f, 1.0f, 1.0f), 0.0f), 
						                      0.630f, 0.710f);  // B
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same local-offset subtraction as the vault branches; Quaternion.identity is passed
	/// as the rotation, but the mask's rotation weight of 0 leaves it without effect.
	/// </summary>
	protected	void 	MatchTargetRightHand(Vector3 offset, float start, float end)
	{
		Vector3 correctedForThisRotation = obstacleCenter - transform.TransformDirection(offset);
		
		animator.MatchTarget(correctedForThisRotation, 
		                     Quaternion.identity, 
		                     AvatarTarget.RightHand,
		                     new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 0.0f), 
		                     start, end);
	}

	/// <summary>
	/// Triggers locally and forwards from the owner only, and skips the call while a reload state
	/// is current on layer 2.
	/// </summary>
	public	void		StartReload()
	{
		if (!InReloadState())
		{	
			TriggerReload();

			if (photonView.isMine && GameInfo.IsMulti())
			{
				photonView.RPC("TriggerReload", PhotonTargets.Others);
			}	
		}
	}
	
	[RPC]	protected	void	TriggerReload()
	{
		animator.SetTrigger("Reload");
	}
	

	
	/// <summary>
	/// This one, ForceHolster and the lock-picking actions forward whenever the view is owned,
	/// without the IsMulti check the other actions use.
	/// </summary>
	[RPC]	public	void 	DropWeapon()
	{
		animator.SetTrigger	("DropWeapon");
		
		if (photonView.isMine)
		{
			photonView.RPC ("DropWeapon", PhotonTargets.Others );
		}
	}
	
	[RPC]	public	void 	ForceHolster()
	{
		animator.SetTrigger	("ForceHolster");
		
		if (photonView.isMine)
		{
			photonView.RPC ("ForceHolster", PhotonTargets.Others );
		}
	}
	
	
	/// <summary>
	/// The side is stored for the LockPickingSide property and passed to the Animator as a float.
	/// </summary>
	[RPC]	public	void 	StartLockPicking(int newLockPickingSide)
	{
		lockPickingSide = newLockPickingSide;
		animator.SetTrigger	("StartLockPicking");
		animator.SetFloat 	("LockPickingSide", (float)newLockPickingSide);

		if(photonView.isMine)
		{
			photonView.RPC ("StartLockPicking", PhotonTargets.Others, newLockPickingSide);
		}
	}
	
	[RPC]	public	void 	StopLockPicking()
	{
		animator.SetTrigger	("StopLockPicking");

		if (photonView.isMine)
		{
			photonView.RPC ("StopLockPicking", PhotonTargets.Others);
		}

	}
	
	[RPC]	public	void 	LockPickingCharge(bool lockPickingSuccess)
	{
		// The success flag is set before the trigger, so transitions fired by the trigger read the
		// new value.
		animator.SetBool 	("LockPickingSuccess", 	lockPickingSuccess);
		animator.SetTrigger	("LockPickingCharge");
		
		if (photonView.isMine)
		{
			photonView.RPC ("LockPickingCharge", PhotonTargets.Others, lockPickingSuccess);
		}
	}
	
	/// <summary>
	/// Forwards whenever in multiplayer, without an ownership check; receivers run
	/// TriggerTurnOnTheSpot directly, so nothing is sent on from them.
	/// </summary>
	public void TurnOnTheSpot(float angle)
	{
		if (!InTurnOnTheSpotState())
		{
			TriggerTurnOnTheSpot(angle);
			
			if (GameInfo.IsMulti())
			{
				photonView.RPC ("TriggerTurnOnTheSpot", PhotonTargets.Others, angle);
			}
		}
	}
	
	/// <summary>
	/// The goal is the current rotation turned about world up by angle degrees: facing yaw 0 with
	/// angle 90 gives yaw 90. Each client computes it from its own rotation at trigger time.
	/// </summary>
	[RPC]	protected	void	TriggerTurnOnTheSpot(float angle)
	{
		animator.SetTrigger	("TurnOnTheSpot");
		animator.SetFloat 	("TurnOnTheSpotAngle", 	angle);
		
		turnOnTheSpotRotation = transform.rotation * Quaternion.AngleAxis(angle, Vector3.up);
	}
	
	/// <summary>
	/// Rotates only while a turn state is current, layer 0 is in a transition and speed exceeds
	/// 0.1, using a lerp factor of 8×deltaTime per frame.
	/// </summary>
	public void 		MatchTurnTarget()
	{
		// If the animator has been set to turnon the spot and it has started transitioning into
		// the turn then start rotating towards the goal 
		if (InTurnOnTheSpotState() && animator.IsInTransition(0) && locomotionController.speed > 0.1f)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, 
			                                     turnOnTheSpotRotation, 
			                                     8.0f * Time.deltaTime);
		}
	}
	
	[RPC]	public	void	StartFall()
	{
		// Ignored while already falling or climbing; an ignored call forwards nothing.
		if (!InFallingState() && !InClimbState()) // can fall anytime but climbing
		{
			animator.SetTrigger("Fall");	
			
			if (photonView.isMine && GameInfo.IsMulti())
			{
				photonView.RPC("StartFall", PhotonTargets.Others);
			}
		}
	}
	
	[RPC]	public	void	StartLanding(bool hardFall)
	{
		// HardFall is set before the Land trigger, so the landing transition reads it.
		animator.SetBool 	("HardFall", 	hardFall);
		animator.SetTrigger("Land");
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("StartLanding", PhotonTargets.Others, hardFall);
		}
	}
	
	/// <summary>
	/// Matches the root to enterCoverPosition, facing along enterCoverNormal with full rotation
	/// weight, between 10% and 80% of the state; skipped during transitions.
	/// </summary>
	protected	void	EnterCoverTargetMatching()
	{
		if (InEnterCoverState() && !IsInTransition())
		{
			Debug.DrawRay(enterCoverPosition + Vector3.up, enterCoverNormal, Color.yellow);
			
			Vector3		matchPos 			= enterCoverPosition;
			Quaternion	matchRot 			= Quaternion.LookRotation(enterCoverNormal);
			animator.MatchTarget(matchPos, 
			                     matchRot, 
			                     AvatarTarget.Root,
			                     new MatchTargetWeightMask(Vector3.one, 1), 
			                     0.100f, 0.8f);
		}
	}
	
	/// <summary>
	/// Rotation weight 0 means only position is matched, from 15% of the state to MatchTarget's
	/// default end at 100%.
	/// </summary>
	private void	CoverSwitchTargetMatching()
	{
		if (InSwitchCoverState() && !animator.IsInTransition(0))
		{
			Debug.DrawRay(switchCoverPosition, Vector3.up * 2, Color.yellow);

			animator.MatchTarget(switchCoverPosition, 
			                     switchCoverRotation, 
			                     AvatarTarget.Root,
			                     new MatchTargetWeightMask(Vector3.one, 0), 
			                     0.15f);
		}
	}	
	
	[RPC]
	public		void		ReverseLeft()
	{
		// These four turn triggers carry no arguments and follow the owner-forward pattern.
		animator.SetTrigger("ReverseLeft");
		
		if (GameInfo.IsMulti() && photonView.isMine)
		{
			photonView.RPC("ReverseLeft", PhotonTargets.Others);
		}
	}
	
	[RPC]
	public		void		ReverseRight()
	{
		animator.SetTrigger("ReverseRight");
		
		if (GameInfo.IsMulti() && photonView.isMine)
		{
			photonView.RPC("ReverseRight", PhotonTargets.Others);
		}
	}
	
	[RPC]
	public		void		HardTurnLeft()
	{
		animator.SetTrigger("HardTurnLeft");
		
		if (GameInfo.IsMulti() && photonView.isMine)
		{
			photonView.RPC("HardTurnLeft", PhotonTargets.Others);
		}
	}
	
	[RPC]
	public		void		HardTurnRight()
	{
		animator.SetTrigger("HardTurnRight");
		
		if (GameInfo.IsMulti() && photonView.isMine)
		{
			photonView.RPC("HardTurnRight", PhotonTargets.Others);
		}
	}
	
	[RPC]
	public		void		Impact(Vector3 impactDirection)
	{
		// Plays only from plain idle or move states; in any other state, cover and aim included,
		// the impact is ignored and not forwarded. The raw world direction is forwarded, so each
		// receiver converts it against its own transform.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Sneak.Sneak Idle") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Sneak.Sneak Walk") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Walk.Walk Idle") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Walk.Walk") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Run.Run Idle") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Run.Run") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Idle") ||
		    animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Move"))
		{			
			int direction = MiscUtils.GetDirectionInt (transform, impactDirection);
			
			animator.SetTrigger("Impact");
			animator.SetFloat("ImpactDirection", direction);
			
			if (GameInfo.IsMulti() && photonView.isMine)
			{
				// Im the player syincing my agent Sync this command with all other players   
				photonView.RPC("Impact", PhotonTargets.Others, impactDirection );
			}
		}
	}

	[RPC]
	public void		Surrender()
	{
		animator.SetTrigger("Surrender");
		
		if (photonView.isMine && GameInfo.IsMulti())
		{
			photonView.RPC("Surrender", PhotonTargets.Others);
		}
	}

	/// <summary>
	/// Picks the lethal or nonlethal bark line from _isLethalTKD; the playback context handed back
	/// is discarded.
	/// </summary>
	protected void PlayTakeDownBark() 
	{
		CPlaybackContext outCPBK;
		if(_isLethalTKD)
		{
			ConversationHandler.instance.PlayAIBark(ConversationAIBarks.BarkXML.Katya, CName.PCAITakedownLethal, this.gameObject, out outCPBK);
		}
		else
		{
			ConversationHandler.instance.PlayAIBark(ConversationAIBarks.BarkXML.Katya, CName.PCAITakedownNonlethal, this.gameObject, out outCPBK);
		}
	}

	/// <summary>
	/// Post-takedown counterpart of PlayTakeDownBark, chosen the same way; it is virtual, so a
	/// subclass may replace it.
	/// </summary>
	protected virtual 	void EventPlayTakeDownBarkPost() 
	{		
		CPlaybackContext outCPBK;

		if(_isLethalTKD)
		{
			ConversationHandler.instance.PlayAIBark(ConversationAIBarks.BarkXML.Katya, CName.PCAITakedownLethalPost, this.gameObject, out outCPBK);
		}
		else
		{
			ConversationHandler.instance.PlayAIBark(ConversationAIBarks.BarkXML.Katya, CName.PCAITakedownNonlethalPost, this.gameObject, out outCPBK);
		}
	}	

	public void OnDoneCharging() 
	{
		LockPickingHUD.instance.waitForAnimation = false;
	}

	/// <summary>
	/// Reset runs on the start timer whenever the agent is not in plain idle outside dialog, or
	/// wears the excluded outfit, and again after each StartIdleVariation trigger. Inside the
	/// variation idle state the second timer picks a new index; integer Random.Range excludes its
	/// max, giving 0–1 crouched and 0–3 standing.
	/// </summary>
	void UpdateIdleVariation()
	{
		if(agentInit.outfitType != AgentEnum.KatyaParty && !ConversationHandler.IsInDialog() && animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Idle"))
		{
			if(idleVariationStartTimer.Check())
			{
				animator.SetTrigger("StartIdleVariation");
				idleVariationStartTimer.Reset();
			}
		}
		else
		{
			idleVariationStartTimer.Reset();
		}

		if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle Variation.Idle Variation Idle"))
		{
			if(idleVariationTimer.Check())
			{
				idleVariation = locomotionController.isCrouching ? UnityEngine.Random.Range(0, 2) : UnityEngine.Random.Range(0, 4);
				idleVariationTimer.Reset();
			}
		}
	}

	/// <summary>
	/// Update's fallback calls this. It fires the current weapon's visual from the local avatar
	/// toward the conversation's takedown target, then kills with ShotUnconscious for Airfoil ammo
	/// and ShotDead for any other ammo; without a weapon it only logs, and it does nothing but log
	/// if the target is no longer conscious.
	/// </summary>
	private void DialogueShootEvent()
	{
		if (ConversationHandler.instance.TakeDownTargetParticipant.AIHealth.IsConscious())
		{
			Weapon myWeapon = GetComponent<AgentWeaponController>().currentWeapon;
			ConversationParticipant dialogTarget = ConversationHandler.instance.TakeDownTargetParticipant;
			if (dialogTarget == null)
			{
				Debug.LogError("No target selected for the dialog shoot event");
				return;
			}
			Vector3 direction = dialogTarget.Transform.position - GameInfoHelper.GetMyAvatar().transform.position;
			Debug.Log("Calling DialogNonLethalTakedownEvent");
			if (myWeapon)
			{
				myWeapon.StartLocalFireVA(direction.normalized);
				AmmunitionType	ammoType 			= myWeapon.currentMagazine.ammoType;
				switch (ammoType)
				{
				case AmmunitionType.Airfoil:
					dialogTarget.Kill(IncapacitationType.ShotUnconscious, direction.normalized);
					break;

				default:
					dialogTarget.Kill(IncapacitationType.ShotDead, direction.normalized);
					break;
				}
			}
			else
			{
				Debug.LogError("You cannot kill someone without a gun!");
			}
		}
		else
		{
			Debug.Log("Calling DialogueShootEvent but the AI is already dead");
		}
	}

	/// <summary>
	/// Kills the conscious takedown target with LethalTakedown and a zero direction.
	/// </summary>
	private void DialogLethalTakedownEvent()
	{
		if (ConversationHandler.instance.TakeDownTargetParticipant.AIHealth.IsConscious())
		{
			ConversationParticipant dialogTarget = ConversationHandler.instance.TakeDownTargetParticipant;
			if (dialogTarget == null)
			{
				Debug.LogError("No target selected for the dialog shoot event");
				return;
			}
			Debug.Log("Calling DialogLethalTakedownEvent");
			dialogTarget.Kill(IncapacitationType.LethalTakedown, Vector3.zero);
		}
		else
		{
			Debug.Log("Calling DialogLethalTakedownEvent but the AI is already dead");
		}
	}

	/// <summary>
	/// Knocks the target out rather than killing it, passing the normalized direction from the
	/// local avatar to the target.
	/// </summary>
	private void DialogNonLethalTakedownEvent()
	{
		if (ConversationHandler.instance.TakeDownTargetParticipant.AIHealth.IsConscious())
		{
			ConversationParticipant dialogTarget = ConversationHandler.instance.TakeDownTargetParticipant;
			if (dialogTarget == null)
			{
				Debug.LogError("No target selected for the dialog shoot event");
				return;
			}
			Debug.Log("Calling DialogNonLethalTakedownEvent");
			Vector3 direction = (dialogTarget.Transform.position - GameInfoHelper.GetMyAvatar().transform.position).normalized;
			dialogTarget.Knockout(IncapacitationType.NonlethalTakedown, direction);
		}
		else
		{
			Debug.Log("Calling DialogNonLethalTakedownEvent but the AI is already dead");
		}
	}

	/// <summary>
	/// Plays only the weapon's visual fire toward the target; it checks no consciousness and
	/// applies no damage.
	/// </summary>
	private void DialogueShootEffectEvent()
	{
		Weapon myWeapon = GetComponent<AgentWeaponController>().currentWeapon;
		ConversationParticipant dialogTarget = ConversationHandler.instance.TakeDownTargetParticipant;
		if (dialogTarget == null)
		{
			Debug.LogError("No target selected for the dialog shoot event");
			return;
		}
		Vector3 direction = dialogTarget.Transform.position - GameInfoHelper.GetMyAvatar().transform.position;

		if (myWeapon)
		{
			myWeapon.StartLocalFireVA(direction.normalized);
		}
	}

	// Necesary for multiplayer sync
	public void SyncAttitude(bool istransition, int newAttitudeIndex, int isTransitionReversed = 0, int transitionType = 0)
	{
		// The value is applied locally first. Only the server or the owner records it for late
		// joiners and broadcasts it. The GameInfo.IsAlnevan case returns before recording or
		// sending.
		if (!istransition)
		{
			// A non-transition sets the posture index; a transition sets direction and type, with
			// the int direction widened to float for InversePosture. SyncAttitude_RPC repeats both
			// branches, so the two must change together.
			animator.SetInteger("DialogPostureType", newAttitudeIndex);
			animator.SetTrigger("StartPosture");
		}
		else
		{
			animator.SetFloat("InversePosture", isTransitionReversed);
			animator.SetInteger("DialogPostureTransitionType", transitionType);
			animator.SetTrigger("StartPostureTransition");
		}

		if (GameInfo.IsAlnevan)
		{
			return;
		}
		// Keeping only the latest call means RequestInitialSync replays the most recent attitude
		// and nothing earlier.
		if (GameInfo.isServer || photonView.isMine)
		{
			this.isInAttitude = true;
			this.lastAttitudeStruct = new LastAttitudeStruct(istransition,newAttitudeIndex,isTransitionReversed,transitionType);
			photonView.RPC("SyncAttitude_RPC", PhotonTargets.Others,
			               istransition,
			               newAttitudeIndex, 
			               isTransitionReversed, 
			               transitionType);
		}
	}
	
	/// <summary>
	/// Receiver side: applies the same Animator parameters without recording or forwarding them.
	/// </summary>
	[RPC]
	public void SyncAttitude_RPC(bool istransition, int newAttitudeIndex, int isTransitionReversed, int transitionType)
	{
		Debug.Log("Synching Attitude RPC received");
		if (!istransition)
		{
			animator.SetInteger("DialogPostureType", newAttitudeIndex);
			animator.SetTrigger("StartPosture");
		}
		else
		{
			animator.SetFloat("InversePosture", isTransitionReversed);
			animator.SetInteger("DialogPostureTransitionType", transitionType);
			animator.SetTrigger("StartPostureTransition");
		}
	}

	public void TriggerBlinking()
	{
		animator.SetTrigger("Blinking");
	}

	public void GunPropShow(int gunType)
	{
	}

	public void GunPropHide()
	{
	}

	public void GunPropDrop()
	{
	}

	/// <summary>
	/// Plays the stab sound and the knife's Stab, then parents the knife to the right shoulder
	/// joint of the first "AI"-tagged object whose AIConversationInfo BindName equals the literal,
	/// so it moves with that bone. LINQ's First throws if no object matches.
	/// </summary>
	public void EndgameSpecialStab()
	{
		TakedownController 	tdcontroller 	= this.GetComponent<TakedownController>();
		tdcontroller.TriggerTakedownSound("Knife Stab");
		GameObject 			knife			= tdcontroller.KnifeGO;
		knife.GetComponent<Knife>().Stab();
		GameObject grishin = GameObject.FindGameObjectsWithTag("AI").First(x => x.GetComponent<AIConversationInfo>().BindName.Equals("Grishin"));
		knife.transform.parent = grishin.GetComponent<Joints>().rightShoulder;
	}

	/// <summary>
	/// LateUpdate calls this each frame before the mission starts, holding the locomotion blends at
	/// zero.
	/// </summary>
	public void ResetSpeedAndDirection()
	{
		animator.SetFloat("Speed", 0);
		animator.SetFloat("ISpeed", 0);
		animator.SetFloat("Direction", 0);
		animator.SetFloat("IDirection", 0);
	}

	/// <summary>
	/// Set by CheckEventFallBack and read by the fallback switch in Update.
	/// </summary>
	private ConversationAnimationsHandler.Gesture gestureType;
	/// <summary>
	/// Static, so one flag is shared by all instances: one CheckEventFallBack call arms the
	/// fallback for each of them, and the first one to fire clears it for all.
	/// </summary>
	private static bool checkEventFallBack = false;
	/// <summary>
	/// Arms the dialog fallback; Update measures its delay from StartedGestureTime, which this
	/// method does not set.
	/// </summary>
	public void CheckEventFallBack(ConversationAnimationsHandler.Gesture gesture)
	{
		this.gestureType = gesture;
		checkEventFallBack = true;
	}
}
