/*
 * Drives a networked AI character's Animator. On the server or owner it turns locomotion, health,
 * weapon and cover data into animator parameters every frame. Its many RPC methods set triggers
 * locally and, when called on the owner in multiplayer, forward themselves to the other clients.
 * Remote copies turn off root motion, ask the master client for a snapshot, and then receive
 * direction, speed, move mode, aiming and look through OnPhotonSerializeView. Query methods report
 * which state or tag animator layer 0 (sometimes layer 3) is in, and other code uses them to gate
 * actions. Dialog support hooks ConversationHandler events to change the sync mode, turn the AI,
 * replay postures and resume an act afterwards.
 */
using UnityEngine;
using Character.Animation;

public class AIAnimationController : Photon.MonoBehaviour {

	private const float InterpolationBackTime = 0.2f;
	/// <summary>
	/// Used for two things: the interval of actTimer for idle variations, and the seconds a neutral
	/// lethal takedown gesture may run before Update fires the fallback kill.
	/// </summary>
	private const float TIMELETHALTK = 1.0f;
	/// <summary>
	/// Done means no unholster is being tracked. The unholster RPCs set Initianted, and Update
	/// moves it on from there.
	/// </summary>
	public AnimationSequence unholsterSequence = AnimationSequence.Done;

	private int stateCount;
	private float syncTimer;

	//Cache
	[HideInInspector]
	public Animator animator;
	AILocomotionController locomotionController;
	AIHealth health;
	AIWeaponController weaponController;
	AICoverController coverController;
	AIKnowledge knowledge;
	CharacterController characterController;
	UnityEngine.NavMeshAgent navMeshAgent;
	WaypointController waypointController;
	/// <summary>
	/// Added to the animator's GameObject by ReferenceAnimator, so it stays null until that has
	/// run.
	/// </summary>
	public Character.Animation.AnimationEventCollector Events {get; private set;}

	// Keep synced	
	float look;
	/// <summary>
	/// While lookTimer is positive, look holds -1 or 1. The server's Update resets it to 0 once the
	/// timer runs out, and OnPhotonSerializeView sends it to remotes.
	/// </summary>
	float lookTimer;
	[HideInInspector]
	public float sweep;

	//Cover matching target
	Vector3 coverPosition;
	Quaternion coverRotation;
	/// <summary>
	/// Paces StartVariation calls while idling in an act, blind loop or gassed loop.
	/// </summary>
	LogicTimer actTimer;

	public AIGender gender;


	//Act props
	GameObject propCigarette;

	/// <summary>
	/// Created lazily on first use in HandleAimVariations, with the arguments 2 and 5.
	/// </summary>
	LogicTimer variationTimer;

	public bool HasRifle { get { return hasRifle; } }

	//Conversation system related
	bool turnDuringDialog;
	/// <summary>
	/// Target yaw in degrees for the dialog turn that the server's Update performs.
	/// </summary>
	float turnAngle;
	readonly networkState[] stateBuffer = new networkState[20];
	/// <summary>
	/// InActState from the previous CleanUpAct call, kept so leaving an act can be detected as a
	/// true-to-false edge.
	/// </summary>
	bool lastInAct = false;
	/// <summary>
	/// Set once a rifle has been spawned for animation. No shown code clears it, so
	/// CheckIfRifleRequiered spawns at most one rifle per instance.
	/// </summary>
	bool hasRifle = false;

	//Save attitude state for new clients
	bool isInAttitude;
	/// <summary>
	/// Written together with isInAttitude by SyncAttitude on the server or owner.
	/// RequestInitialSync replays it for clients that join mid-dialog, and it stops being replayed
	/// after AfterDialogEvent clears isInAttitude.
	/// </summary>
	LastAttitudeStruct lastAttitudeStruct;
	public bool TurnDuringDialog { get { return turnDuringDialog; } }

	/// <summary>
	/// Caches sibling components. The shown code assigns animator only in ReferenceAnimator, so
	/// that must run before Start, Update or LateUpdate touch the animator.
	/// </summary>
	void Awake() {
		locomotionController = GetComponent<AILocomotionController>();
		health = GetComponent<AIHealth>();
		weaponController = GetComponent<AIWeaponController>();
		coverController = GetComponent<AICoverController>();
		knowledge = GetComponent<AIKnowledge>();
		characterController = GetComponent<CharacterController>();
		navMeshAgent = GetComponent<UnityEngine.NavMeshAgent>();
		waypointController = GetComponent<WaypointController>();
		actTimer = new LogicTimer(TIMELETHALTK);
		joints = GetComponent<Joints>();
	}

	void Start() {
		// A client or non-owner copy takes its position from the network, so root motion is turned
		// off before it asks the master client for a full snapshot. Only the owning instance
		// subscribes to the dialog events.
		if (GameInfo.isClient || !photonView.isMine) {
			animator.applyRootMotion = false;
			photonView.RPC("RequestInitialSync", PhotonTargets.MasterClient);
		} else if (photonView.isMine) {
			ConversationHandler.instance.EnterDialogEvent += StartingDialog;
			ConversationHandler.instance.ExitingDialogEvent += AfterDialogEvent;
		}
	}

	void OnDestroy(){
		// Removing a handler that was never added is a no-op for C# events, so this is harmless on
		// non-owners.
		ConversationHandler.instance.EnterDialogEvent -= StartingDialog;
		ConversationHandler.instance.ExitingDialogEvent -= AfterDialogEvent;
	}

	protected void StartingDialog() {
		// Switches from on-change to continuous unreliable sync for the whole dialog. It also
		// sends a full snapshot so remote copies snap to the exact pose first.
		photonView.synchronization = ViewSynchronization.Unreliable;
		photonView.RPC ("InitialSync", PhotonTargets.Others, transform.position, transform.rotation, locomotionController.speed, locomotionController.direction, (int)locomotionController.moveMode);
	}

	protected void AfterDialogEvent() {
		// Posture state ends with the dialog, so late joiners are no longer sent an attitude
		// replay.
		isInAttitude = false;
		photonView.synchronization = ViewSynchronization.UnreliableOnChange;
	}
	
	/// <summary>
	/// Overwrites the locomotion values and snaps the transform directly, with no smoothing.
	/// </summary>
	[RPC]
	void InitialSync(Vector3 position, Quaternion rotation, float speed, float direction, int moveMode) {
			locomotionController.speed = speed;
			locomotionController.direction = direction;
			locomotionController.moveMode = (AIMoveMode)moveMode;
			transform.position = position;
			transform.rotation = rotation;
	}

	/// <summary>
	/// Runs on the master client and answers everyone in Others, not just the requester. It sends,
	/// in order, the transform and locomotion snapshot, the current ActID if an act is playing, and
	/// the last attitude if one is active.
	/// </summary>
	[RPC]
	void RequestInitialSync() {
		photonView.RPC("InitialSync", PhotonTargets.Others, transform.position, transform.rotation, locomotionController.speed, locomotionController.direction, (int)locomotionController.moveMode);
		if(InActState()){
			photonView.RPC("PlayActRPC", PhotonTargets.Others, animator.GetInteger("ActID"));
		}
		if(isInAttitude){
			Debug.Log("SyncAttitude_RPC sending info about current AI attitude");
			photonView.RPC("SyncAttitude_RPC", PhotonTargets.Others, lastAttitudeStruct.Istransition, lastAttitudeStruct.NewAttitudeIndex, lastAttitudeStruct.IsTransitionReversed, lastAttitudeStruct.TransitionType);
		}
	}

	/// <summary>
	/// Takes the first Animator found in the children. Each call adds another
	/// AnimationEventCollector. On clients it turns off root motion and the NavMeshAgent so
	/// movement comes only from network data.
	/// </summary>
	public void ReferenceAnimator() {
		animator = GetComponentInChildren<Animator>();
		Events =  animator.gameObject.AddComponent<AnimationEventCollector>();
		Events.MainGameObject = animator.gameObject;
		if(GameInfo.isClient) {
			animator.applyRootMotion = false;
			navMeshAgent.enabled = false;
		}
	}

	bool checkEventFallBack;
	/// <summary>
	/// Read by the takedown fallback in Update. CheckEventFallBack does not set it, so it must be
	/// set separately before the fallback is armed.
	/// </summary>
	public float StartedGestureTime;
	ConversationAnimationsHandler.Gesture gestureType;

	Joints joints;

	/// <summary>
	/// Unholster tracking moves Initianted to Playing on entering an Unholster-tagged state and
	/// Playing to Done on leaving it. Initianted, set by the RPCs, waits until the state is
	/// actually entered.
	/// </summary>
	void Update() {
		//---- Unholstering logic ---- 
		if(unholsterSequence == AnimationSequence.Initianted && InUnholsterState()) {
			unholsterSequence = AnimationSequence.Playing;
		}

		if(unholsterSequence == AnimationSequence.Playing && !InUnholsterState()) {
			unholsterSequence = AnimationSequence.Done;
		}

		// All animation logic below is skipped before the mission starts and while the AI is
		// unconscious; the unholster tracking above and the cigarette check below still run.
		if (MissionFlowManager.gameHasStarted && health.IsConscious()) {
			SetLayerWeights();
			if (GameInfo.isServer) {
				//Server updates animation variables        					
				if (lookTimer > 0) {
					lookTimer -= Time.deltaTime;
				} else {
					look = 0;
				}
				
				// After combat, an AI holding an SG551 in Patrol mode is switched to Walk.
				if (knowledge.beenInCombat && locomotionController.moveMode == AIMoveMode.Patrol && weaponController.currentWeapon != null && weaponController.currentWeapon.weaponType == WeaponType.SG551) {
					Debug.LogWarning("Force walk instead of patrol");
					locomotionController.moveMode = AIMoveMode.Walk;
				}

				//Turing during dialog
				if(ConversationHandler.instance.ConversationState != ConversationStates.Dialog){
					turnDuringDialog = false;
				} else if(turnDuringDialog){
					var turnDialogAngle = Quaternion.Euler (0, turnAngle, 0);
					var currentRotation = Quaternion.Euler (0,transform.rotation.eulerAngles.y,0);
					if (Quaternion.Angle (currentRotation, turnDialogAngle) < 1.0f) {
						turnDuringDialog = false;
					}
					transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.Euler (0, turnAngle, 0), Time.deltaTime * 5);

				}

				// Variations and the rifle check run only on the server; StartVariation and the
				// rifle spawn reach clients through their own RPCs.
				HandleAimVariations();
				HandleGenericVariations();
				CheckIfRifleRequiered();
			}

			if (syncTimer > 0) {
				syncTimer -= Time.deltaTime;
			}
			
			// Cover matching and act cleanup run on every instance.
			EnterCoverTargerMatching();
			CleanUpAct();
			// Fallback for a dialog lethal takedown: once more than TIMELETHALTK (1 s) has passed
			// since the gesture started, the target is killed directly. Clearing the flag first
			// makes it fire once. DialogLethalTakedownEvent checks consciousness, so a later
			// animation event only logs.
			if(ConversationHandler.IsInDialog() && checkEventFallBack){
				switch(gestureType){
					case ConversationAnimationsHandler.Gesture.NeutralTakedownLethal:
						if(Time.time - StartedGestureTime > TIMELETHALTK){
							checkEventFallBack = false;
							DialogLethalTakedownEvent();
						}
						break;
				}
			}
		}

		// Hide the cigarette when no longer in an act
		if (propCigarette!=null && propCigarette.activeInHierarchy && !InActState())
			HidePropCigarette();
	}

	/// <summary>
	/// A civilian entering or blending into a RifleAttitude state gets an SG551 in hand. hasRifle
	/// is set before spawning, so following frames do not spawn again.
	/// </summary>
	void CheckIfRifleRequiered(){
		if(InRifleState() && !HasRifle && knowledge.aiType == AIType.Civilian){
			Debug.Log("Spawning rifle");
			WeaponType weapon = WeaponType.SG551;
			hasRifle = true;
			SpawnAnimationWeapon(weapon);
		}
	}

	/// <summary>
	/// Spawns at the origin, then sets the rotation first because the hand offset depends on it.
	/// The root is then moved by minus the attachment joint's offset, so the joint lands on the
	/// hand; if the joint is 0.1 above the root, the root ends 0.1 below the hand. OthersBuffered
	/// lets late joiners receive it too.
	/// </summary>
	Weapon SpawnAnimationWeapon(WeaponType weapon){
		var gun = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, weapon, false, false, false, false, false, false, AmmunitionType.None).GetComponent<Weapon>();
		gun.transform.rotation = joints.rightHand.rotation;
		gun.transform.position = joints.rightHand.position - (gun.handAttachmentJoint.position -  gun.transform.position);
		gun.transform.parent = joints.rightHand;
		gun.InitInventoryWeapon("");
		var view = gun.gameObject.GetPhotonView().viewID;
		photonView.RPC("AddWeaponFromAnimationRPC", PhotonTargets.OthersBuffered, view, gun.weaponType.ToString());
		return gun;
	}

	[RPC]
	void AddWeaponFromAnimationRPC(int viewId, string weaponType){
		// Finds the gun by its view ID and parses the enum from its name. It then repeats the same
		// hand alignment locally, because parenting is not carried over the network.
		var gun = PhotonView.Find(viewId).gameObject.GetComponent<Weapon>();
		var weaponEnum = (WeaponType)System.Enum.Parse(typeof(WeaponType), weaponType);
		gun.weaponType = weaponEnum;
		gun.transform.rotation = joints.rightHand.rotation;
		gun.transform.position = joints.rightHand.position - (gun.handAttachmentJoint.position -  gun.transform.position);
		gun.transform.parent = joints.rightHand;
		gun.InitInventoryWeapon("");
	}

	bool InRifleState(){
		// Checks the next state as well as the current one, so it is already true while blending
		// into the state.
		return animator.GetNextAnimatorStateInfo(0).IsTag("RifleAttitude") || animator.GetCurrentAnimatorStateInfo(0).IsTag("RifleAttitude");
	}

	/// <summary>
	/// Pushes values to the animator every frame. Damp times of 0.25 or 0.5 make the parameters
	/// ease toward their targets instead of jumping. While unconscious only IsConscious is written.
	/// Before the game starts, Speed and Direction are zeroed without damping.
	/// </summary>
	void LateUpdate() {
		if (MissionFlowManager.gameHasStarted) {
			animator.SetBool("IsConscious", health.IsConscious());

			if (!health.IsConscious()) {
				return;
			}

			animator.SetFloat("Speed", locomotionController.speed, 0.25f, Time.deltaTime);
			animator.SetFloat("Direction", locomotionController.direction, 0.25f, Time.deltaTime);
			animator.SetInteger("MoveMode", (int)locomotionController.moveMode);
			animator.SetBool("IsAiming", locomotionController.isAiming);
			animator.SetBool("AimOverwall", locomotionController.aimOverWall);
			animator.SetFloat("StunDuration", health.stunDuration);
			animator.SetFloat("Look", look, 0.5f, Time.deltaTime);
			animator.SetFloat("Sweep", sweep, 0.5f, Time.deltaTime);
			// With no cover controller the angle eases toward 0.
			var coverAngle = coverController != null ? coverController.coverAngle : 0f;
			animator.SetFloat("CoverAngle", coverAngle, 0.25f, Time.deltaTime);
			animator.SetBool("InAct", InActState());
		} else {
			animator.SetFloat("Speed", 0);
			animator.SetFloat("Direction", 0);
		}
	}

	float speed;
	float direction;
	/// <summary>
	/// The read and write branches must stay in the same order: direction, speed, moveMode,
	/// isAiming, look. Any field added on one side has to be added at the same position on the
	/// other. The speed and direction fields exist because Serialize needs ref variables.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

		if (stream.isWriting) {
			
 			direction = locomotionController.direction;
 			speed = locomotionController.speed;
 			stream.Serialize(ref direction);
 			stream.Serialize(ref speed);
			
		}
		else {
			stream.Serialize(ref direction);
 			stream.Serialize(ref speed);
			locomotionController.direction = direction;
			locomotionController.speed = speed;
		}
		
		
		// Sent as an int and cast back to AIMoveMode on the reading side.
		int moveMode = 0;
		if (stream.isWriting) {
			moveMode = (int)locomotionController.moveMode;	
			stream.Serialize(ref moveMode);
		}
		if (stream.isReading) {
			stream.Serialize(ref moveMode);
			locomotionController.moveMode = (AIMoveMode)moveMode;
		}
		
		// One call both writes and reads, depending on the stream's direction.
		stream.Serialize(ref locomotionController.isAiming);
		stream.Serialize(ref look);
	}

	/// <summary>
	/// Sends the ActID only to the joining player, so the player sees an act already in progress.
	/// </summary>
	protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		if(InActState())
		{
			photonView.RPC("PlayActRPC", newPlayer, animator.GetInteger("ActID"));
		}
	}
	
	void BufferState (networkState state) {
		for (int i = stateBuffer.Length-1; i > 0; i--) {
			stateBuffer[i] = stateBuffer[i-1];
		}
		stateBuffer[0] = state;
		stateCount = Mathf.Min(stateCount+1, stateBuffer.Length);
	}



	/// <summary>
	/// During dialog, each hand's current IK goal position and rotation are re-applied at full
	/// weight.
	/// </summary>
	public void OnAnimatorIK(int layerIndex) {
		if (ConversationHandler.IsInDialog()) {
			animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 1f);
			animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 1f);  
			animator.SetIKPosition (AvatarIKGoal.RightHand, animator.GetIKPosition(AvatarIKGoal.RightHand));
			animator.SetIKRotation (AvatarIKGoal.RightHand, animator.GetIKRotation(AvatarIKGoal.RightHand));
			
			animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1f);
			animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1f);  
			animator.SetIKPosition (AvatarIKGoal.LeftHand, animator.GetIKPosition(AvatarIKGoal.LeftHand));
			animator.SetIKRotation (AvatarIKGoal.LeftHand, animator.GetIKRotation(AvatarIKGoal.LeftHand));
		}
	}

	/// <summary>
	/// True for any Aim-tagged state or any of the six named cover aim states on layer 0.
	/// </summary>
	public bool InAimState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Aim")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Aim Left")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Aim Right")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Aim Left")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Aim Right")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Overwall Aim Left")
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Overwall Aim Right");
	}

	public bool InTurnOnTheSpotState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Aim.Aim Turn On The Spot") || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Stand Turn On The Spot");
	}

	public bool NextTurnOnTheSpotState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Patrol Turn On The Spot") || animator.GetCurrentAnimatorStateInfo(0).IsName("Aim.Aim Turn On The Spot") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Stand Turn On The Spot");
	}

	public bool InIdleState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Stand Idle") || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Patrol Idle");
	}

	public bool InMoveState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Patrol") || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Walk") || animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Run");
	}

	public bool NextIdleState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Stand Idle") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Patrol Idle");
	}

	public bool NextMoveState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Patrol") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Walk") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Run");
	}

	public bool InWalkState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Walk");
	}

	public bool InRunState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.Run");
	}

	public bool NextCoverIdleState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Left") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Crouch Right") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Left") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Stand Right");
	}

	public bool InEnterCoverState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Enter Cover.To Stand Right") || animator.GetCurrentAnimatorStateInfo(0).IsName("Enter Cover.To Stand Left") || animator.GetCurrentAnimatorStateInfo(0).IsName("Enter Cover.To Crouch Right") || animator.GetCurrentAnimatorStateInfo(0).IsName("Enter Cover.To Crouch Left");
	}

	public bool InCoverState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Cover") || animator.GetNextAnimatorStateInfo(0).IsTag("Cover");
	}

	/// <summary>
	/// Cover reloads are checked on layer 0 and aim reloads on layer 3.
	/// </summary>
	public bool InReloadState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Cover Stand Reload Left") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Cover Stand Reload Right") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Cover Crouch Reload Left") || animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Cover Crouch Reload Right") || animator.GetCurrentAnimatorStateInfo(3).IsName("Reload.Crouch Aim Reload") || animator.GetCurrentAnimatorStateInfo(3).IsName("Reload.Stand Aim Reload");
	}

	public bool NextReloadState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Cover.Cover Stand Reload Left") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Cover Stand Reload Right") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Cover Crouch Reload Left") || animator.GetNextAnimatorStateInfo(0).IsName("Cover.Cover Crouch Reload Right") || animator.GetNextAnimatorStateInfo(3).IsName("Reload.Crouch Aim Reload") || animator.GetNextAnimatorStateInfo(3).IsName("Reload.Stand Aim Reload");
	}

	public bool InOnesShotsState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Unarmed Layer.One Shots") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.One Shots");

	}

	/// <summary>
	/// Reads the health component, not the animator, so it is true even before a stun animation has
	/// started.
	/// </summary>
	public bool InStunnedState() {
		return health.isStunned;
	}

	public bool InGassedLethalState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("GassedLethalState");
	}

	public bool InUnholsterState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Unholster");
	}


	public bool NextUnholsterState() {
		return animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.FastUnholster") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Enter Combat Noise") || animator.GetNextAnimatorStateInfo(0).IsName("Unarmed Layer.Enter Combat Impact");
	}
	
	public bool InShootState() {
		return animator.GetCurrentAnimatorStateInfo(3).IsName("Arms (Handgun) Layer.Shoot") || animator.GetNextAnimatorStateInfo (3).IsName ("Arms (Handgun) Layer.Shoot");
	}

	public bool InArrestState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsName("Arrest.Arrest");
	}

	public bool InActState() {
		return animator.GetCurrentAnimatorStateInfo(0).IsTag("Act") || animator.GetCurrentAnimatorStateInfo(0).IsTag("Act Idle");
	}

	public bool NextActState() {
		return animator.GetNextAnimatorStateInfo(0).IsTag("Act") || animator.GetNextAnimatorStateInfo(0).IsTag("Act Idle");
	}

	/// <summary>
	/// With the animator disabled it returns false without querying any state. It is true while
	/// transitioning into a takedown, or while one plays below 0.9 normalized time; at 0.95 it
	/// returns false, so the last tenth counts as finished.
	/// </summary>
	public bool IsInTakedownState() {
		if (animator.enabled && animator.GetNextAnimatorStateInfo(0).IsTag("Takedown")) {
			return true;
		} else if (animator.enabled && animator.GetCurrentAnimatorStateInfo(0).IsTag("Takedown")) {
			if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f) {
				return true;
			}
		} 
		return false;
	}

	
	// -------- RPC calls ---------
	
	[RPC]
	public void Shoot() {
		// ShootEnum is chosen from the current cover aim state: crouch left 1, crouch right 2,
		// stand left 3, stand right 4, and 5 for either overwall side. Any other state gives 0.
		float shootEnum = 0;
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Aim Left")) {
			shootEnum = 1;
		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Crouch Aim Right")) {
			shootEnum = 2;
		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Aim Left")) {
			shootEnum = 3;
		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Stand Aim Right")) {
			shootEnum = 4;
		} else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Overwall Aim Left") 
				|| animator.GetCurrentAnimatorStateInfo(0).IsName("Cover.Overwall Aim Right")) {
			shootEnum = 5;
		}
		animator.SetFloat("ShootEnum", shootEnum);
		animator.SetTrigger("Shoot");
		// Receivers are not the owner, so they do not send the RPC again. This owner-only
		// forwarding is shared by most RPCs below.
		if (photonView.isMine && GameInfo.IsMulti()) {
			photonView.RPC("Shoot", PhotonTargets.Others);
		}			
	}

	[RPC]
	public void Impact(Vector3 direction) {
		// Impacts are ignored while stunned, so the stun animation is not interrupted.
		if (InStunnedState()) {
			return;
		}

		var impactLocation = MiscUtils.GetDirectionInt(transform, direction);
		animator.SetTrigger("Impact");
		animator.SetFloat("ImpactLocation", impactLocation);
		
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Impact", PhotonTargets.Others, direction);
		
	}

	[RPC]
	public void EnterCombatImpact(Vector3 direction) {
		if (InStunnedState()) {
			return;
		}
		
		// Forces aiming on, and OnPhotonSerializeView then carries it to remote copies.
		locomotionController.isAiming = true;

		var impactLocation = MiscUtils.GetDirectionInt(transform, direction);
		animator.SetTrigger("EnterCombatImpact");
		animator.SetFloat("ImpactLocation", impactLocation);
		// Unholster tracking starts only if the weapon was holstered, since only then is a draw
		// animation expected.
		if(weaponController.IsHolstered){
			unholsterSequence = AnimationSequence.Initianted;
		}

		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("EnterCombatImpact", PhotonTargets.Others, direction);
	}

	[RPC]
	public void EnterCombatNoise(Vector3 direction) {
		if (InStunnedState()) {
			return;
		}
		
		// Also ignored while an unholster is already playing. The direction is negated before it
		// is turned into ImpactLocation.
		if(InUnholsterState()){
			return;
		}

		locomotionController.isAiming = true;

		var impactLocation = MiscUtils.GetDirectionInt(transform, -direction);
		animator.SetTrigger("EnterCombatNoise");
		animator.SetFloat("ImpactLocation", impactLocation);
		if(weaponController.IsHolstered){
			unholsterSequence = AnimationSequence.Initianted;
		}

		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("EnterCombatNoise", PhotonTargets.Others, direction);
	}

	[RPC]
	public void FastUnholster(){
		animator.SetTrigger("FastUnholster");
		// Unlike the enter-combat RPCs, this always starts tracking, whether or not the weapon is
		// holstered.
		unholsterSequence = AnimationSequence.Initianted;
		if (photonView.isMine && GameInfo.IsMulti()){
			photonView.RPC("FastUnholster", PhotonTargets.Others);
		}
	}

	[RPC]
	public void Stun(float duration) {
		// Stun, Blind and LethalGassed share the StunDuration parameter, which LateUpdate also
		// rewrites from health each frame while conscious.
		animator.SetTrigger("Stun");
		animator.SetFloat("StunDuration", duration);
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Stun", PhotonTargets.Others, duration);
	}

	[RPC]
	public void Blind(float duration) {
		animator.SetTrigger("Blind");
		animator.SetFloat("StunDuration", duration);
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Blind", PhotonTargets.Others, duration);
	}

	[RPC]
	public void LethalGassed(float duration) {
		animator.SetTrigger("GassedLethal");
		animator.SetFloat("StunDuration", duration);
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("LethalGassed", PhotonTargets.Others, duration);
	}

	[RPC]
	public void NonLethalGassed(float duration) {
		// The integer Range excludes its maximum, so this is 0 or 1. Only duration is forwarded,
		// so each client rolls its own type.
		var gassedNonLethalType = UnityEngine.Random.Range(0, 2);
		animator.SetInteger("GassedNonLethalType", gassedNonLethalType);
		animator.SetTrigger("GassedNonLethal");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("NonLethalGassed", PhotonTargets.Others, duration);
	}

	[RPC]
	public void Takedown(bool lethal, float takedownArmed, float takedownMode) {
		if (lethal) {
			animator.SetTrigger("LethalTakedown");
		} else {
			animator.SetTrigger("NonlethalTakedown");
		}
		
		animator.SetFloat("TakedownArmed", takedownArmed);
		animator.SetFloat("TakedownMode", takedownMode);
		if (GameInfo.IsMulti() && photonView.isMine ) {
			photonView.RPC("Takedown", PhotonTargets.Others, lethal, takedownArmed, takedownMode);
		}
	}

	[RPC]
	public void TurnOnTheSpot(float angle, bool fast = false) {
		if(InUnholsterState()){
			return;
		}
		animator.SetFloat("TurnOnTheSpotSpeed", fast ? 1 : 0);
		animator.SetFloat("TurnOnTheSpotAngle", angle);
		animator.SetTrigger("TurnOnTheSpot");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("TurnOnTheSpot", PhotonTargets.Others, angle, fast);
	}

	[RPC]
	public void Look(int leftRight) {
		// leftRight 0 means -1; any other value means 1. It holds for 4 s.
		lookTimer = 4.0f;
		look = leftRight == 0 ? -1 : 1;
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Look", PhotonTargets.Others, leftRight);
	}

	[RPC]
	public void ReverseLeft() {
		animator.SetTrigger("ReverseLeft");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("ReverseLeft", PhotonTargets.Others);
	}

	[RPC]
	public void ReverseRight() {
		animator.SetTrigger("ReverseRight");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("ReverseRight", PhotonTargets.Others);
	}

	/// <summary>
	/// CoverTransition codes: crouch left 0, crouch right 1, stand left 2, stand right 3. The
	/// target pose is forwarded as well, so every client can match it.
	/// </summary>
	[RPC]
	public void EnterCover(Vector3 coverPos, Quaternion coverRot, bool left, bool crouch) {

		// Set cover target matching
		this.coverPosition = coverPos;
		this.coverRotation = coverRot;

		if (crouch) {
			animator.SetInteger("CoverTransition", left ? 0 : 1);
		} else {
			animator.SetInteger("CoverTransition", left ? 2 : 3);
		}
				
		animator.SetTrigger("EnterCover");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("EnterCover", PhotonTargets.Others, coverPos, coverRot, left, crouch);
	}

	[RPC]
	public void ExitCover() {
		animator.SetTrigger("ExitCover");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("ExitCover", PhotonTargets.Others);
	}

	[RPC]
	public void Reload() {
		// The trigger depends on whether the current or next layer-0 state is tagged Cover.
		if (InCoverState()) {
			animator.SetTrigger("CoverReload");
		} else {
			animator.SetTrigger("NonCoverReload");
		}

		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Reload", PhotonTargets.Others);
	}

	[RPC]
	public void LookForward() {
		//Look Forward checks
		var whereToLook = Mathf.Round(UnityEngine.Random.Range(0.0f, 1.0f));
		//Animator Sets
		animator.SetFloat("OneShotsEnum", 0f);
		animator.SetTrigger("PlayOneShot");
		animator.SetFloat("Random", whereToLook);
		
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("LookForward", PhotonTargets.Others);
	}

	[RPC]
	public void LookAround() {
		animator.SetFloat("OneShotsEnum", 1f);
		animator.SetTrigger("PlayOneShot");
		animator.SetFloat("Random", 0);
		
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("LookAround", PhotonTargets.Others);
	}

	[RPC]
	public void CheckDeadBody() {
		animator.SetFloat("OneShotsEnum", 3);
		animator.SetTrigger("PlayOneShot");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("CheckDeadBody", PhotonTargets.Others);
	}

	[RPC]
	public void InteractWithKeypad() {
		animator.SetFloat("OneShotsEnum", 5f);
		animator.SetTrigger("PlayOneShot");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("InteractWithKeypad", PhotonTargets.Others);
	}

	[RPC]
	public void Arrest() {
		animator.SetTrigger("Arrest");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("Arrest", PhotonTargets.Others);
	}

	/// <summary>
	/// Applies the act locally, then forwards it if this instance is the owner. The sync paths call
	/// PlayActRPC directly, so those replays are not forwarded again.
	/// </summary>
	public void PlayAct(int actID) {
		PlayActRPC(actID);
		if (photonView.isMine && GameInfo.IsMulti()) {
			photonView.RPC("PlayActRPC", PhotonTargets.Others, actID);
		}
	}

	[RPC]
	public void PlayActRPC(int actID) {
		animator.SetInteger("ActID", actID);
		animator.SetTrigger("StartAct");
		DisableCharacterControllerAndNavMeshAgentIsNeccessary(actID);
	}

	/// <summary>
	/// Acts whose enum name starts with Sit or ends with Kiss turn off collision and navigation, so
	/// the animation can move the AI freely. StopAct or CleanUpAct turn them back on. An ID with no
	/// named Act value prints as digits and matches neither check.
	/// </summary>
	private void DisableCharacterControllerAndNavMeshAgentIsNeccessary(int actID){
		var act = ((Act)actID).ToString();
		bool needsTeleport = act.StartsWith("Sit");
		bool needsTeleportKiss = act.EndsWith("Kiss");

		if (needsTeleport || needsTeleportKiss) { //hack special case where we teleport the AI
			Debug.Log(knowledge.prefix + "Disabling CharacterController and NavMeshAgent");
			characterController.enabled = false;
			navMeshAgent.enabled = false;
		}
	}

	/// <summary>
	/// Every copy fires the trigger, but only the owner re-enables the controllers and forwards the
	/// RPC. The NavMeshAgent and CharacterController stay off while a dialog animation is playing.
	/// </summary>
	[RPC]
	public void StopAct() {
		animator.SetTrigger("StopAct");
		if (photonView.isMine) {
			if (!GetComponent<BehaviourController>().isPlayingDialogAnimation) {
				characterController.enabled = true;
				navMeshAgent.enabled = true;
			}

			if (GameInfo.IsMulti()) {
				photonView.RPC("StopAct", PhotonTargets.Others);
			}
		}
	}

	/// <summary>
	/// In an act idle, the blind loop or the gassed lethal loop, a variation starts each time
	/// actTimer fires, and the timer is then reset.
	/// </summary>
	void HandleGenericVariations() {
		if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Act Idle") 
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Blinded.Blind Loop") 
			|| animator.GetCurrentAnimatorStateInfo(0).IsName("Gassed Lethal.Gassed Lethal Loop")) {
			if (actTimer.Check()) {
				StartVariation();
				actTimer.Reset();
			}
		}
	}

	[RPC]
	void StartVariation(float random = -1) {
		if (random < 0)
			random = UnityEngine.Random.Range(0, 100);

		animator.SetFloat("Random", random);
		animator.SetTrigger("StartVariation");
		if (photonView.isMine && GameInfo.IsMulti())
			photonView.RPC("StartVariation", PhotonTargets.Others, random);
	}
	
	/// <summary>
	/// Acts on the frame the act ends. The owner always re-enables the CharacterController, and
	/// re-enables the NavMeshAgent unless a dialog animation is playing.
	/// </summary>
	void CleanUpAct() {

		bool inAct = InActState();
		if (lastInAct && !inAct) {
			if (photonView.isMine) {
				// Clean up after stop act animation
				if (!characterController.enabled) {
					characterController.enabled = true;
				}
				if (!GetComponent<BehaviourController>().isPlayingDialogAnimation && !navMeshAgent.enabled) {
					navMeshAgent.enabled = true;
				}
			}
		}
		lastInAct = inAct;
	}

	/// <summary>
	/// Outside transitions, this matches the root to the stored cover pose with full position and
	/// rotation weight, between normalized times 0.3 and 0.8 of the enter-cover clip.
	/// </summary>
	void EnterCoverTargerMatching() {
		if (InEnterCoverState() && !animator.IsInTransition(0))
			animator.MatchTarget(coverPosition, coverRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), 0.3f, 0.8f);
	}

	/// <summary>
	/// Only when the Walk Aim state is nearly still (speed and direction both under 0.1) and the
	/// timer has fired, a random float from 0 to 3 selects the variation.
	/// </summary>
	void HandleAimVariations() {

		if (variationTimer == null) {
			variationTimer = new LogicTimer(2.0f, 5.0f);
		}

		var direction = Mathf.Abs(locomotionController.direction);
		var speed = Mathf.Abs(locomotionController.speed);

		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Aim.Walk Aim") && direction < 0.1f && speed < 0.1f && variationTimer.Check()) {
			animator.SetTrigger("StartVariation");
			animator.SetFloat("Random", UnityEngine.Random.Range(0f, 3f));
			variationTimer.Reset();
		}
	}

	[RPC]
	public void ForceIdle() {
		animator.SetTrigger("ForceIdle");
		if (photonView.isMine && GameInfo.IsMulti()) {
			photonView.RPC("ForceIdle", PhotonTargets.Others);
		}
	}

	/// <summary>
	/// Only the owner decides. If the AI is within 2 units of its target waypoint it resumes that
	/// waypoint's act; otherwise actID 0 means a plain exit. The RPC goes to All, so this client
	/// runs it too.
	/// </summary>
	public void ExitDialog() {
		if(!photonView.isMine)
			return;
			
		var actID = 0;
		
		if(waypointController.targetWaypoint != null){
			var actWaypoint = waypointController.targetWaypoint.transform.position;
			if(MiscUtils.WithinDistance(transform.position, actWaypoint, 2.0f)){
				actID = (int)waypointController.targetWaypoint.act;
			}
		}

		photonView.RPC("ExitDialogRPC", PhotonTargets.All, actID);
	}

	[RPC]
	void ExitDialogRPC(int actID){
		animator.SetBool("StartPostureTransition", false);
		animator.SetBool("StartPosture", false);
		animator.SetBool("StartExpression", false);
		animator.SetBool("StartGesture", false);
		animator.SetBool("IsInAttitude", false);
		if(actID == 0){ 
			animator.SetTrigger("ExitDialog");
		} else {
			animator.SetInteger("ActID", actID);
			animator.SetTrigger("ForceActIdle");
			DisableCharacterControllerAndNavMeshAgentIsNeccessary(actID);
		}
	}

	
	/// <summary>
	/// Skipped during unholster, so the weights stay put mid-draw. Female AIs use only layer 5. A
	/// drawn handgun uses layers 1 and 3, a drawn SG551 uses layers 2 and 4, and holstered or no
	/// controller gives all zero. Layer 0 is never touched.
	/// </summary>
	void SetLayerWeights() {
		if(InUnholsterState()){
			return;
		}

		if (gender == AIGender.Female) {
			
			animator.SetLayerWeight(1, 0.0f);
			animator.SetLayerWeight(2, 0.0f);
			animator.SetLayerWeight(3, 0.0f);
			animator.SetLayerWeight(4, 0.0f);
			animator.SetLayerWeight(5, 1.0f);
			return;
		}
		
		if (weaponController != null && !weaponController.IsHolstered) {
			
			if (weaponController.currentWeapon.weaponType != WeaponType.SG551) { //handgun
				animator.SetLayerWeight(1, 1.0f);
				animator.SetLayerWeight(2, 0.0f);
				animator.SetLayerWeight(3, 1.0f);
				animator.SetLayerWeight(4, 0.0f);
				animator.SetLayerWeight(5, 0.0f);
			} else {
				
				animator.SetLayerWeight(1, 0.0f);
				animator.SetLayerWeight(2, 1.0f);
				animator.SetLayerWeight(3, 0.0f);
				animator.SetLayerWeight(4, 1.0f);
				animator.SetLayerWeight(5, 0.0f);
				
			}
		} else {
			
			animator.SetLayerWeight(1, 0.0f);
			animator.SetLayerWeight(2, 0.0f);
			animator.SetLayerWeight(3, 0.0f);
			animator.SetLayerWeight(4, 0.0f);
			animator.SetLayerWeight(5, 0.0f);
		}
	}


	//Act events
	public void NewEvent() {

	}

	/// <summary>
	/// The prefab is instantiated once under the Joints cigarette joint and reused afterwards.
	/// Passing false to SetParent keeps its local transform values relative to that joint.
	/// </summary>
	public void ShowPropCigarette() {
		if (propCigarette == null) {
			propCigarette = (GameObject)Instantiate(Resources.Load("Prefabs/Cigarette", typeof(GameObject)));
			propCigarette.transform.SetParent (GetComponent<Joints> ().cigarette, false);
		}
		propCigarette.SetActive(true);
	}

	/// <summary>
	/// Update calls this only when the prop exists and is active.
	/// </summary>
	public void HidePropCigarette() {
		propCigarette.SetActive(false);
	}

	public bool IsInTransition(int layer) {
		return animator.IsInTransition(layer);
	}

	/****
	 * Method that the animation calls when it is neccessary to apply the hit to the AI for the knocok out gas grenade
	 ****/
	public void GasGrenadeKnockout() {
		
		// Applies knockout gas damage at the chest joint's position when the animation reaches
		// this event.
		var joints = GetComponent<Joints>();
		health.GrenadeDamage( GadgetType.GrenadeKnockoutGas , Vector3.zero, 0.0f, joints.chest, joints.chest.position );
	}

	/// <summary>
	/// Arms the dialog takedown fallback in Update; only the NeutralTakedownLethal gesture has a
	/// fallback there.
	/// </summary>
	public void CheckEventFallBack(ConversationAnimationsHandler.Gesture gesture){
		this.gestureType = gesture;
		checkEventFallBack = true;
	}

	public void DialogLethalTakedownEvent() {
		// Takes its target from ConversationHandler, not from this AI.
		ConversationParticipant target = ConversationHandler.instance.TakeDownTargetParticipant;
		if (target == null) {
			Debug.LogError("No target selected for the dialog shoot event");
			return;
		}
		if (target.AIHealth.IsConscious()) {
			target.Kill(IncapacitationType.LethalTakedown,Vector3.zero);
		}
		else {
			Debug.Log ("Calling DialogLethalTakedownEvent but the AI is already dead. Probably the call back has triggered");
		}
	}

	/// <summary>
	/// Only records the target; the server's Update performs the turn and clears the flag.
	/// </summary>
	public void TurnTowardsAngleInDialog(float rotationAngle){
		turnDuringDialog = true;
		turnAngle = rotationAngle;
	}

	/// <summary>
	/// A plain posture uses newAttitudeIndex. A transition uses the reversed flag (cast to float)
	/// and the transition type. The server or owner also records the attitude for late joiners and
	/// broadcasts it; SyncAttitude_RPC repeats the animator part without recording or sending.
	/// </summary>
	public void SyncAttitude(bool istransition, int newAttitudeIndex, int isTransitionReversed = 0, int transitionType = 0){
		if(!istransition){
			animator.SetBool("IsInAttitude", true);
			animator.SetInteger("DialogPostureType", newAttitudeIndex);
			animator.SetTrigger("StartPosture");
		} else {
			animator.SetBool("IsInAttitude", true);
			animator.SetFloat("InversePosture", (float)isTransitionReversed);
			animator.SetInteger("DialogPostureTransitionType", transitionType);
			animator.SetTrigger("StartPostureTransition");
		}
		
		if(GameInfo.isServer || photonView.isMine){
			isInAttitude = true;
			lastAttitudeStruct = new LastAttitudeStruct(istransition, newAttitudeIndex, isTransitionReversed, transitionType);
			photonView.RPC("SyncAttitude_RPC", PhotonTargets.Others, istransition, newAttitudeIndex, isTransitionReversed, transitionType);
		}
	}

	[RPC]
	public void SyncAttitude_RPC(bool istransition, int newAttitudeIndex, int isTransitionReversed , int transitionType){
		Debug.Log("Synching Attitude RPC received");
		if(!istransition){
			animator.SetBool("IsInAttitude", true);
			animator.SetInteger("DialogPostureType", newAttitudeIndex);
			animator.SetTrigger("StartPosture");
		} else {
			animator.SetBool("IsInAttitude", true);
			animator.SetFloat("InversePosture", (float)isTransitionReversed);
			animator.SetInteger("DialogPostureTransitionType", transitionType);
			animator.SetTrigger("StartPostureTransition");
		}
	}

	public void TriggerBlinking () {
		animator.SetTrigger("Blinking");
	}

	/// <summary>
	/// True only while in an act whose target waypoint's act name starts with Sit.
	/// </summary>
	public bool IsSitting () {
		return InActState () && waypointController.targetWaypoint != null && waypointController.targetWaypoint.act.ToString().StartsWith("Sit");
	}
	
	/// <summary>
	/// The int is cast straight to WeaponType. The spawned gun is kept in gunProp for GunPropHide
	/// and GunPropDrop.
	/// </summary>
	public void GunPropShow(int gunType){
		Debug.Log("Spawning gun");
		WeaponType weaponType = (WeaponType)gunType;
		gunProp = SpawnAnimationWeapon(weaponType);
	}
	
	public void GunPropHide(){
		// Only the server destroys the networked gun, and PhotonNetwork removes it for every
		// client.
		if (GameInfo.isServer) {
			PhotonNetwork.Destroy(gunProp.gameObject);
		}
	}
	
	public void GunPropDrop(){
		// Unparenting stops the prop following the hand. The ground is found by a downward raycast
		// from one unit in front of the AI.
		if (gunProp != null ) {
			gunProp.transform.parent = null;
			RaycastHit hit;
			var eyePosition = transform.position;
			if(Physics.Raycast(eyePosition + transform.forward, -Vector3.up, out hit)){
				Vector3 groundPosition = hit.point;
				gunProp.DropDownAnimation(groundPosition);
			}
			gunProp.DropDownAnimation(transform.position);
			gunProp = null;
		} else {
			Debug.LogError ("currentWeapon is null");
		}
	}


	struct networkState {
		public readonly float direction;
		public readonly float speed;
		public readonly AIMoveMode moveMode;
		public readonly double timestamp;

		public networkState(float direction, float speed, AIMoveMode moveMode, double timestamp) {
			this.direction = direction;
			this.speed = speed;
			this.moveMode = moveMode;
			this.timestamp = timestamp;
		}
	}

	/// <summary>
	/// Set by GunPropShow and cleared by GunPropDrop.
	/// </summary>
	Weapon gunProp;
}
