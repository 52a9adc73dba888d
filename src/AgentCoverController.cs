using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Drives taking, holding and leaving cover for the locally owned agent; every per-frame step
/// returns early on remote copies, so remote agents only mirror animation state.
/// </summary>
public class AgentCoverController : Photon.MonoBehaviour {

	[HideInInspector]
	public bool inCover {
		// True during a transition only when the next animator state is a cover state, so leaving
		// cover reads as out of cover as soon as the exit blend starts.
		get {
			// If we're not in a transition, we're definetely in a cover state.
			// If we are in transition, we're in a cover state when we're transitioning to a cover state.
			return animationController != null && animationController.InCoverState() && (!animationController.IsInTransition() || animationController.NextCoverState());
		}
	}

	public bool lookingLeft = false;
	public bool lookingRight {
		get {
			return !lookingLeft;
		}
	}

	const float range = 1f;

	public bool atLeftCorner = false;
	public bool atRightCorner = false;

	public bool closeToLeftCorner = false;
	public bool closeToRightCorner = false;

	public bool atLeftEdge = false;
	public bool atRightEdge = false;

	public float coverLookAngle = 0;

	public CoverLocation enterCoverLocation = null;
	AgentCoverMove state {
		get {
			return locomotionController.state as AgentCoverMove;
		}
	}

	float holdToggleTimer = 0f;

	ForwardXZ cameraForward;

	public bool highCover { get; private set; }
	bool inCoverPrev = false;

	public CoverPoint currentCoverPoint;
	public LeftRight enterCoverShoulder;

	AgentLocomotionController locomotionController;
	AgentAnimationController animationController;
	CharacterController characterController;
	Animator animator;

	void Awake() {
		characterController = GetComponent<CharacterController>();
		locomotionController = GetComponent<AgentLocomotionController>();
		animationController = GetComponent<AgentAnimationController>();
		animator = GetComponent<Animator>();
	}

	// Use this for initialization
	public void Init() {
		if (photonView.isMine) {
			cameraForward = GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<ForwardXZ>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Skips the whole frame before the game starts, for non-owners, in dialog, for any role
		// other than Agent, or while lock picking or chat is open; inCoverPrev is then not
		// updated either.
		if (!MissionFlowManager.gameHasStarted || !photonView.isMine || ConversationHandler.instance.ConversationState == ConversationStates.Dialog || GameInfo.gameRole != GameRole.Agent || ((LockPickingHUD.instance != null && LockPickingHUD.instance.IsVisible) || GameInfo.IsChatOpened)) return;
		
		HandleHUDPromt();

		// These controls take over normal locomotion.
		if (!PlayerControls.instance.IsHUDVisible()) {
			HandleCoverControl();
		}

		// When jumping over low obstacle using Climb button while pressing forward
		if (!inCover && inCoverPrev && !animator.applyRootMotion) {
			animator.applyRootMotion = true;
		}

		// Set by ExitCover while aiming; the 180 degree turn happens on the next owned Update, not
		// inside ExitCover.
		if (exitFlipFlag) {
			exitFlipFlag = false;
			transform.Rotate(0, 180, 0);
		}

		// Cover controls and positioning
		if (inCover && !animationController.InEnterCoverState() && state != null) {
			UpdateCurrentCoverPoint();

			// Signed angle between the wall-facing back and the camera, used as the cover look
			// angle.
			coverLookAngle = MiscUtils.SignedAngle(-transform.forward, cameraForward.forward);
			animator.applyRootMotion = !inCover || animationController.InSwitchCoverState();
			// Corner flags are cleared every frame and only set again when the side toward the
			// corner has room.
			atRightCorner = false;
			atLeftCorner = false;
			closeToRightCorner = false;
			closeToLeftCorner = false;
			if (currentCoverPoint != null && CheckSpace(currentCoverPoint.leftRight)) {

				// Bring the player into squeeze mode if they're close to the corner.
				var point = currentCoverPoint.transform.position - transform.position;
				point = transform.InverseTransformDirection(point);
				// Distance to the corner along the side it lies on, positive while the corner is
				// still ahead. Example: a left point 0.1 to the left gives side 0.1, so only the
				// close-to flag is set.
				var side = currentCoverPoint.leftRight == LeftRight.Left ? -point.x : point.x;
				Debug.DrawRay(currentCoverPoint.transform.position, Vector3.up * 2, Color.cyan);
				var threshold = 0.05f;
				// Within 0.05 counts as at the corner; within 0.2 only as close to it, so "at"
				// always implies "close".
				if (side < threshold) {
					if (currentCoverPoint.leftRight == LeftRight.Left) {
						atRightCorner = false;
						atLeftCorner = true;
					} else {
						atRightCorner = true;
						atLeftCorner = false;
					}
				}

				// Bring the player closer to the corner if there's space.
				var blendThreshold = 0.2f;

				if (side < blendThreshold) {
					if (currentCoverPoint.leftRight == LeftRight.Left) {
						closeToRightCorner = false;
						closeToLeftCorner = true;
					} else {
						closeToRightCorner = true;
						closeToLeftCorner = false;
					}
				}

			}
			atLeftEdge = CheckEdge(LeftRight.Left, state.targetPosition, state.targetNormal);
			atRightEdge = CheckEdge(LeftRight.Right, state.targetPosition, state.targetNormal);
			highCover = CheckHighCover(transform.position, -transform.forward);
		}


		// Automatic corner switching movement interpolation.
		if (animationController.InEnterCoverLeftState() && animationController.IsInTransition() && enterCoverLocation.isCoverPoint) {
			InterpolateToCorner(LeftRight.Left);
		}
		if (animationController.InEnterCoverRightState() && animationController.IsInTransition() && enterCoverLocation.isCoverPoint) {
			InterpolateToCorner(LeftRight.Right);
		}
		inCoverPrev = inCover;
	}

	private void UpdateCurrentCoverPoint() {
		LeftRight lr = lookingLeft ? LeftRight.Left : LeftRight.Right;
		// Searches only on the side the agent looks toward, within 0.25.
		CoverPoint cp = CoverManager.instance.GetValidCoverPointByLR(transform, lr, 0.25f);
		currentCoverPoint = cp;
	}

	private void HandleCoverControl() {
		if (AgentCameraController.instance.IsCameraDetachedAndUnlocked) {
			return;
		}

		// Press length decides the action: a release under 0.5 s toggles cover unless the press
		// already moved around a corner, holding 0.25 s or more at a corner moves around it.
		if (LAInput.GetButton(Controls.Spy.Cover)) {
			holdToggleTimer += Time.deltaTime;
		}
		// Toggling is ignored while entering, exiting, climbing or falling, but the timer is still
		// reset on release.
		if (LAInput.GetButtonUp(Controls.Spy.Cover) && !animationController.InEnterCoverState() && !animationController.InExitCoverState() && !animationController.InClimbState() && !animationController.InFallingState()) {
			if (holdToggleTimer < 0.5f) {
				if (!inCover) {
					EnterCover();
				} else {
					ExitCover();
				}
			}
			// Reset on every release so a long hold never turns into a toggle.
			holdToggleTimer = 0f;
		}
		// If you're in cover, pressing climb while not moving, check if there's a valid merge duplicate on the other side and merge to that cover point.
		if (inCover && LAInput.GetButtonDown(Controls.Spy.Climb) && SwitchCheck()) {
			SwitchCover();
		}
		if (holdToggleTimer >= 0.25f && AroundCornerCheck()) {
			state.MoveAroundCorner();
			holdToggleTimer = Mathf.Max(holdToggleTimer, 0.5f);
		}
	}

	void SwitchCover() {
		CoverPoint point = GetSwitchConnection();
		// Switching to the linked point faces the other way, so look side and movement direction
		// are both inverted.
		lookingLeft = !lookingLeft;
		GetComponent<AgentLocomotionController>().direction = -GetComponent<AgentLocomotionController>().direction;
		animationController.SwitchCover(2f, point.transform.position, point.transform.rotation);
	}

	bool DirectionalInput() {
		return state.GetInput3D().magnitude > 0;
	}
	bool AroundCornerCheck() {
		// A corner press needs the at-corner flag plus a cover point marked as a corner, and no
		// move already under way.
		return ((atLeftCorner || atRightCorner) && state != null && !state.movingAroundCorner && CheckCorner());
	}

	// While in cover, returns true if there's another cover point to switch to and it is in the direction
	// that's the user is pressing.
	bool SwitchCheck() {
		return SwitchCheckPartial();
	}

	bool SwitchCheckPartial() {
		CoverPoint switchPoint = GetSwitchConnection();
		// Switching is offered only while peeking left or right and when nothing in the player
		// collision layers lies between the two points.
		return ((animationController.InLeftPeek() || animationController.InRightPeek()) && switchPoint != null && CheckSwitchConnectionRaycasts(switchPoint));
	}

	// Check that these two are valid switch connections to each other.
	bool CheckSwitchConnectionRaycasts(CoverPoint switchConnection) {

		bool valid;

		// Both ends are lowered to the capsule's bottom sphere centre so the linecast runs at body
		// height, not at the feet.
		Vector3 fromPoint = GetCapsuleStart(currentCoverPoint.transform.position);
		Vector3 toPoint = GetCapsuleStart(switchConnection.transform.position);

		RaycastHit hit;
		// Using:
		// Player Col layermask
		if (Physics.Linecast(fromPoint, toPoint, out hit, GameLayer.PlayerCollisionLayerMask)) {
			valid = false;
		} else {
			valid = true;
		}

		return valid;
	}


	public void EnterCover() {
		CoverLocation coverLocation = FindCover();
		if (coverLocation == null) {
			// Any failure to find cover gives only this message and changes no state.
			AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantTakeCoverHere");
		}
		else
		{
			enterCoverLocation = coverLocation;
			enterCoverShoulder = AgentCameraController.instance.currentCameraMode.shoulder;

			// Entering at a cover point starts the agent flagged at that corner, before the
			// per-frame checks run.
			atLeftCorner = enterCoverLocation.isCoverPoint && enterCoverLocation.leftRight == LeftRight.Left;
			atRightCorner = enterCoverLocation.isCoverPoint && enterCoverLocation.leftRight == LeftRight.Right;
			highCover = enterCoverLocation.highCover;
			if (!enterCoverLocation.highCover)
			{
				// Low cover forces a crouch; the crouch value is then passed on as the standing
				// flag below.
				locomotionController.isCrouching = true;
			}
			bool dirLeft = enterCoverLocation.leftRight == LeftRight.Left;
			float angle = Vector3.Angle(transform.forward, -enterCoverLocation.normal);
			// Under 90 degrees means the agent faces roughly into the wall.
			bool awayLeft = angle < 90;
			lookingLeft = dirLeft;

			// Trigger then switch to corner if we're in a corner position.
			animationController.EnterCover(!dirLeft, !locomotionController.isCrouching, awayLeft, enterCoverLocation.position, enterCoverLocation.normal);
			// Logic moved to InterpolateToCorner and is triggered off the EnterCover animation.
		}
	}

	public void ExitCover() {
        // Dereferences the cover locomotion state; only called while inCover, so a non-cover state
        // here throws.
        state.exiting = true;
        animationController.ExitCover();
        if (GetComponent<AgentWeaponController>().isAiming)
        {
			Debug.Log("Flip");
            exitFlipFlag = true;
        }
	}

    bool exitFlipFlag = false;

    CoverLocation FindCover() {

		// Registered cover points within 1 unit win over wall probing.
		CoverPoint validPoint = CoverManager.instance.GetValidAgentCoverPoint(transform.position, range);
		CoverLocation bestCoverLocation = null;
		if (validPoint != null) {
			// Found a cover point that is within range of the player.
			bestCoverLocation = validPoint.CovertToCoverLocation();
		} else {
			// Didn't find a valid cover point. Like under the tavern.
			// Get the closest cover point in the direction you're looking.
			Vector3 dir = cameraForward.forward;

			// Checks at various angle away from where you're looking. This will return a false
			// positive if there's a valid cover point in a certian direction, even if another
			// wall is inbetween you and that cover point.
			var angleOffsets = new List<Vector3>() { dir };
			// Probes fan out in 5 degree steps alternately right and left of the camera, 73
			// directions in all, so the nearest angle to the view wins.
			for (int i = 5; i<=180; i+=5) {
				angleOffsets.Add(Quaternion.AngleAxis(i, Vector3.up) * dir);
				angleOffsets.Add(Quaternion.AngleAxis(-i, Vector3.up) * dir);
			}
			Vector3[] angleOffsetsSorted = angleOffsets.ToArray();
			foreach (Vector3 offsetDir in angleOffsetsSorted) {
				bestCoverLocation = FindCoverLocationInDirection(offsetDir);
				if (bestCoverLocation != null) {
					break;
				}
			}
		}
		return bestCoverLocation;
	}

	CoverLocation FindCoverLocationInDirection(Vector3 direction) {
		Vector3 capsuleStart = GetCapsuleStart();
		Vector3 capsuleEnd = GetCapsuleEnd();
		
		// Need to bother checking distance (mask) because CapsuleCast could return true, and when it does it doesn't return a hit for some reason.
		var mask = GameLayer.CoverLayerMask | GameLayer.PlayerCollisionLayerMask;
		RaycastHit hit;
		// The sweep runs 1 minus radius, so with radius 0.4 the capsule travels 0.6 and its
		// surface reaches 1 unit.
		if (Physics.CapsuleCast(capsuleStart, capsuleEnd, characterController.radius, direction, out hit, 1 - characterController.radius, mask))
		{ } else {
			return null;
		}

		// Snap to wall and highlight normal.
		Vector3 normal = hit.normal.NormalizeXZ();
		// Places the agent one radius plus a 0.04 gap off the wall, at its current height.
		Vector3 pos = hit.point + normal * (characterController.radius + 0.04f);
		pos.y = transform.position.y;
		bool highCover = CheckHighCover(pos, -normal);

		// The shoulder of the current camera mode decides which way the agent looks when entering
		// at a wall.
		LeftRight leftRight = GameObject.FindGameObjectWithTag("AgentCamera").GetComponent<AgentCameraController>().currentCameraMode.shoulder;
		CoverLocation attemptedLocation = new CoverLocation(pos, normal, highCover, leftRight);
		if (CheckCoverLocation(attemptedLocation)) {
			return attemptedLocation;
		} else {
			return null;
		}
	}

	public bool CheckHighCover(Vector3 characterPosition, Vector3 antiNormal) {
		// A hit at 1.6 up within 1 unit means the wall is tall enough to stand behind.
		Vector3 fromPos = characterPosition + Vector3.up * 1.6f;
		return FancySphereCast(fromPos, antiNormal, 1);
	}

	bool CheckEdge(LeftRight lr, Vector3 characterPosition, Vector3 normal) {
		Vector3 dirSide = lr == LeftRight.Left ? Vector3.Cross(-Vector3.up, normal) : Vector3.Cross(Vector3.up, normal);
		// Probes just past the body's side, radius plus 0.11, at 0.5 up; no wall there means an
		// edge on that side.
		Vector3 slightlySide = characterPosition - dirSide * (characterController.radius + 0.11f) + (Vector3.up * 0.5f);
		return !FancySphereCast(slightlySide, -normal, 1f);
	}

	/// <summary>
	/// Counts starting inside cover geometry as a hit, because SphereCast ignores colliders it
	/// starts within.
	/// </summary>
	bool FancySphereCast(Vector3 position, Vector3 direction, float distance) {
		// Returns true if you're colliding with the cover layers already.
		if (Physics.CheckSphere(position, .05f, GameLayer.CoverLayerMask)) {
			Debug.DrawLine(position, position + direction * distance, Color.green);
			return true;
		}
		RaycastHit hit;
		if (Physics.SphereCast(position, .05f, direction, out hit, distance, GameLayer.CoverLayerMask)) {
			Debug.DrawLine(position, hit.point, Color.green);
			return true;
		} else {
			Debug.DrawLine(position, position + direction * distance, Color.red);
			return false;
		}
	}

	/// <summary>
	/// A location is usable only with wall behind it and no edge on either side.
	/// </summary>
	public bool CheckCoverLocation(CoverLocation coverLocation) {
		// Take snapshot here instead of when finding cover since they
		// could go obtrusive before even hitting cover from afar.
		return FancySphereCast(coverLocation.position + Vector3.up * 0.5f, -coverLocation.normal, 0.5f) &&
			!CheckEdge(LeftRight.Left, coverLocation.position, coverLocation.normal) &&
			!CheckEdge(LeftRight.Right, coverLocation.position, coverLocation.normal);
	}

	public void InterpolateToCorner(LeftRight lr) {
		// This finds the cover corner based on your lookdir (double counting lookdir).
		CoverPoint closestCorner = CoverManager.instance.GetValidCoverPointByLR(transform, lr, 0.25f);

		if (closestCorner != null) {
			Vector3 position = closestCorner.transform.position;
			// Kept y position to prevent clipping.
			position.y = transform.position.y;
			// Rate 16 per second closes most of the gap each frame, smoothing the slide onto the
			// corner without snapping.
			transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * 16);

			// Front is already snapped, so we need to translate [pos] and [rot] by 180 to get the back position.
			Vector3 rot = closestCorner.transform.rotation.eulerAngles;
			rot.x = 0;
			rot.y += 180;
			rot.z = 0;
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(rot), Time.deltaTime * 16);
		} else {
			Debug.LogWarning("Can't find cover point");
		}
	}

	CoverPoint GetSwitchConnection() {
		CoverPoint connection = null;
		if (currentCoverPoint != null) {
			connection = currentCoverPoint.switchConnection;
		}

		return connection;
	}

	public Vector3 GetCapsuleStart(Vector3 position) {
		// Centre of the capsule's bottom sphere: centre height minus half height plus radius,
		// pushed forward by the centre's z offset.
		return position + Vector3.up * (characterController.center.y - (characterController.height / 2f - characterController.radius)) + transform.forward * characterController.center.z;
	}
    public Vector3 GetCapsuleStart() {
        return GetCapsuleStart(transform.position);
    }

    public Vector3 GetCapsuleEnd(Vector3 position) {
        return position + Vector3.up * (characterController.center.y + (characterController.height / 2f - characterController.radius)) + transform.forward * characterController.center.z;
    }
    public Vector3 GetCapsuleEnd() {
        return GetCapsuleEnd(transform.position);
    }

    public bool CheckCorner() {
		return currentCoverPoint != null && currentCoverPoint.isCorner;
	}

	public bool CheckSpace(LeftRight lr) {
		// Looking toward the corner from the agent's own axes: left cover checks transform.right
		// since the agent's back faces the wall.
		Vector3 direction = lr == LeftRight.Left ? transform.right : -transform.right;
		// Free space of one body width is required before squeezing toward the corner.
		float distance = characterController.radius * 2;

		Vector3 capsuleStart = GetCapsuleStart(transform.position);

		RaycastHit hit;
		bool valid;
		if (Physics.Raycast(capsuleStart, direction, out hit, distance, GameLayer.PlayerCollisionLayerMask)) {
			valid = false;
			Debug.DrawRay(capsuleStart, direction * distance, Color.red);
		} else {
			valid = true;
			Debug.DrawRay(capsuleStart, direction * distance, Color.green);
		}
		return valid;
	}

	void HandleHUDPromt() {

		bool cover = inCover && (atLeftCorner || atRightCorner) && CheckCorner() && !PlayerControls.instance.IsHUDVisible();
		bool switcher = inCover && SwitchCheckPartial() && !PlayerControls.instance.IsHUDVisible();
		// Corner and switch prompts combine into one prompt when both apply; with neither, no
		// prompt is shown.
		if (cover && !switcher) {
			GetComponent<AgentPromptController>().ShowPrompt(AgentPromptController.AgentPrompt.CoverCorner);
		} else if (!cover && switcher) {
			GetComponent<AgentPromptController>().ShowPrompt(AgentPromptController.AgentPrompt.CoverSwitch);
		} else if (cover) {
			GetComponent<AgentPromptController>().ShowPrompt(AgentPromptController.AgentPrompt.CoverCornerAndSwitch);
		}
	}

}
