/*
 * Draws the player's crosshair with OnGUI and keeps a spread value that sets how far the four
 * crosshair arms sit from screen centre. Init must run first to bind the avatar's locomotion,
 * cover, health and weapon components and this object's camera, since Update and OnGUI use them.
 * Each frame Update adds spread from look input, lets it decay toward a floor set by aiming and
 * movement, and clamps it between that floor and the weapon's maximum inaccuracy, while OnFire
 * adds a recoil kick. OnGUI draws the four arms while aiming armed and a single unarmed texture
 * otherwise, and once the cheat event fires it draws nothing more.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour
{
    /// <summary>
    /// Turns look-axis magnitude into spread added per second.
    /// </summary>
    private const float aimSpreadSpeed = 50.0f;

    public Texture2D unarmedCrosshair;
    public Texture2D crosshairTop;
    public Texture2D crosshairBottom;
    public Texture2D crosshairLeft;
    public Texture2D crosshairRight;

    private AgentLocomotionController playerLocomotion;
    private AgentCoverController playerCover;
    private AgentWeaponController weaponController;
    private PlayerHealth playerHealth;

    private Camera agentCamera;

    /// <summary>
    /// Only HasDisabledHUD sets this, and nothing clears it.
    /// </summary>
    private bool ishudDisabled;

    private void Start()
    {
        CheatManager.instance.DisabledHUDEvent += HasDisabledHUD;
    }

    private float weaponMinInaccuracy { get { return weaponController.currentWeapon.MinInaccuracy; } }
    private float weaponMaxInaccuracy { get { return weaponController.currentWeapon.MaxInaccuracy; } }
    private float weaponHandling      { get { return weaponController.currentWeapon.modifiedHandling; } }
    private float weaponRecoil        { get { return weaponController.currentWeapon.modifiedRecoil; } }
    /// <summary>
    /// DrawCrosshairElements treats this in the same units as the camera's field of view, which is
    /// degrees.
    /// </summary>
    public float spread { get; private set; }

    public void Init()
    {
        if(!gameObject.activeSelf)
            return;

        // In the Alnevan mode the tagged player object is used; otherwise the local player's
        // avatar.
        GameObject playerGO = GameInfo.IsAlnevan ? GameObject.FindGameObjectWithTag("PlayerAlnevan") : GameInfoHelper.GetMyAvatar();
        playerLocomotion = playerGO.GetComponent<AgentLocomotionController>();
        playerCover = playerGO.GetComponent<AgentCoverController>();
        playerHealth = playerGO.GetComponent<PlayerHealth>();
        weaponController = playerGO.GetComponent<AgentWeaponController>();
        agentCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        // Runs only for the agent after the mission has started.
        if (GameInfo.gameRole != GameRole.Agent || !MissionFlowManager.gameHasStarted || !gameObject.activeSelf)
			return;

        // With no weapon equipped, spread keeps its last value.
        if (weaponController.currentWeapon != null)
        {
            CalcSpreadModifier();

            float inaccuracy; 

            if (!weaponController.isAiming)
            {
                // This sums to the maximum: with min 1 and max 5 the floor is 5, so the clamp
                // holds spread at the maximum.
                inaccuracy = weaponMinInaccuracy + (weaponMaxInaccuracy - weaponMinInaccuracy);
            }
            else if (playerLocomotion.IsMoving() && !playerCover.inCover)
            {
                // Moving while aiming outside cover uses a quarter of the range: 1 + (5 − 1) ×
                // 0.25 = 2.
                inaccuracy = weaponMinInaccuracy + (weaponMaxInaccuracy - weaponMinInaccuracy ) * 0.25f;
            }
            else
            {
                inaccuracy = weaponMinInaccuracy;
            }

            // Decays by handling units per second only while above the floor; if spread is below
            // the floor, the clamp lifts it at once.
            if (spread > inaccuracy)
            {
                spread -= weaponHandling * Time.deltaTime;
            }

            // The clamp also caps what look input and OnFire add.
            spread = Mathf.Clamp(spread, inaccuracy, weaponMaxInaccuracy);
        }
    }

	private void OnGUI()
	{
        if (GameInfo.gameRole != GameRole.Agent || !MissionFlowManager.gameHasStarted || !gameObject.activeSelf)
			return;

        if (GameInfoHelper.GetMyAvatar() != null && playerHealth.IsConscious() && !ConversationHandler.IsInDialog() && 
            !PlayerControls.instance.IsHUDVisible() && GameObject.FindGameObjectWithTag("EndMissionHUD") == null && !ishudDisabled)
        {
            DrawCrosshairs();
        }
	}

    private void HasDisabledHUD()
    {
        ishudDisabled = true;
    }

    void CalcSpreadModifier()
    {
        float sensitivityMultiplier = LAInput.GetSensitivityMultiplier();
        // Mouse axes are scaled by sensitivity and 0.15, and gamepad axes by sensitivity only. The
        // larger absolute axis of each device counts, then the larger device. Example: a raw mouse
        // value of 2 at sensitivity 1 gives 0.3 × 50 = 15 spread per second.
        float rawMouseXAxis = Mathf.Abs(LAInput.GetAxisRaw("Look Horizontal") * sensitivityMultiplier * 0.15f);
        float rawMouseYAxis = Mathf.Abs(LAInput.GetAxisRaw("Look Vertical") * sensitivityMultiplier * 0.15f);
        float rawMouse = rawMouseXAxis > rawMouseYAxis ? rawMouseXAxis: rawMouseYAxis;
		float scaledMouse = rawMouse * aimSpreadSpeed;

        float rawGamepadXAxis = Mathf.Abs(LAInput.GetAxis("Gamepad Look Horizontal") * sensitivityMultiplier);
        float rawGamepadYAxis = Mathf.Abs(LAInput.GetAxis("Gamepad Look Vertical") * sensitivityMultiplier);
		float rawGamepad = rawGamepadXAxis > rawGamepadYAxis ? rawGamepadXAxis : rawGamepadYAxis;
		float scaledGamepad = rawGamepad * aimSpreadSpeed;

		float highestAxis = scaledMouse > scaledGamepad ? scaledMouse : scaledGamepad;
		spread += highestAxis * Time.deltaTime; 
    }

    public void OnFire()
    {
		// With min 1, max 5 and recoil 1, a shot adds (5 + 1) × 0.25 = 1.5; the next Update clamps
		// the total.
		spread += (weaponMaxInaccuracy + weaponMinInaccuracy) * 0.25f * weaponRecoil;
    }
	
	private void DrawCrosshairs()
	{
		Vector2 reticlePos = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
        if (weaponController.isAiming && weaponController.isArmed)
        {
            DrawCrosshairElements();
		}
		else
		{
			GUI.DrawTexture(new Rect(
				reticlePos.x - this.unarmedCrosshair.width / 2.0f, 
				reticlePos.y - this.unarmedCrosshair.height / 2.0f,
				this.unarmedCrosshair.width, 
				this.unarmedCrosshair.height), 
				this.unarmedCrosshair);
		}
	}
	
	private void DrawCrosshairElements()
	{
		float scale = agentCamera.fieldOfView;
		// Pixels per degree of vertical field of view: 1080 / 60 = 18. Spread 2 then puts each arm
		// 2 × 18 × 1.5 = 54 px out, plus a 2 px gap.
		float pixelInAngle = Screen.height / scale;

        float spreadToPixel = spread * pixelInAngle * 1.5f;

		Vector2 reticlePos = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);

		// Draw lines	
		Rect top = new Rect(
			x: reticlePos.x - crosshairTop.width / 2.0f, 
			y: reticlePos.y - crosshairTop.height - spreadToPixel - 2, 
			width: this.crosshairTop.width, 
			height: this.crosshairTop.height);
		
		Rect bottom = new Rect(
			x: reticlePos.x - this.crosshairBottom.width / 2.0f, 
			y: reticlePos.y + spreadToPixel + 2, 
			width: this.crosshairBottom.width, 
			height: this.crosshairBottom.height);
		
		Rect left = new Rect(
			x: reticlePos.x - this.crosshairLeft.width - spreadToPixel - 2, 
			y: reticlePos.y - this.crosshairLeft.height / 2.0f,
			width: this.crosshairLeft.width,
			height: this.crosshairLeft.height);
		
		Rect right = new Rect(
			x: reticlePos.x + spreadToPixel + 2, 
			y: reticlePos.y - this.crosshairRight.height / 2.0f,
			width: this.crosshairRight.width,
			height: this.crosshairRight.height);

		GUI.DrawTexture(top, this.crosshairTop);
		GUI.DrawTexture(bottom, this.crosshairBottom);
		GUI.DrawTexture(left, this.crosshairLeft);
		GUI.DrawTexture(right, this.crosshairRight);
	}
}
