using UnityEngine;

/// <summary>
/// Free movement relative to the camera. Input becomes a signed angle from the agent's facing;
/// speed lerps toward the input magnitude, or toward zero while a wall blocks the way. Direction is
/// applied unless the angle exceeds 135 degrees outside idle, where a reverse animation plays
/// instead. From idle, angles beyond 30 degrees trigger a turn-on-the-spot. Wall hits come from
/// OnControllerColliderHit and are cleared by facing away or by OverrideWallHit.
/// </summary>
public class AgentNormalMove : AgentLocomotionState {
	private bool hitWall;
	private Vector3 wallNormal;
	/// <summary>
	/// In degrees; the wall block lifts once the agent's back direction and the wall normal differ
	/// by more than this.
	/// </summary>
	public float wallSlideAngle = 15.0f;

	public AgentNormalMove (GameObject gameObject) : base (gameObject) {

	}

	override public void Update() {
		// stop colliding with the wall only when we are away from the wall
		if (Vector3.Angle (-transform.forward, wallNormal) > wallSlideAngle) {
			hitWall = false;
		}

		Vector2 input2D = GetInput2D ();
		Vector3 input3D = new Vector3 (input2D.x, 0.0f, input2D.y);
		input3D = MiscUtils.NormalizeXZ (agentCamera.transform.TransformDirection (input3D));
		Debug.DrawRay (transform.position + Vector3.up, input3D);

		// signed angle between -180 and 180
		float angle = Vector3.Angle(transform.forward, input3D);
		// The sign of the cross product's Y gives the side. For example, with forward (0,0,1) and
		// input (1,0,0), the cross product is (0,1,0), so input to the right gives a positive
		// angle.
		if (Vector3.Cross(transform.forward, input3D).y < 0) {
			angle = -angle;
		}

		// if hitWall, then stand still
		float target = hitWall ? 0 : input3D.magnitude;
		locomotionController.speed = Mathf.Lerp(locomotionController.speed, target, 16.0f * Time.deltaTime);
		float direction = (input3D != Vector3.zero) ? angle : 0;

		// Angles under 135 degrees, or any angle while idle, go straight to the controller.
		if (Mathf.Abs(direction) < 45.0f || animationController.InIdleState()) {
			locomotionController.direction = direction;
		}
		else if (Mathf.Abs(direction) < 135.0f) {
			locomotionController.direction = direction;
		}
		else {
			// Reverse animations start only while moving and not already in a transition; the
			// angle's sign picks the left or right variant.
			if (animationController.InMoveState() && !animationController.IsInTransition()) {
				if (angle < 0) {
					animationController.ReverseLeft();
				} else {
					animationController.ReverseRight();
				}
			}
		}

		// Turning on the spot happens only from idle, with input, outside a transition and beyond
		// 30 degrees either way.
		if (direction > 30.0f || direction < -30.0f) {
			if (input3D.magnitude > 0 && animationController.InIdleState() && !animationController.IsInTransition()) {
				// turn on the spot
				animationController.TurnOnTheSpot (direction);
			}
		}
	}

	public override void OnControllerColliderHit(ControllerColliderHit hit) {
		base.OnControllerColliderHit(hit);

		// not grounded and not a step || a door
		if (Vector3.Angle(hit.normal, Vector3.up) > characterController.slopeLimit && 
		    Mathf.Abs(hit.point.y - transform.position.y) > characterController.stepOffset && 
		    hit.gameObject.name != "ShellCase(Clone)" && !IsDoor(hit.gameObject)) {
			hitWall = true;
			wallNormal = hit.normal;
		}
	}

    /// <summary>
    /// True when the object or its direct parent is on the Door or FenceDoor layer.
    /// </summary>
    private bool IsDoor(GameObject hitGameObject) {
        return hitGameObject.layer == LayerMask.NameToLayer("Door") || 
            (hitGameObject.transform.parent != null && hitGameObject.transform.parent.gameObject.layer == LayerMask.NameToLayer("Door")) ||
            hitGameObject.layer == LayerMask.NameToLayer("FenceDoor") ||
            (hitGameObject.transform.parent != null && hitGameObject.transform.parent.gameObject.layer == LayerMask.NameToLayer("FenceDoor"));
	}

	/// <summary>
	/// Called by the controller before a crouch toggle, so the agent is not left blocked by an
	/// earlier wall hit.
	/// </summary>
	public void OverrideWallHit() {
		hitWall = false;
	}
}
