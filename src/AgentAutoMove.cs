/*
 * Drives the agent to a fixed point in stages that advance by incrementing the Sequence enum, so
 * the enum's member order is the stage order. If the target is more than 30 degrees off the
 * agent's facing, it first plays a turn-on-the-spot animation and waits for it to finish. It then
 * runs straight at the target until closer than doneThreshold, and then invokes the callback once.
 * Cancel jumps to Done without invoking the callback.
 */
using UnityEngine;

public class AgentAutoMove : AgentLocomotionState {
	/// <summary>
	/// The order matters: Update moves to the next stage with sequence++, so FirstTurnInit,
	/// FirstRotate, MoveRunning and Done must stay in this sequence.
	/// </summary>
	enum Sequence {
		FirstTurnInit,
		FirstRotate,
		MoveRunning,
		Done
	}

	private Vector3 targetPosition;
	private Vector3 moveDirection;
	private float doneThreshold;
	private DoneCallback doneCallback;
	private Sequence sequence;

    public AgentAutoMove(GameObject gameObject, Vector3 targetPosition, Vector3 targetDirection, DoneCallback doneCallback, float doneThreshold) : base(gameObject) {
		Debug.Log ("AgentAutoMove SHOULD NOT BE USED. Use AgentNavMeshMove instead.");

		this.targetPosition = targetPosition;
		this.doneCallback = doneCallback;
        this.doneThreshold = doneThreshold;

		// Clears the shared direction value so any value left by the previous state does not carry
		// into this one.
		locomotionController.direction = 0;
	}

	public bool isDone {
		get {
			return sequence == Sequence.Done;
		}
	}

	public override void Update() {
        moveDirection = MiscUtils.NormalizeXZ(targetPosition - transform.position);

        if (sequence == Sequence.FirstTurnInit) {
			float angle = MiscUtils.SignedAngle(transform.forward, moveDirection);
			if (Mathf.Abs(angle) > 30.0f) {
				animationController.TurnOnTheSpot(angle);
				locomotionController.speed = 0;

				// TurnOnTheSpot is called again every frame until the animator reports the turn
				// state, and only then does the stage advance.
				if (animationController.InTurnOnTheSpotState()) {
					sequence++;
				}
			} else {
				sequence++;
			}
		} else if (sequence == Sequence.FirstRotate) {
			locomotionController.speed = 1.0f;
			// Speed is already set to 1 while the turn plays, but the stage only moves on once the
			// turn-on-the-spot state has ended.
			if (!animationController.InTurnOnTheSpotState()) {
				sequence++;
			}
		} else if (sequence == Sequence.MoveRunning) {
			locomotionController.speed = 1.0f;
			// The agent faces the target directly every frame, so steering comes from the
			// transform rather than from the direction value.
			transform.forward = moveDirection;

			// For example, with doneThreshold 0.5 the agent stops advancing once it is 0.49 units
			// from the target.
			if (Vector3.Distance(transform.position, targetPosition) < doneThreshold) {
				sequence++;
				Done();
			}
		}
	}

    /// <summary>
    /// Unlike Done, this ends the move without calling doneCallback.
    /// </summary>
    public void Cancel() {
		sequence = Sequence.Done;
	}

	/// <summary>
	/// Called after sequence++ has already reached Done, so isDone is true by the time the callback
	/// runs.
	/// </summary>
	private void Done() {
		doneCallback.Invoke ();
		sequence = Sequence.Done;
	}
}
