/*
 * Keeps the agent pressed against cover and moves it sideways along the cover. Every frame, unless
 * exiting, a capsule is cast backwards to find the cover surface and record a target position and
 * normal; if nothing is hit, cover is exited. Then one of four modes runs: an enter or
 * switch-cover animation clears the input, an inside-corner turn rotates the agent, a timed move
 * around a corner keeps it snapped to the wall, or normal input sets the side, speed and crouch.
 * Finally, Move applies a sideways velocity through the CharacterController, scaled by the shared
 * direction and speed.
 */
using UnityEngine;

public class AgentCoverMove : AgentLocomotionState {
	private readonly AgentCoverController coverController;

	// lastInput initialized to zero, to trigger a change when they first take the cover
	private Vector2 lastInput;
	/// <summary>
	/// Set by DetectInsideCorners and cleared in Update once the agent faces within 5 degrees of
	/// the new wall's normal.
	/// </summary>
	public bool movingInsideCorner;
	private Vector3 insideCornerForward;

	public bool movingAroundCorner;
    /// <summary>
    /// Counts down from 1 second when crouching or 0.75 seconds when standing, as set in
    /// MoveAroundCorner.
    /// </summary>
    private float moveAroundCornerTimer;
	public bool lastHighCover;

	public bool exiting;

	public Vector3 targetPosition;
	public Vector3 targetNormal;

	private float speed;

	public AgentCoverMove(GameObject gameObject) : base(gameObject) {
        coverController = gameObject.GetComponent<AgentCoverController>();

		// Right maps to 1 and Left maps to -1; Move multiplies -transform.right by this value, so
		// 1 slides the agent along its own left.
		locomotionController.direction = coverController.enterCoverLocation.leftRight == LeftRight.Right ? 1f : -1f;
		lastHighCover = coverController.highCover;
	}

    override public void Update() {
        if (exiting) {
			return;
		}

        // Runs before the mode is chosen, so VelcroToCover uses this frame's surface; it may call
        // ExitCover when no cover is behind the agent.
        BackCapsuleCast();

        if (animationController.InSwitchCoverState() || animationController.InEnterCoverState()) {
            // Clearing the input during these animations makes the first input afterwards count as
            // a change in ProcessInput.
            lastInput = Vector3.zero;
        } else if (movingInsideCorner) {
            // The factor is 10 times deltaTime, so at 60 frames per second the agent turns about a
            // sixth of the remaining angle each frame.
            transform.forward = Vector3.Lerp(transform.forward, -insideCornerForward, 10 * Time.deltaTime);

			if (Vector3.Angle(transform.forward, -insideCornerForward) < 5) {
                movingInsideCorner = false;
			}
		} else if (movingAroundCorner) {
			locomotionController.speed = 1;
			VelcroToCover();

            if (moveAroundCornerTimer > 0f) {
                moveAroundCornerTimer -= Time.deltaTime;
            } else {
                movingAroundCorner = false;
            }
		} else {
			ProcessInput();

			// Low cover always forces a crouch; a change from low to high cover stands the agent
			// up once, and after that the player may crouch behind high cover.
			if (!coverController.highCover && !locomotionController.isCrouching) {
				locomotionController.isCrouching = true;
			}

			if (!lastHighCover && coverController.highCover) {
				locomotionController.isCrouching = false;
			}

			lastHighCover = coverController.highCover;

            // Corner interpolation takes priority over snapping to the surface, so only one of
            // them moves the agent each frame.
            if (!InterpolationToCoverCorners()) {
				VelcroToCover();
			}

            DetectInsideCorners();
		}

		Move();
	}

    /// <summary>
    /// Returns true when the cover controller reports the agent near the right or left corner,
    /// after asking it to interpolate toward that corner.
    /// </summary>
    private bool InterpolationToCoverCorners() {
		if (coverController.closeToRightCorner) {
			coverController.InterpolateToCorner(LeftRight.Right);
			return true;
        } else if (coverController.closeToLeftCorner) {
			coverController.InterpolateToCorner(LeftRight.Left);
            return true;
        }

        return false;
    }

	private void VelcroToCover() {
		// A zero vector means no cast has hit cover yet, so the agent is not pulled toward the
		// world origin.
		if (targetPosition == Vector3.zero) {
			Debug.LogWarning("targetPosition is zero!");
			return;
		}
		if (targetNormal == Vector3.zero) {
			Debug.LogWarning("targetNormal is zero!");
			return;
		}

		// The blend factor is 16 times deltaTime, which at 60 frames per second covers roughly a
		// quarter of the gap each frame.
		transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 16);
		transform.forward = Vector3.Lerp(transform.forward, targetNormal, Time.deltaTime * 16);
	}

	private void BackCapsuleCast() {
		// Skipped during switch-cover and enter-cover animations, so the targets keep their last
		// values while those play.
		if (animationController.InSwitchCoverState ()) {
			return;
		}

		if (animationController.InEnterCoverState ()) {
			return;
		}

		RaycastHit info;
		if (Physics.CapsuleCast(coverController.GetCapsuleStart(transform.position), coverController.GetCapsuleEnd(transform.position), characterController.radius, -transform.forward, out info, 1f, GameLayer.CoverLayerMask)) {
			Vector3 normal = MiscUtils.NormalizeXZ(info.normal);
			// The target sits 0.04 units beyond the capsule radius from the hit point, along the
			// surface normal, so the capsule rests just off the wall.
			Vector3 position = info.point + info.normal * (characterController.radius + 0.04f);
			position.y = transform.position.y; // descend to ground

			targetPosition = position;
			targetNormal = normal;

			Debug.DrawRay(info.point, info.normal, Color.magenta);
		} else {
			// Losing the cover surface behind the agent makes it leave cover.
			Debug.LogError("Cover raycast missing");
			coverController.ExitCover();
		}
	}

	private void DetectInsideCorners() {
        // Casts 0.1 units sideways toward the side the agent is looking; a hit means a wall ahead
        // along the cover, and its reversed normal becomes the facing target for the inside-corner
        // turn.
        Vector3 dir = coverController.lookingLeft ? transform.right : -transform.right;

        RaycastHit info;
        if (Physics.CapsuleCast(coverController.GetCapsuleStart(), coverController.GetCapsuleEnd(), characterController.radius, dir, out info, 0.1f, GameLayer.CoverLayerMask)) {
            movingInsideCorner = true;
            insideCornerForward = MiscUtils.NormalizeXZ(-info.normal);
        }
    }

    /// <summary>
    /// The side only changes when the 2D input changes since the last frame. The camera-relative
    /// input is projected onto the agent's right axis, so input straight along it picks a side,
    /// while purely perpendicular input projects to zero and picks neither.
    /// </summary>
    private void ProcessInput() {
        Vector2 input2D = GetInput2D();
		Vector3 input3D = GetInput3D();

        Debug.DrawRay(transform.position + Vector3.up, input3D);

		// input change detection
		if (input2D != lastInput) {
			
			Vector3 dir = transform.right;
			Vector3 newDir = Vector3.Project(input3D, dir).normalized;
            
			
            if (input3D.magnitude > 0) {
				// Input toward -right gives direction 1, which Move turns into motion along
				// -right, so the agent moves the way the stick points.
				if (newDir == -dir) { // from right to left
					locomotionController.direction = 1;
					coverController.lookingLeft = false;
				} else if (newDir == dir) { // from left to right
					locomotionController.direction = -1;
					coverController.lookingLeft = true;
				}
			}
		}

		lastInput = input2D;

        // speed management
        if ((coverController.lookingLeft && !coverController.atLeftEdge || coverController.lookingRight && !coverController.atRightEdge) && input3D.magnitude > 0) {
			locomotionController.speed = input3D.magnitude;
        } else {
            locomotionController.speed = 0;
        }
    }

    public void Move() {
		if (animationController.InSwitchCoverState ()) {
			return;
		}
		// Movement is skipped entirely during a cover switch. The target speed is 1.5 crouching or
		// 2.2 standing, but only while the animator is in or entering the cover-move state. For
		// example, standing with direction 1 and full input, the speed settles at 2.2 and the
		// agent moves 2.2 units per second along -right.
		float maxSpeed = locomotionController.isCrouching ? 1.5f : 2.2f;
        float target = (animationController.InCoverMoveState () || animationController.NextCoverMoveState ()) ? maxSpeed : 0;
        speed = Mathf.Lerp(speed, target, Time.deltaTime * 16);
        Vector3 velocity = -transform.right * locomotionController.direction * locomotionController.speed * speed;
        characterController.Move(Time.deltaTime * velocity);
	}

    /// <summary>
    /// While the timer runs, Update skips input and corner checks, moves at speed 1 and keeps
    /// snapping to the cover surface.
    /// </summary>
    public void MoveAroundCorner() {
        movingAroundCorner = true;
        moveAroundCornerTimer = locomotionController.isCrouching ? 1f : 0.75f;
    }
}
