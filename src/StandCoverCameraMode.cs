/*
 * A shoulder camera for standing in cover. The shoulder follows the way the cover controller is
 * looking, and the offset eases toward that side. Position comes from a point at the player, with
 * collision handling and shake nudging. The constructor copies the active mode's rotation, so
 * switching to this mode keeps the view.
 */
using UnityEngine;

public class StandCoverCameraMode : CameraMode
{
    protected Vector3 offset;
    protected AgentCoverController coverController;
    
    public StandCoverCameraMode()
    {
        coverController = playerTransform.GetComponent<AgentCoverController>();
        offset = targetOffset;
        rotation = agentCameraController.currentCameraMode.rotation;
    }

    private Vector3 targetOffset
    {
        get
        {
            // 0.5 to the right or left by shoulder, 1.5 up, with no forward part.
            return new Vector3(shoulder == LeftRight.Right ? 0.5f : -0.5f, 1.5f, 0);
        }
    }

    public override Quaternion CalculateCameraRotation()
    {
        return NormalCameraRotation(60, 60);

    }

    public override Vector3 CalculateCameraPosition()
    {
        
        // Looking left casts 0 to LeftRight; anything else casts 1.
        shoulder = (LeftRight)(coverController.lookingLeft ? 0 : 1);

        UpdateOffset();

        // Shifts only along world z, by -0.2 × forward.z. A forward z of 1 moves the point 0.2
        // back.
        Vector3 cameraMountPoint = playerTransform.position + new Vector3(0, 0, playerTransform.forward.z) * -0.2f;
        Vector3 frontOffset = new Vector3(cameraTransform.transform.forward.x, 0, cameraTransform.transform.forward.z).normalized * offset.z;
        Vector3 calculatedCameraPosition = cameraMountPoint + cameraTransform.TransformDirection(Vector3.right * offset.x)
            + Vector3.up * offset.y + frontOffset;

        Vector3 finalCameraPosition = HandleCameraCollision(calculatedCameraPosition,1.5f);
        finalCameraPosition = DefaultCameraShakeNudge(finalCameraPosition);

        return finalCameraPosition;
    }

    public override float CalculateCameraShake()
    {
        return DefaulCameraShakeSpin();
    }

    protected virtual void UpdateOffset()
    {
        // Moves 8 × deltaTime of the remaining gap per frame, about 0.13 at 60 frames per second.
        offset = Vector3.Lerp(offset, targetOffset, Time.deltaTime * 8);
    }
}
