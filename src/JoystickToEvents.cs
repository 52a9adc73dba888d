using UnityEngine;

public class JoystickToEvents : MonoBehaviour
{
	public static void Do(Transform root, Transform camera, ref float speed, ref float direction)
	{
		Vector3 forward = root.forward;
		float axisRaw = LAInput.GetAxisRaw("Vertical");
		float axisRaw2 = LAInput.GetAxisRaw("Horizontal");
		Vector3 vector = new Vector3(axisRaw2, 0f, axisRaw);
		Vector3 forward2 = camera.forward;
		// Flattening the camera's forward keeps movement on the ground plane when the camera
		// pitches.
		forward2.y = 0f;
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, forward2);
		Vector3 vector2 = rotation * vector;
		Vector2 vector3 = new Vector2(axisRaw2, axisRaw);
		// Diagonal input (1,1) has magnitude 1.41 and is clamped to 1.
		speed = Mathf.Clamp(vector3.magnitude, 0f, 1f);
		// Below the 0.01 dead zone, direction is reset to 0.
		if (speed > 0.01f)
		{
			Vector3 vector4 = Vector3.Cross(forward, vector2);
			// direction runs from -1 to 1 as angle / 180 and is negative to the left of root
			// forward. A move 90 degrees to the right gives 0.5.
			direction = Vector3.Angle(forward, vector2) / 180f * (float)((vector4.y < 0f) ? -1 : 1);
		}
		else
		{
			direction = 0f;
		}
	}
}
