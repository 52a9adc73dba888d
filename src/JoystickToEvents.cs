/*
 * Turns the raw stick, read in camera space, into a speed from 0 to 1 and a signed turn relative
 * to root's facing.
 */
using UnityEngine;

public class JoystickToEvents : MonoBehaviour
{
	public static void Do(Transform root, Transform camera, ref float speed, ref float direction)
	{
		Vector3 forward = root.forward;
		float vertical = LAInput.GetAxisRaw("Vertical");
		float horizontal = LAInput.GetAxisRaw("Horizontal");
		Vector3 inputDirection = new Vector3(horizontal, 0f, vertical);
		Vector3 cameraForward = camera.forward;
		cameraForward.y = 0f;
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, cameraForward);
		Vector3 moveDirection = rotation * inputDirection;
		Vector2 stickInput = new Vector2(horizontal, vertical);
		speed = Mathf.Clamp(stickInput.magnitude, 0f, 1f);
		if (speed > 0.01f)
		{
			Vector3 cross = Vector3.Cross(forward, moveDirection);
			// The angle divided by 180 gives a value from 0 to 1, signed by the cross product's y.
			// A stick pointing 90° right of facing gives 0.5; pointing left gives -0.5.
			direction = Vector3.Angle(forward, moveDirection) / 180f * ((cross.y < 0f) ? -1 : 1);
		}
		else
		{
			direction = 0f;
		}
	}
}
