/*
 * A lockpicking camera that works out one fixed spot beside the lock-pick door when it is built.
 * Each frame it snaps to that spot and turns toward the player. The constructor also sets the
 * field of view to 40.
 */
using UnityEngine;

public class LockpickingCameraMode : CameraMode
{
	private const float LockpickingFov = 40f;
	private Vector3 lookatPos;
	private Vector3 finalPosition;
	private float  initialY;
	
	public LockpickingCameraMode()
	{
		// Only the height is kept: 1.3 behind the player and 1.2 up. For a player at y = 0,
		// initialY is 1.2.
		var originalEyePos=	playerTransform.position - playerTransform.forward * 1.3f;
		originalEyePos+= Vector3.up * 1.2f;
		initialY = 	originalEyePos.y;
		
		cameraTransform.camera.fieldOfView = LockpickingFov;
		
		// final position:
		
		Vector3 tempCamOriginalPosition = agentCameraController.transform.position;
		Quaternion tempCamOriginalRotation = agentCameraController.transform.rotation;
		
		cameraTransform.position = agentCameraController.LockPickPlayerPosition;
		cameraTransform.rotation = Quaternion.LookRotation(agentCameraController.LockPickDoor.transform.position);
		
		
		// The player's side of the door, taken from the door's local z, picks the sign. Positive z
		// gives +1, and zero or negative gives -1.
		Vector3 localCameraTrackPoint = agentCameraController.LockPickDoor.InverseTransformPoint(playerTransform.position);
		int signOffset = -1;
		if(localCameraTrackPoint.z > 0)
		{
			signOffset = 1;
		}
		else if (localCameraTrackPoint.z < 0)
		{
			signOffset = -1;
		}
		
		
		// Half the vector from the door to the lock-pick player position, so adding it to the door
		// position gives their midpoint.
		Vector3 directionToPlayer = (agentCameraController.LockPickPlayerPosition - agentCameraController.LockPickDoor.transform.position) /2;
		
		
		// Pushes the midpoint 1.3 along the door's forward axis toward the player's side, then
		// replaces the height with initialY.
		finalPosition =( agentCameraController.LockPickDoor.transform.position + directionToPlayer + agentCameraController.LockPickDoor.forward * 1.3f* signOffset);
		finalPosition = new  Vector3(finalPosition.x, initialY, finalPosition.z);
		
		
		// Puts the camera back in its saved pose, so building the mode does not move the camera.
		cameraTransform.position = tempCamOriginalPosition;
		cameraTransform.rotation = tempCamOriginalRotation;
	}
	
	public override Quaternion CalculateCameraRotation()
	{  
		// Looks at the player at the camera's own height, so the camera turns only horizontally.
		// It eases by 5 × deltaTime each call.
		Vector3 playerChestToCameraPosition = new Vector3(playerTransform.position.x,cameraTransform.position.y, playerTransform.position.z) - cameraTransform.position;
		Quaternion targetRotation = Quaternion.LookRotation(playerChestToCameraPosition);
		
		cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, targetRotation, Time.deltaTime * 5);
		return cameraTransform.rotation;
	}
	
	public override Vector3 CalculateCameraPosition ()
	{
		cameraTransform.position = finalPosition;
		return cameraTransform.position;
	}
	
	public override float CalculateCameraShake ()
	{
		return 0f;
	}
}
