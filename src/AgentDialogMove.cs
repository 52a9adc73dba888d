/*
 * Used during conversations: the constructor resets the shared locomotion values to a standing,
 * non-sprinting walk at zero speed, and Update does nothing, so the agent stays where it is.
 */
using UnityEngine;

public class AgentDialogMove : AgentLocomotionState {
	public AgentDialogMove(GameObject gameObject) : base(gameObject) {
		locomotionController.speed = 0;
		locomotionController.direction = 0;
		locomotionController.isSprinting = false;
		locomotionController.isCrouching = false;
		locomotionController.moveMode = PlayerModeMode.Walk;
	}

	override public void Update() {

	}
}
