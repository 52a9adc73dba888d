/*
 * Moves an aiming character to a destination while it keeps facing its target's last known
 * position, or the destination when it has no target. The constructor samples the destination
 * within one unit on area mask 1 and re-enables a disabled agent and character controller before
 * setting the path. Once the path is computed, each Update picks Walk or Run and maps the agent's
 * desired velocity onto local strafe axes. On arrival it zeroes movement, marks isDone and turns
 * on the spot toward the look target.
 */
using UnityEngine;

public class AIStrafeTo : AILocomotionState
{
	private readonly AIKnowledge knowledge;

	private readonly bool walkOnly;

	public AIStrafeTo(GameObject gameObject, Vector3 destination, bool walkOnly) : base(gameObject)
	{
		knowledge = gameObject.GetComponent<AIKnowledge>();
		this.walkOnly = walkOnly;
		locomotionController.isAiming = true;
		NavMeshHit hit;
		NavMesh.SamplePosition(destination, out hit, 1f, 1);
		if (!navMeshAgent.enabled)
		{
			Debug.LogWarning("Why was navMeshAgent disabled?");
			navMeshAgent.enabled = true;
			characterController.enabled = true;
		}
		navMeshAgent.SetDestination(hit.position);
	}

	public override void Update()
	{
		if (!navMeshAgent.pathPending)
		{
			Vector3 closeByPosition = AILocomotionState.FindCloseByPosition(navMeshAgent.destination, transform.position);
			if (closeByPosition != navMeshAgent.destination)
			{
				navMeshAgent.SetDestination(closeByPosition);
			}
			NavVisualization();
			GettingStuckPrevention();
			// Walks when within two units of the end or when walkOnly is set; otherwise runs.
			locomotionController.moveMode = ((navMeshAgent.remainingDistance < 2f || walkOnly) ? AIMoveMode.Walk : AIMoveMode.Run);
			if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
			{
				isDone = true;
				// A turn is only requested if the look target is over 0.4 units away, more than
				// five degrees off, and no turn is already playing. Since isDone does not stop
				// these checks here, they repeat on any later frames the state is updated.
				Vector3 lookTarget = ((knowledge.target != null) ? knowledge.target.lastKnownPosition : navMeshAgent.destination);
				if (!MiscUtils.WithinDistance(lookTarget, transform.position, 0.4f))
				{
					Vector3 direction = MiscUtils.NormalizeXZ(lookTarget - transform.position);
					float angle = MiscUtils.SignedAngle(transform.forward, direction);
					if (Mathf.Abs(angle) > 5f && !animationController.InTurnOnTheSpotState())
					{
						animationController.TurnOnTheSpot(angle, false);
					}
				}
				locomotionController.speed = 0f;
				locomotionController.direction = 0f;
			}
			else
			{
				Vector3 lookDirection = ((knowledge.target == null) ? MiscUtils.NormalizeXZ(navMeshAgent.destination - transform.position) : MiscUtils.NormalizeXZ(knowledge.target.lastKnownPosition - transform.position));
				Vector3 desiredVelocity = navMeshAgent.desiredVelocity;
				if (animationController.InAimState())
				{
					// Facing is blended toward the look direction only while in the aim animation
					// state, at a rate of four per second.
					transform.forward = Vector3.Lerp(transform.forward, lookDirection, Time.deltaTime * 4f);
				}
				// The local velocity is multiplied by its own magnitude, so each component scales
				// with speed squared before rounding to whole numbers. For example, 2 straight
				// ahead gives z = 4; a 0.6 purely sideways velocity gives 0.36, which rounds to 0.
				Vector3 localVelocity = transform.InverseTransformDirection(desiredVelocity) * navMeshAgent.desiredVelocity.magnitude;
				float x = localVelocity.x;
				float z = localVelocity.z;
				locomotionController.speed = Mathf.Round(z);
				locomotionController.direction = Mathf.Round(x);
			}
		}
	}
}
