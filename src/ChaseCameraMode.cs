/*
 * Third-person follow camera that eases a shoulder offset and a distance toward crouch-dependent
 * targets each frame, then runs the shared collision sweep and sprint bob. The base constructor
 * calls the overridden shoulder setup before this body runs, so targetOffset already sees the
 * chosen shoulder.
 */
using UnityEngine;

public class ChaseCameraMode : CameraMode
{
	Vector3 offset;
	float distance;
	
	Vector3 targetOffset
	{
		get
		{
			return new Vector3(shoulder == LeftRight.Right? .4f : -.4f, locomotionController.isCrouching? 1f:1.4f, 0f);
		}
	}

	float targetDistance
	{
		get
		{
			return locomotionController.isCrouching? 2.5f:3.5f;
		}
	}
	
	public ChaseCameraMode()
	{
		offset = targetOffset;
		distance = targetDistance;
		
		// Carries over the previous mode's angles; without one, only the yaw is taken from the
		// heading of the player object found by tag.
		if (agentCameraController.currentCameraMode != null)
		{
			rotation = agentCameraController.currentCameraMode.rotation;
		}
		
		else
		{
			rotation.x = GameInfo.IsAlnevan ? GameObject.FindGameObjectWithTag("PlayerAlnevan").transform.eulerAngles.y : GameObject.FindGameObjectWithTag("Player").transform.eulerAngles.y;
		}
	}



	public override Quaternion CalculateCameraRotation(){
		return NormalCameraRotation(60f, 80f);
	}

	public override Vector3 CalculateCameraPosition()
	{
		if (cameraTransform == null) return Vector3.one;
		
		UpdateOffset();

		// Eases at 2×deltaTime: at 50 fps, going from 2.5 toward 3.5 gives 2.54 after one frame.
		distance = Mathf.Lerp(distance, targetDistance, Time.deltaTime * 2f);
		
		Vector3 lookAtPosition = playerTransform.position + Vector3.up * offset.y + cameraTransform.TransformDirection(Vector3.right * offset.x);
		Vector3 cameraPosition = HandleCameraCollision(lookAtPosition, distance);
		
		cameraPosition = DefaultCameraShakeNudge(cameraPosition);
		
		return cameraPosition;
	}

	public override float CalculateCameraShake()
	{
		return DefaulCameraShakeSpin();
	}

	void UpdateOffset()
	{
		offset = Vector3.Lerp(offset, targetOffset, Time.deltaTime * 8f);
	}

	protected override void InitialShoulderPosition()
	{
		// Leaving either cover mode keeps the shoulder the player entered cover on.
		if (agentCameraController.currentCameraMode != null &&
		    (agentCameraController.currentCameraMode.GetType() == typeof(CrouchCoverCameraMode) ||
		    agentCameraController.currentCameraMode.GetType() == typeof(StandCoverCameraMode)))
		{
			shoulder = playerTransform.GetComponent<AgentCoverController>().enterCoverShoulder;
		}
		else
		{
			base.InitialShoulderPosition();
		}
	}
}
