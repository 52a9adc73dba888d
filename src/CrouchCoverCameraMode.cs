/*
 * Over-the-shoulder camera for crouched cover: the shoulder follows the cover controller's facing
 * each frame, and when the camera pitches down the orbit origin is pushed forward and the distance
 * lengthened. It copies the active mode's rotation, so an active mode must already exist.
 */
using UnityEngine;

public class CrouchCoverCameraMode : CameraMode
{
	Vector3 offset;

	public CrouchCoverCameraMode()
	{
		offset = targetOffset;
		rotation = agentCameraController.currentCameraMode.rotation;
	}

	Vector3 targetOffset
	{
		get
		{
			// Unity reports downward pitch as 0–90 degrees, so z is 1 when looking level or down.
			return new Vector3(shoulder == LeftRight.Right? .5f : -.5f, 1.2f, cameraTransform.rotation.eulerAngles.x <= 90f? 1f : 0f);
		}
	}

	float targetDistance
	{
		get
		{
			return cameraTransform.rotation.eulerAngles.x <= 90f? 2.5f : 1.5f;
		}
	}
	
	public override Quaternion CalculateCameraRotation(){
		return NormalCameraRotation(60f, 60f);
	}

	public override Vector3 CalculateCameraPosition()
	{
		shoulder = ph.lookingLeft? LeftRight.Left : LeftRight.Right;
		UpdateOffset();

		Vector3 lookAtPosition = playerTransform.position + new Vector3(0, 0, playerTransform.forward.z) * -0.2f;
		Vector3 targetOffsetPosition = new Vector3(cameraTransform. transform.forward.x, 0, cameraTransform.transform.forward.z).normalized * offset.z;
		// Pitched down, the distance grows as 2.5 / cos(pitch), held between 2.5 and 2.75: at 20°
		// that is about 2.66, and at 30° it caps at 2.75.
		float targetDistance = cameraTransform.rotation.eulerAngles.x <= 90f ? Mathf.Clamp(this.targetDistance / Mathf.Cos(Mathf.Deg2Rad * cameraTransform.rotation.eulerAngles.x), this.targetDistance, 2.75f) : this.targetDistance;

		Vector3 origin = lookAtPosition + cameraTransform.TransformDirection(Vector3.right * offset.x) + Vector3.up * offset.y + targetOffsetPosition;
		Vector3 cameraPosition = HandleCameraCollision(origin, targetDistance);
		
		cameraPosition = DefaultCameraShakeNudge(cameraPosition);
		
		Debug.DrawLine(lookAtPosition, origin, Color.green);
		Debug.DrawLine(cameraPosition, origin, Color.green);
		return cameraPosition;
	}
	
	public override float CalculateCameraShake()
	{
		return DefaulCameraShakeSpin();
	}

	protected virtual void UpdateOffset()
	{
		// Only the side offset eases; height and forward push snap to their targets.
		offset = new Vector3(Mathf.Lerp(offset.x, targetOffset.x, Time.deltaTime * 8f), targetOffset.y, targetOffset.z);
	}

}
