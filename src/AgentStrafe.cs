/*
 * Movement while aiming: speed lerps toward forward input and direction toward sideways input,
 * both at 8 times deltaTime, while the body turns toward the camera's forward at 20 times
 * deltaTime.
 */
using UnityEngine;

public class AgentStrafe: AgentLocomotionState {
	public AgentStrafe (GameObject gameObject) : base (gameObject) {
	}

	override public void Update() {
		Vector2 input2D = GetInput2D();

		// locomotion
		locomotionController.speed = Mathf.Lerp(locomotionController.speed, input2D.y, Time.deltaTime * 8);
		locomotionController.direction = Mathf.Lerp(locomotionController.direction, input2D.x, Time.deltaTime * 8);

		// yaw rotation with camera
		Quaternion target = Quaternion.LookRotation(cameraForward.forward);
		transform.rotation = Quaternion.Lerp(transform.rotation, target, Time.deltaTime * 20);
	}
}
