/*
 * Free-fly camera steered by the look axes and moved along its own forward, right and up axes at 5
 * units per second from the movement axes and E/Q. Space toggles a lock that freezes it at its
 * current position and rotation.
 */
using UnityEngine;

public class DetachedCamera : CameraMode
{
	public bool locked;
	
	public DetachedCamera()
	{
		if (agentCameraController.currentCameraMode != null)
		{
			rotation = agentCameraController.currentCameraMode.rotation;
		}
	}

	public override Quaternion CalculateCameraRotation(){
		if(locked) return cameraTransform.transform.rotation;
		return NormalCameraRotation(80f, 80f);
	}
	
	public override Vector3 CalculateCameraPosition()
	{
		// The lock toggle is read here, so it changes only when a position is computed.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			locked = !locked;
			Debug.Log("Detached camera " + (locked ? "LOCKED" : "UNLOCKED"));
		}
		
		if(locked) return cameraTransform.transform.position;

		Vector3 cameraPosition = cameraTransform.transform.position;
		
		float v = LAInput.GetAxisRaw("Vertical");
		float h = LAInput.GetAxisRaw("Horizontal");
		
		float up = 0f;
		
		// E takes precedence when both E and Q are held.
		if		(UnityEngine.Input.GetKey(KeyCode.E))	up = 1f;
		else if	(UnityEngine.Input.GetKey(KeyCode.Q))	up = -1f;

		cameraPosition += cameraTransform.transform.forward * v * 5f * Time.deltaTime;
		cameraPosition += cameraTransform.transform.right * h * 5f * Time.deltaTime;
		cameraPosition += cameraTransform.transform.up * up * 5f * Time.deltaTime;
		
		return cameraPosition;
	}

	public override float CalculateCameraShake()
	{
		return 0;
	}
}
