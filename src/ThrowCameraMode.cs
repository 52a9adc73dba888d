/*
 * A throwing camera: one unit to the camera's right, 1.4 up when standing or 1 when crouching,
 * with collision distance 1.5 and the default shake. The constructor copies the active mode's
 * rotation, so switching keeps the view.
 */
using UnityEngine;

public class ThrowCameraMode : CameraMode
{

    public ThrowCameraMode()
    {
		rotation = agentCameraController.currentCameraMode.rotation;
	}
	
    private Vector3 offset
    {
        get
        {
            return new Vector3(1f, locomotionController.isCrouching ? 1f : 1.4f, 0);
        }
    }

    public override Quaternion CalculateCameraRotation()
    {
        return NormalCameraRotation(45,60);
    }

    public override Vector3 CalculateCameraPosition()
    {
        // The x offset goes along the camera's right, with no shoulder choice.
        Vector3 cameraMountPoint = playerTransform.position + Vector3.up * offset.y
            + cameraTransform.TransformDirection(Vector3.right * offset.x);

        Vector3 finalCameraPosition = HandleCameraCollision(cameraMountPoint, 1.5f);
        finalCameraPosition = DefaultCameraShakeNudge(finalCameraPosition);

        return finalCameraPosition;
    }

    public override float CalculateCameraShake()
    {
        return DefaulCameraShakeSpin();
    }
}
