/*
 * An aim-down camera mounted on the chosen shoulder joint, with collision distance 0.5. Rotation
 * builds from the stored yaw and pitch plus several parts: sway while armed, look input with
 * aim-assist friction, recoil added by FireEvent, and impact shake added by OnImpact. Recoil and
 * shake decay each frame. CalculateCameraRotation updates the offset that CalculateCameraPosition
 * uses.
 */
using UnityEngine;

public class ZoomCameraMode : CameraMode
{
    private const float targetDistance = 0.5f;
    private const float aimAssistFrictionMultiplier = 0.2f;
    private Vector3 offset;
    private readonly AgentWeaponController weaponController;
    private Vector2 recoil;
    private Vector2 targetRecoil;
    private Vector2 impactShake;
    private Vector2 targetImpactShake;

    public ZoomCameraMode()
    {
        ph = GameInfoHelper.GetPlayerGameObject().GetComponent<AgentCoverController>();
        weaponController = GameInfoHelper.GetPlayerGameObject().GetComponent<AgentWeaponController>();
        weaponController.FireEvent += OnFire;
        offset = targetOffset;
        rotation = agentCameraController.currentCameraMode.rotation;
    }

    private Vector3 targetOffset
    {
        get
        {
            // ±0.4 to the side by shoulder and 0.1 up.
            return new Vector3(shoulder == LeftRight.Right ? 0.4f : -0.4f, 0.1f, 0);
        }
    }

    public override Vector3 CalculateCameraPosition()
    {
        // Starts from the shoulder joint on the chosen side. The x offset goes along the camera's
        // right.
        Vector3 cameraMountPoint = shoulder == LeftRight.Right ? joints.rightShoulder.position + Vector3.up * offset.y
            + cameraTransform.TransformDirection(Vector3.right * offset.x) : joints.leftShoulder.position
            + Vector3.up * offset.y + cameraTransform.TransformDirection(Vector3.right * offset.x);

        Vector3 finalCameraPosition = HandleCameraCollision(cameraMountPoint, targetDistance);

        finalCameraPosition = DefaultCameraShakeNudge(finalCameraPosition);
        return finalCameraPosition;
    }

    public override Quaternion CalculateCameraRotation()
    {
        UpdateOffset();

        if (weaponController.isArmed)
        {
            // The Perlin values scale a circling sway. The x term peaks at 0.75 (0.5 × 1.5) and
            // the y term at 1.5, both added per second through deltaTime.
            float px = Mathf.PerlinNoise(Time.time * 1f, 0f);
            float py = Mathf.PerlinNoise(0f, Time.time * 1f);

            float vx = Mathf.Cos(Time.time * 2f) * 0.5f;
            float vy = Mathf.Sin(Time.time * 2f) * 1.5f;

            var dx = vx * 1.5f * px;
            var dy = vy * py;


            rotation.x += dx * Time.deltaTime;
            rotation.y += dy * Time.deltaTime;
        }

        // Friction scales only the gamepad axes. It drops them to 0.2 while the ray hits the AI or
        // SecurityCamera layer.
        float s = 1f;
        RaycastHit hit;
        var mask = MiscUtils.MakeLayerMask(new[] { "AI", "SecurityCamera", "Default", "Reflected", "Ground", "Block Visibility" });
        // A 200-unit ray along the camera's forward axis. Only the first hit counts, so a hit on
        // another listed layer blocks the assist.
        if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, 200f,mask))
        {
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("AI") || hit.transform.gameObject.layer == LayerMask.NameToLayer("SecurityCamera"))
            {
                s = aimAssistFrictionMultiplier;
            }
        }

        float sensitivityMultiplier = LAInput.GetSensitivityMultiplier();
        // Input is ignored while the HUD is visible or chat is open, but recoil and shake still
        // decay.
        if (!PlayerControls.instance.IsHUDVisible() && !GameInfo.IsChatOpened)
        {
            rotation.x += (LAInput.GetAxisRaw("Look Horizontal")) * sensitivityMultiplier;
            rotation.y += (LAInput.GetAxisRaw("Look Vertical")) * sensitivityMultiplier;
            
            rotation.x += (LAInput.GetAxis("Gamepad Look Horizontal") * 4 * s) * sensitivityMultiplier;
            rotation.y += (LAInput.GetAxis("Gamepad Look Vertical") * 4 * s) * sensitivityMultiplier;
        }

        // Horizontal recoil decays toward 0 at 3 × recoil per second, and vertical recoil at 6 ×.
        // Then horizontal is clamped to ±2 × recoil and vertical to 0..4 × recoil. With recoil 2,
        // vertical caps at 8 and falls 12 per second.
        targetRecoil.x = Mathf.MoveTowardsAngle(targetRecoil.x, 0f, weaponRecoil * 3f * Time.deltaTime);
        targetRecoil.y = Mathf.MoveTowardsAngle(targetRecoil.y, 0f, weaponRecoil * 6f * Time.deltaTime);

        targetRecoil.x = Mathf.Clamp(targetRecoil.x, -weaponRecoil * 2f, weaponRecoil * 2f);
        targetRecoil.y = Mathf.Clamp(targetRecoil.y, 0f, weaponRecoil * 4f);

        // Lerping at 16 × deltaTime smooths the kick instead of jumping to the target.
        recoil = Vector2.Lerp(recoil, targetRecoil, 16f * Time.deltaTime);

        // Decays 20 per second on each axis, and is kept within ±5.
        targetImpactShake.x = Mathf.MoveTowardsAngle(targetImpactShake.x, 0f, 20f * Time.deltaTime);
        targetImpactShake.y = Mathf.MoveTowardsAngle(targetImpactShake.y, 0f, 20f * Time.deltaTime);

        targetImpactShake.x = Mathf.Clamp(targetImpactShake.x, -5f, 5f);
        targetImpactShake.y = Mathf.Clamp(targetImpactShake.y, -5f, 5f);

        impactShake = Vector2.Lerp(impactShake, targetImpactShake, 16f * Time.deltaTime);

        // The pitch clamp covers only the base rotation. Recoil and shake are added after it, so
        // the final pitch can go past 80.
        rotation.y = Mathf.Clamp(rotation.y, -60f, 80f);
        Vector2 realRotation = rotation + recoil + impactShake;

        // Yaw about world up is applied after pitch about the left axis.
        return Quaternion.AngleAxis(realRotation.x, Vector3.up) * Quaternion.AngleAxis(realRotation.y, Vector3.left);
    }

    private void OnFire()
    {
        // Each shot adds vertical recoil equal to the weapon's recoil, plus a random horizontal
        // part within ±half of it. Recoil 2 gives y + 2 and x in [-1, 1].
        var xRecoil = Random.Range(-weaponRecoil / 2f, weaponRecoil / 2f);
        var yRecoil = weaponRecoil;
        targetRecoil += new Vector2(xRecoil, yRecoil);
    }

    public override void OnImpact()
    {
        base.OnImpact();

        // Each hit adds up to ±5 per axis. CalculateCameraRotation clamps the sum back to ±5.
        float xShake = Random.Range(-5f, 5f);
        float yShake = Random.Range(-5f, 5f);
        targetImpactShake += new Vector2(xShake, yShake);
    }

    public override float CalculateCameraShake()
    {
        return DefaulCameraShakeSpin();
    }

    private void UpdateOffset()
    {
        offset = Vector3.Lerp(offset, targetOffset, Time.deltaTime * 8);
    }

    private float weaponRecoil
    {
        get
        {
            // Is 0 with no weapon. The clamps then force the recoil target to 0.
            return weaponController.currentWeapon == null ? 0 : weaponController.currentWeapon.modifiedRecoil;
        }
    }
}
