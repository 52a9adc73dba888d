/*
 * Turns the NavMeshAgent's desired velocity into the shared speed and direction values that
 * animate the agent. It reports isDone once the path is computed and the remaining distance is
 * within the agent's stopping distance. When nearly stopped and more than 5 degrees off the path,
 * it starts a turn-on-the-spot first; when facing more than 90 degrees away it holds speed at
 * zero, and beyond 135 degrees it triggers a reverse animation.
 */
using UnityEngine;

public class AgentNavmeshMove : AgentLocomotionState {
	private readonly Vector3 targetPosition;
	private readonly float stoppingDistance;
	private readonly NavMeshAgent navMeshAgent;
	private AnimationSequence totsSequence = AnimationSequence.Done;

	public bool isDone = false;

    public AgentNavmeshMove(GameObject gameObject) : base(gameObject) {
		// The NavMeshAgent and locomotion controller come from the local avatar, not from the
		// passed gameObject.
		navMeshAgent = GameInfoHelper.GetMyAvatar().GetComponent<NavMeshAgent>();

		locomotionController = GameInfoHelper.GetMyAvatar().GetComponent<AgentLocomotionController>();

		this.stoppingDistance = navMeshAgent.stoppingDistance;
		locomotionController.isSprinting = false;
		locomotionController.isCrouching = false;
		locomotionController.moveMode = PlayerModeMode.Walk;
	}

	override public void Update() {
		// arrived at destination
		if (!navMeshAgent.pathPending && navMeshAgent.remainingDistance <= stoppingDistance) {
			locomotionController.speed = 0;
			isDone = true;
			return;
		}

		// when the navMeshAgent is having its first path computed
		if (navMeshAgent.desiredVelocity == Vector3.zero) {
			return;
		}

		// convert it to have the same meaning as the locomotionController one
		// (-180, 180)
		float totsSignedAngle = MiscUtils.SignedAngle(transform.forward, navMeshAgent.desiredVelocity);

		// The first eligible frame only starts the turn. Later frames set speed from the desired
		// velocity, which lifts speed above 0.1 and moves into the other branch.
		if (locomotionController.speed < 0.1f && Mathf.Abs(totsSignedAngle) > 5) {
			if (totsSequence == AnimationSequence.Done) {
				animationController.TurnOnTheSpot(totsSignedAngle);
				totsSequence = AnimationSequence.Initianted;
			} else {
				float speed = navMeshAgent.desiredVelocity.magnitude;
				locomotionController.speed = speed;
			}
		} else {
			// speed should be more than 0 only when facing forward
			if (Mathf.Abs(totsSignedAngle) > 90.0f) {
				locomotionController.speed = 0;
			} else {
				float speed = navMeshAgent.desiredVelocity.magnitude;
				locomotionController.speed = speed;
			}

			locomotionController.direction = totsSignedAngle;

			if (totsSignedAngle > 135.0f) {
				animationController.ReverseRight();
			}
		
			if (totsSignedAngle < -135.0f) {
				animationController.ReverseLeft();
			}
		}
	}
}
