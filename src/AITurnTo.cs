/*
 * Turns a stationary, non-aiming character on the spot toward a direction. The turn starts in the
 * constructor, and isDone is marked once the animator has entered and then left the turn state.
 */
using UnityEngine;

public class AITurnTo : AILocomotionState
{
	public AnimationSequence sequence;

	public AITurnTo(GameObject gameObject, Vector3 direction, bool fast) : base(gameObject)
	{
		locomotionController.isAiming = false;
		locomotionController.speed = 0f;
		locomotionController.direction = 0f;
		sequence = AnimationSequence.Initianted;
		float angle = MiscUtils.SignedAngle(transform.forward, direction);
		animationController.TurnOnTheSpot(angle, fast);
	}

	public override void Update()
	{
		// Requiring the Initianted-to-Playing step first keeps the state from finishing before the
		// animator has entered the turn.
		if (sequence == AnimationSequence.Initianted && animationController.InTurnOnTheSpotState())
		{
			sequence = AnimationSequence.Playing;
		}
		if (sequence == AnimationSequence.Playing && !animationController.InTurnOnTheSpotState())
		{
			sequence = AnimationSequence.Done;
			isDone = true;
		}
	}
}
