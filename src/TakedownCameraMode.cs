/*
 * A takedown camera. Each frame it eases a look-at point toward the TakedownController's target
 * and offset, pulls back by the takedown distance with collision, and adds shake scaled by the
 * animator float CameraShakeCurve. A curve value of 0 stops both the position shake and the roll
 * value.
 */
using UnityEngine;

public class TakedownCameraMode : CameraMode
{
    private Vector3 offset;
    private readonly TakedownController takedownController;
    private readonly Animator playerAnimator;
    private Vector3 currentLookAtPosition;
    private float camShakeRandomNumber;
    /// <summary>
    /// Replaced on every CalculateCameraPosition, so this start value never reaches the shake.
    /// </summary>
    private Vector3 camShakeRange = new Vector3(0.75f, 0.5f, 0f);

    public TakedownCameraMode()
    {
        takedownController = GameInfoHelper.GetMyAvatar().GetComponent<TakedownController>();
        camShakeSpeed = 0.5f;
        playerAnimator = GameInfoHelper.GetMyAvatar().GetComponent<Animator>();
        offset = takedownController.cameraOffset;
        // Computed the same way as each frame's target, so easing starts at the target rather than
        // somewhere else.
        currentLookAtPosition = takedownController.cameraTargetPosition + Vector3.up * offset.y
            + cameraTransform.TransformDirection(Vector3.right * offset.x);
            
        // Copies the active mode's rotation only when there is an active mode.
        if (agentCameraController.currentCameraMode != null)
        {
            rotation = agentCameraController.currentCameraMode.rotation;
        }
    }

    public override Quaternion CalculateCameraRotation()
    {
        return NormalCameraRotation(45, 45);
    }

    public void OnGUI()
    {
        // Draws the current curve value as a text label along the bottom of the screen.
        var content = new GUIContent("Camera Shake: " + playerAnimator.GetFloat("CameraShakeCurve"));
        GUI.Label(new Rect(5, Screen.height - 20, 1000, 20), content);
    }

    public override Vector3 CalculateCameraPosition()
    {
        offset = takedownController.cameraOffset;
        Vector3 targetLookAtPosition = takedownController.cameraTargetPosition + Vector3.up * offset.y
            + cameraTransform.TransformDirection(Vector3.right * offset.x);
        // Eases by deltaTime alone, about 1/60 of the gap per frame at 60 frames per second. This
        // is slower than the other modes' offsets.
        currentLookAtPosition = Vector3.Lerp(currentLookAtPosition, targetLookAtPosition, Time.deltaTime);
        Vector3 finalCameraPosition = HandleCameraCollision(currentLookAtPosition, takedownController.cameraDistance);

        // X and y both take the curve value, turned into camera space.
        camShakeRange = cameraTransform.rotation * new Vector3(playerAnimator.GetFloat("CameraShakeCurve"),
            playerAnimator.GetFloat("CameraShakeCurve"),0f);

        finalCameraPosition += Vector3.Scale(SmoothRandom.GetVector3(camShakeSpeed), camShakeRange);

        return finalCameraPosition;
    }

    public override float CalculateCameraShake()
    {
        // A random phase in [0, π] eases toward new draws. The result is a sine of time × 3 plus
        // that phase, times the curve, times 10.
        camShakeRandomNumber = Mathf.Lerp(camShakeRandomNumber, Random.Range(0, 3.1415927f), Time.deltaTime * 2);
        return Mathf.Sin(Time.time * 3f + camShakeRandomNumber) * playerAnimator.GetFloat("CameraShakeCurve") * 10f;
    }
}
