/*
 * Drives a navmesh-steered character toward a destination snapped onto the navmesh. Each frame it
 * turns the agent's desired velocity into speed and direction on the locomotion controller. The
 * constructor fixes the stopping distance, move mode and gun sweep, then issues the path request.
 * Update moves a turn-on-the-spot sequence through Initianted, Playing and Done as the animator
 * enters and leaves that state. A standing character more than five degrees off the path turns in
 * place first. Otherwise it moves, stopping when the path is over ninety degrees away, and isDone
 * is set once within stopping distance.
 */
using UnityEngine;

public class AINormalMoveTo : AILocomotionState
{
	private readonly Vector3 targetPosition;

	private readonly float stoppingDistance;

	private readonly bool decelerate;

	private AnimationSequence totsSequence = AnimationSequence.Done;

	public AINormalMoveTo(GameObject gameObject, Vector3 destination, AIMoveMode moveMode, float stoppingDistance, bool gunUp, bool decelerate) : base(gameObject)
	{
		// A positive argument wins. Otherwise the field, still zero at this point in construction,
		// falls through to the agent's own stoppingDistance; for example, passing -1 with an agent
		// value of 0.5 gives 0.5.
		this.stoppingDistance = ((stoppingDistance <= 0f) ? ((this.stoppingDistance != 0f) ? this.stoppingDistance : navMeshAgent.stoppingDistance) : stoppingDistance);
		locomotionController.moveMode = moveMode;
		locomotionController.isAiming = false;
		animationController.sweep = ((!gunUp) ? 0f : 1f);
		this.decelerate = decelerate;
		NavMeshHit hit;
		// The destination is searched for within two units. If no sample is found, no destination
		// is set here and targetPosition keeps its default.
		if (NavMesh.SamplePosition(destination, out hit, 2f, AILocomotionController.navLayerMask))
		{
			targetPosition = hit.position;
			SetDestination();
		}
		else
		{
			Debug.LogError(Knowledge.prefix + "Could not find navmesh sample for destination " + destination);
		}
	}

	private void SetDestination()
	{
		if (!navMeshAgent.SetDestination(targetPosition))
		{
			Debug.LogError("SetDestination failed for: " + navMeshAgent.gameObject.name);
		}
	}

	public override void Update()
	{
		// The whole frame is skipped while either component is disabled, so no steering or
		// completion happens then.
		if (!navMeshAgent.enabled || !characterController.enabled)
		{
			return;
		}
		NavVisualization();
		GettingStuckPrevention();
		// These two checks advance the sequence one step per animator transition. Playing only
		// becomes Done after the turn state was actually entered and then left, so a turn that has
		// not started yet is not taken as finished.
		if (totsSequence == AnimationSequence.Initianted && animationController.InTurnOnTheSpotState())
		{
			totsSequence = AnimationSequence.Playing;
		}
		if (totsSequence == AnimationSequence.Playing && !animationController.InTurnOnTheSpotState())
		{
			totsSequence = AnimationSequence.Done;
		}
		// remainingDistance is only meaningful once the path is computed, so all steering waits
		// for pathPending to clear.
		if (!navMeshAgent.pathPending)
		{
			// When FindCloseByPosition yields a different point, that point replaces the agent's
			// destination.
			Vector3 closeByPosition = AILocomotionState.FindCloseByPosition(navMeshAgent.destination, transform.position);
			if (closeByPosition != navMeshAgent.destination)
			{
				navMeshAgent.SetDestination(closeByPosition);
			}
			// Deceleration is optional; without it the speed from the last frame is left on the
			// controller when the state completes.
			if (navMeshAgent.remainingDistance <= stoppingDistance)
			{
				if (decelerate)
				{
					locomotionController.speed = 0f;
				}
				isDone = true;
			}
			else if (!(navMeshAgent.desiredVelocity == Vector3.zero))
			{
				float angle = MiscUtils.SignedAngle(transform.forward, navMeshAgent.desiredVelocity);
				// Only a nearly stationary character (speed under 0.1) turns in place. A new turn
				// starts only when no sequence is pending; while one is pending, speed follows the
				// desired velocity.
				if (locomotionController.speed < 0.1f && Mathf.Abs(angle) > 5f)
				{
					if (totsSequence == AnimationSequence.Done)
					{
						animationController.TurnOnTheSpot(angle, false);
						totsSequence = AnimationSequence.Initianted;
					}
					else
					{
						float desiredSpeed = navMeshAgent.desiredVelocity.magnitude;
						locomotionController.speed = desiredSpeed;
					}
				}
				else
				{
					// Beyond 90 degrees the character halts, but direction still carries the
					// angle. Past ±135 degrees a reverse animation also fires if walking or
					// running; for example, an angle of 150 gives speed 0, direction 150 and
					// ReverseRight.
					if (Mathf.Abs(angle) > 90f)
					{
						locomotionController.speed = 0f;
					}
					else
					{
						float desiredSpeed = navMeshAgent.desiredVelocity.magnitude;
						locomotionController.speed = desiredSpeed;
					}
					locomotionController.direction = angle;
					if (animationController.InWalkState() || animationController.InRunState())
					{
						if (angle > 135f)
						{
							animationController.ReverseRight();
						}
						if (angle < -135f)
						{
							animationController.ReverseLeft();
						}
					}
				}
			}
		}
	}
}
