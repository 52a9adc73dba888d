using UnityEngine;
using System;

/// <summary>
/// Drives vault and mantle for the local player only: detects an obstacle ahead, shows a prompt,
/// and locks movement while a timed climb animation runs.
/// </summary>
public class ClimbController : Photon.MonoBehaviour
{
    private AgentAnimationController animationController;// AgentAnimationController reference.

    private AgentLocomotionController locomotionController; // AgentLocomotionController reference.

    private CharacterController characterController; // CharacterController reference.

    private AgentCoverController coverController;

    private AgentPromptController agentPromptController;

    private ZoomController zoomController;

    /// <summary>
    /// Seconds left in the current climb; when it reaches zero while climbing, EndClimb runs and
    /// the CharacterController is enabled again.
    /// </summary>
    private float timeLeft;
    private float holdTimer;  // the time the user holds the climbs butt?n for climbing. 

    public delegate void HighObstacleClimbing();
    public event HighObstacleClimbing HighObstacleClimbingEvent;

    public delegate void LowObstacleClimbing();
    public event LowObstacleClimbing LowObstacleClimbingEvent;

    public delegate void StartClimbingHandler();
    public event StartClimbingHandler StartClimbing;

    /// <summary>
    /// Vault durations per obstacle class in seconds; the 50, 100 and 150 cm classes share one
    /// value.
    /// </summary>
    private const float vaultTime50CM = 1.677f;
    private const float vaultTime100CM = 1.677f;
    private const float vaultTime150CM = 1.677f;
    private const float vaultTime200CM = 3.033f;

    private const float mantleTime50CM = 1.417f;
    private const float mantleTime100CM = 1.667f;
    private const float mantleTime150CM = 3.083f;
    private const float mantleTime200CM = 4.5f;

    public bool IsClimbing { get; private set; } // Checks if we are climbing.

    public bool showCue = false; // Check if you show the cue for climbing to the user.
    public bool ignoreObjectProperties = true;

    /// <summary>
    /// Built in Awake from Default, Ground and BlockPlayer; every probe in this class uses it, so
    /// other layers are never climbed onto or blocked by.
    /// </summary>
    private int layerMask;

    private void Awake()
    {
        this.agentPromptController = base.GetComponent<AgentPromptController>();
        this.layerMask = MiscUtils.MakeLayerMask("Default", "Ground", "BlockPlayer");
    }

    public void Init()
    {
        this.animationController = base.GetComponent<AgentAnimationController>();
        this.locomotionController = base.GetComponent<AgentLocomotionController>();
        this.characterController = base.GetComponent<CharacterController>();
        this.coverController = base.GetComponent<AgentCoverController>();

        GameObject zoomControllerGo = GameObject.FindGameObjectWithTag("AgentCamera");
        this.zoomController = zoomControllerGo.GetComponent<ZoomController>();
    }

    private void Update()
    {
        // Only the owning client reads input and moves; remote copies of the player return here.
        if (!MissionFlowManager.gameHasStarted || !this.photonView.isMine || ConversationHandler.IsInDialog())
        {
            return;
        }

        if (GameInfo.IsLockPicking())
        {
            return;
        }

        if (AgentCameraController.instance.IsCameraDetachedAndUnlocked)
        {
            return;
        }

        // Detection only starts from a grounded, idle state; any of these animation states or
        // cover or zoom blocks the prompt.
        if (IsClimbing == false && this.characterController.isGrounded && !this.coverController.inCover && !this.zoomController.isZooming && !this.animationController.InDropGunState() && !this.animationController.InClimbState() && !this.animationController.InReloadState() && !this.animationController.InTakedownState() && !this.animationController.InActivateRadioGadgetArmedState() && !this.animationController.InUnholsterState() && !this.animationController.InHolterState())
        {
            //Check if we are near to an obstacle.
            Vector3 pos = transform.position + new Vector3(0.0f, 0.3f, 0.0f);
            Vector3 dir = transform.forward;
            RaycastHit hit;
            // Running forward reaches 2.25 m ahead instead of 1.5 m, so the prompt appears sooner
            // at speed.
            float climbResearchDistance = this.locomotionController.IsMoving() == true && this.locomotionController.moveMode == PlayerModeMode.Run ? 2.25f : 1.5f;
            if (Physics.Raycast(pos, dir, out hit, climbResearchDistance, this.layerMask))
            {
                //Dejar la linea con los pies del player.
                Debug.DrawRay(pos, dir * 2.0f, Color.magenta);

                // Angle from up above 70 degrees keeps only near-vertical faces; slopes and floors
                // are ignored.
                if (CheckObstacleProperties(hit) == true && Vector3.Angle(Vector3.up, hit.normal) > 70.0f)
                {
                    Vector3 hitNormalXZ = MiscUtils.NormalizeXZ(hit.normal);
                    Vector3 wallOffset = CalcWallOffset(dir, hit, hitNormalXZ);

                    float obstacleHeight = GetObstacleHeight(wallOffset, hitNormalXZ);

                    // Heights outside 0.3 to 2.8 m give no prompt; a failed height probe returns 0
                    // and is rejected here.
                    if (obstacleHeight > 0.3f && obstacleHeight < 2.8f)
                    {
                        ObstacleTypes obstacleType = GetObstacleType(obstacleHeight);
                        // Point just inside the wall face at obstacle top height, passed to the
                        // animation as its target.
                        Vector3 obstacleCenter = wallOffset - hitNormalXZ * (characterController.radius + 0.04f) + new Vector3(0.0f, obstacleHeight, 0.0f);
                        Quaternion obstacleRotation = Quaternion.LookRotation(-hitNormalXZ);

                        float dropHeight = GetDropHeight(wallOffset, hitNormalXZ, obstacleHeight);
                        Vector3 dropCenter = wallOffset + new Vector3(0, obstacleHeight - dropHeight, 0) - (hitNormalXZ * GetDropOffset());

                        // Vault is tried first; mantle is offered only when there is no valid
                        // landing spot beyond the obstacle.
                        if (IsVaultable(dropCenter, dropHeight, hitNormalXZ))
                        {
                            agentPromptController.ShowPrompt(AgentPromptController.AgentPrompt.Vault);

                            if (LAInput.GetButtonDown(Controls.Spy.Climb) == true && !GameInfo.IsChatOpened)
                            {
                                FireClimbEvent(obstacleHeight);

                                StartVault(obstacleType, obstacleCenter, dropCenter, obstacleRotation);
                            }
                        }
                        else if(IsMantlabeInCrouch(wallOffset, hitNormalXZ, obstacleHeight) == true)
                        {
                            agentPromptController.ShowPrompt(AgentPromptController.AgentPrompt.Mantle);

                            if (LAInput.GetButtonDown(Controls.Spy.Climb) == true && !GameInfo.IsChatOpened)
                            {
                                FireClimbEvent(obstacleHeight);

                                StartMantle(wallOffset, hitNormalXZ, obstacleHeight, obstacleType, obstacleCenter, obstacleRotation);
                            }
                        }
                    }
                }
            }
        }

        // Releasing the button always resets the hold timer, even when no climb was possible.
        if (LAInput.GetButtonUp(Controls.Spy.Climb) && !GameInfo.IsChatOpened)
        {
            this.holdTimer = 0;
        }

        // Checked before timeLeft is decremented, so a climb ends on the frame after its time runs
        // out.
        if (IsClimbing == true && this.timeLeft <= 0.0f)
        {
            EndClimb();
        }

        // Any button release while not climbing and not in cover posts an error, including the
        // release right after a started climb ends.
        if (LAInput.GetButtonUp(Controls.Spy.Climb) && IsClimbing == false && !this.coverController.inCover && !GameInfo.IsChatOpened && !GameInfo.IsKBEHQ())
        {
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantClimbHere");
        }

        this.timeLeft -= Time.deltaTime;
    }

    /// <summary>
    /// Checks whether the user has pressed for more than half a second for climbing.
    /// </summary>
    /// <returns>true if the user has climbed for more than half a second, in other case false.</returns>
    private bool CheckLongPress()
    {
        // We check if the user is in this time press for climbing.
        if (LAInput.GetButton(Controls.Spy.Climb) && !GameInfo.IsChatOpened)
        {
            this.holdTimer += Time.deltaTime;
            // Counts only while the button is held; after crossing 0.5 s the timer restarts, so a
            // long hold fires again every 0.5 s.
            if (this.holdTimer > 0.5f)
            {
                this.holdTimer = 0;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts a vault.
    /// </summary>
    /// <param name="obstacleType">The obstacle type.</param>
    /// <param name="obstacleCenter">obstacle - feet</param>
    /// <param name="dropCenter">After - feet</param>
    /// <param name="obstacleRotation">Obstacle rotation</param>
    private void StartVault(ObstacleTypes obstacleType, Vector3 obstacleCenter, Vector3 dropCenter, Quaternion obstacleRotation)
    {
        /* Depending on the obstacle we assign different vault times. 
         * 
         * The low vaults, for obstacles below 1.8 meters, take around 1.677 seconds.
         * For the highest obstacles the vault takes 3.033 seconds.
         */
        switch (obstacleType)
        {
            case ObstacleTypes.CM50:
                this.timeLeft = ClimbController.vaultTime50CM; // 1.677f
                break;

            case ObstacleTypes.CM100:
                this.timeLeft = ClimbController.vaultTime100CM; // 1.677f 
                break;

            case ObstacleTypes.CM150:
                this.timeLeft = ClimbController.vaultTime150CM; // 1.677f
                break;

            default:
                this.timeLeft = ClimbController.vaultTime200CM; // 3.033f
                break;
        }

        // Setup climb and init the animation.
        ClimbSetup();
        this.animationController.StartVault(obstacleType, obstacleCenter, dropCenter, obstacleRotation);
    }

    /// <summary>
    /// Starts the mantle  for climbing up an object.
    /// </summary>
    /// <param name="wallOffset">Hit + offset</param>
    /// <param name="hitNormalXZ">Normalized normal of hit xz, normal.y = 0</param>
    /// <param name="obstacleHeight"> Obstacle height after the raycast has impacted with the obstacle.</param>
    /// <param name="obstacleType">The obstacle type (Above 50CM, 100CM, 150CM, 200CM) </param>
    /// <param name="obstacleCenter">obstacle - feet</param>
    /// <param name="obstacleRotation">Obstacle rotation</param>
    private void StartMantle(Vector3 wallOffset, Vector3 hitNormalXZ, float obstacleHeight, ObstacleTypes obstacleType, Vector3 obstacleCenter, Quaternion obstacleRotation)
    {
        // The components we are going to change are the class responsible for player movements(Agent Locomotion).
        AgentLocomotionController alc = GetComponent<AgentLocomotionController>();

        // If we are not crouching and there is no room to mantle standing up, we make the user crouch.
        if (alc.isCrouching == false && IsMantlabeInStand(wallOffset, hitNormalXZ, obstacleHeight) == false)
        {
            // Make the player to crouch. 
            alc.isCrouching = true;
        }

        // We check the time of the climb.
        switch (obstacleType)
        {
            case ObstacleTypes.CM50:
                this.timeLeft = ClimbController.mantleTime50CM; // 1.417f; 
                break;

            case ObstacleTypes.CM100:
                this.timeLeft = ClimbController.mantleTime100CM; // 1.667f 
                break;

            case ObstacleTypes.CM150:
                this.timeLeft = ClimbController.mantleTime150CM; // 3.083f
                break;

            default:
                this.timeLeft = ClimbController.mantleTime200CM; // 4.5f
                break;
        }

        // Make the climb setup for when you start climbing so that there are no errors. 
        // And play the animation of ascending.
        ClimbSetup();
        this.animationController.StartMantle(obstacleType, obstacleCenter, obstacleRotation);
    }

    // Sets up the climb and removes the wall-hit lock used for leaning.
    private void ClimbSetup()
    {
        //Mark that he is climbing.
        IsClimbing = true;

        //Desactivar character controller para no risare.
        this.characterController.enabled = false;

        /*
         * Remove the locking when we're near the obstacle that we checked earlier (It was locked because we're about
         * to lean on that obstacle.)
         */
        this.locomotionController.OverrideWallHit();

        if (this.StartClimbing != null)
        {
            this.StartClimbing();
        }
    }

    private void EndClimb()
    {
        //Set we are not climbing.
        IsClimbing = false;

        //Set character controller.
        this.characterController.enabled = true;
    }

    /// <summary>
    /// Calculates the height of the obstacle based on the player's view. Return the height for the obstacle
    /// ex: if the obstacle return 1.5 the height of the obstacle is 1.5.
    /// </summary>
    /// <param name="wallOffset">The position at which the wall has been hit.</param>
    /// <param name="hitNormalXZ">The normal of the xz hit.</param>
    /// <returns>Returns the obstacle height.</returns>
    private float GetObstacleHeight(Vector3 wallOffset, Vector3 hitNormalXZ)
    {
        float obstacleHeight = 0;

        // Raycast at head.
        Ray ray = new Ray(wallOffset - hitNormalXZ * 0.7f + new Vector3(0.0f, 2.6f + characterController.radius + 0.04f, 0), -Vector3.up);
        RaycastHit headHit;
        
        // Sphere cast down from above the obstacle to find its top.
        if (Physics.SphereCast(ray, characterController.radius + 0.04f, out headHit, 2.6f, this.layerMask))
        {
            // Height is measured from the feet level stored in wallOffset.y, not from the hit
            // point.
            obstacleHeight = headHit.point.y - wallOffset.y;
        }

        // Shoot one raycast to the obstacle so you can have more precise values. 
        ray = new Ray(wallOffset - hitNormalXZ * (characterController.radius + 0.04f + 0.1f) + new Vector3(0, 2.6f, 0), -Vector3.up);
        if (Physics.Raycast(ray, out headHit, 2.6f, this.layerMask))
        {
            // Calculates the height of the obstacle
            float headHitHeight = headHit.point.y - wallOffset.y;

            // If the height is much higher we put that height as value.
            if (headHitHeight > obstacleHeight)
            {
                obstacleHeight = headHitHeight;
            }
        }

        return obstacleHeight;
    }

    /// <summary>
    /// Gets the type of the obstacle (50CM - 100CM - 150CM - 200CM).
    /// </summary>
    /// <param name="obstacleHeight">Height of the obstacle.</param>
    /// <returns>Returns in which type of obstacle the object is inside.</returns>
    private ObstacleTypes GetObstacleType(float obstacleHeight)
    {
        // Check the height of the obstacle.
        if (obstacleHeight < 0.8f)
        {
            return ObstacleTypes.CM50;
        }
        else if (obstacleHeight < 1.2f)
        {
            return ObstacleTypes.CM100;
        }
        else if (obstacleHeight < 1.8f)
        {
            return ObstacleTypes.CM150;
        }
        else
        {
            return ObstacleTypes.CM200;
        }
    }

    /// <summary>
    /// Check if the object has properties that can be climbed.
    /// </summary>
    /// <param name="hit">Object where the Raycast is collided with.</param>
    /// <returns>True in case the object can be climbed, in other case false.</returns>
    private bool CheckObstacleProperties(RaycastHit hit)
    {
        ObjectProperties objectProp = hit.transform.GetComponent<ObjectProperties>();
        // With ignoreObjectProperties true every hit counts as climbable and ObjectProperties is
        // not needed.
        return ignoreObjectProperties || (objectProp != null && objectProp.climbable);
    }

    /// <summary>
    /// Calculates the offset of the wall
    /// </summary>
    /// <param name="direction">The direction the the user is facing.</param>
    /// <param name="hit">The Raycast instance that has collide with the wall.</param>
    /// <param name="hitNormalXZ">The normal of the wall.</param>
    /// <returns>The offset of the wall.</returns>
    private Vector3 CalcWallOffset(Vector3 direction, RaycastHit hit, Vector3 hitNormalXZ)
    {
        // Projects the forward hit onto the wall normal, giving the perpendicular distance to the
        // face even when approaching at an angle.
        Vector3 projectHit = Vector3.Project(direction * hit.distance, -hitNormalXZ);
        Debug.DrawRay(transform.position + new Vector3(0.0f, 1.0f, 0.0f), projectHit, Color.yellow);

        // Stands the capsule off the wall by radius plus 0.04 m skin, at the player's feet height.
        Vector3 wallOffset = transform.position + projectHit + hitNormalXZ * (characterController.radius + 0.04f);
        wallOffset.y = transform.position.y;

        return wallOffset;
    }

    /// <summary>
    /// Calculates the height of the object, that is returns the distance it travels the player when dropping to the floor.
    /// </summary>
    /// <param name="wallOffset">Get the wall offset</param>
    /// <param name="hitNormalXZ">Normalized normal of hit xz, normal.y = 0</param>
    /// <param name="obstacleHeight">The obstacle height after the player has shoot the raycast and has impacted with the desired object.</param>
    /// <returns>Returns the height of the drop.</returns>
    private float GetDropHeight(Vector3 wallOffset, Vector3 hitNormalXZ, float obstacleHeight)
    {
        Vector3 startPoint = wallOffset + new Vector3(0.0f, 3.0f, 0.0f) - hitNormalXZ * 1.3f;
        Vector3 downDir = -Vector3.up;

        Ray ray = new Ray(startPoint, downDir);
        RaycastHit dropInfo;

        if (Physics.Raycast(ray, out dropInfo, 5.0f, this.layerMask))
        {
            // Cast starts 3 m up, 1.3 m beyond the face; ground sits at 3 - distance above the
            // feet, so drop = obstacle top minus that. E.g. height 1.0, distance 3.5 gives drop
            // 1.5.
            float dropHeight = obstacleHeight - (3.0f - dropInfo.distance);
            return dropHeight;
        }

        // -1 when no ground is found within 5 m, which IsVaultable rejects by its 0.1 m minimum.
        return -1.0f;
    }

    /// <summary>
    /// Fires the climb event.
    /// </summary>
    /// <param name="obstacleHeight">The height of obstacle.</param>
    private void FireClimbEvent(float obstacleHeight)
    {
        // 1.2 m is the same boundary where GetObstacleType moves from CM100 to CM150.
        if (obstacleHeight > 1.2f)
        {
            if (this.HighObstacleClimbingEvent != null)
            {
                this.HighObstacleClimbingEvent();
            }
        }
        else
        {
            if (this.LowObstacleClimbingEvent != null)
            {
                this.LowObstacleClimbingEvent();
            }
        }
    }

    /// <summary>
    /// Checks the vault capsule.
    /// </summary>
    /// <param name="dropCenter">Part of the player after a vault.</param>
    /// <returns>Returns if we can climb in the direction that the user is facing.</returns>
    private bool CheckVaultCapsule(Vector3 dropCenter)
    {
        Vector3 startCoord = dropCenter + new Vector3(0, characterController.radius + 0.04f + 0.01f, 0);
        Vector3 endCoord = dropCenter + new Vector3(0, characterController.height - (characterController.radius + 0.04f + 0.01f), 0);
        // True means the space is free: CheckCapsule reports overlap, so its result is negated.
        bool hitObstacle = !Physics.CheckCapsule(startCoord, endCoord, characterController.radius + 0.04f, this.layerMask);

        return hitObstacle;
    }

    /// <summary>
    /// Checks the mantle capsule.
    /// </summary>
    /// <param name="topOfObstacle">What is the top of the obstacle?</param>
    /// <returns>Returns true if we can climb up the object.</returns>
    private bool CheckMantleCapsule(Vector3 topOfObstacle)
    {
        Vector3 startCoord = topOfObstacle + new Vector3(0, characterController.radius + 0.04f + 0.01f, 0);
        Vector3 endCoord = topOfObstacle + new Vector3(0, characterController.height - (characterController.radius + 0.04f) + 0.01f, 0);
        bool hitObstacle = !Physics.CheckCapsule(startCoord, endCoord, characterController.radius + 0.04f, this.layerMask);

        return hitObstacle;
    }

    /// <summary>
    /// Checks the crouch mantle capsule. Checks if you can climb up the object in a crouch position.
    /// </summary>
    /// <param name="topOfObstacle">Position of the top of the object.</param>
    /// <returns>Returns if we can climb or not.</returns>
    private bool CheckCrouchMantleCapsule(Vector3 topOfObstacle)
    {
        Vector3 startCoord = topOfObstacle + new Vector3(0, characterController.radius + 0.04f + 0.01f, 0);
        // 1.15 m is the crouched capsule height used in place of characterController.height.
        Vector3 endCoord = topOfObstacle + new Vector3(0, 1.15f - (characterController.radius + 0.04f) + 0.01f, 0);
        bool hitObstacle = !Physics.CheckCapsule(startCoord, endCoord, characterController.radius + 0.04f, this.layerMask);

        return hitObstacle;
    }

    /// <summary>
    /// Gets the obstacle offset.
    /// </summary>
    /// <returns>Returns the obstacle offset for vault.</returns>
    private float GetObstacleOffset()
    {
        // Must match the 0.7 m used for the first probe in GetObstacleHeight so the mantle checks
        // look at the same spot.
        return 0.7f;
    }

    /// <summary>
    /// Gets the drop offset.
    /// </summary>
    /// <returns>Returns the drop offset for vault.</returns>
    private float GetDropOffset()
    {
        // Must match the 1.3 m used in GetDropHeight so the landing checks look where the drop was
        // measured.
        return 1.3f;
    }

    /// <summary>
    /// Determines whether the player can be mantled in a standing position.
    /// </summary>
    /// <param name="wallOffset">The wall offset position.</param>
    /// <param name="hitNormalXZ">The hit normal position.</param>
    /// <param name="obstacleHeight">Height of the obstacle.</param>
    /// <returns>
    ///   <c>true</c> if player can be mantled in a standing position else, <c>false</c>.
    /// </returns>
    private bool IsMantlabeInStand(Vector3 wallOffset, Vector3 hitNormalXZ, float obstacleHeight)
    {
        Vector3 topOfObstacle = GetTopOfObstacle(wallOffset, hitNormalXZ, obstacleHeight);

        return CheckMantleCapsule(topOfObstacle) && CheckFeet(topOfObstacle, hitNormalXZ);
    }

    /// <summary>
    /// Determines whether the player can be mantled in a crouched position.
    /// </summary>
    /// <param name="wallOffset">The wall offset position.</param>
    /// <param name="hitNormalXZ">The hit normal position.</param>
    /// <param name="obstacleHeight">Height of the obstacle.</param>
    /// <returns>
    ///   <c>true</c> if player can be mantled in a crouched position else, <c>false</c>.
    /// </returns>
    private bool IsMantlabeInCrouch(Vector3 wallOffset, Vector3 hitNormalXZ, float obstacleHeight)
    {
        Vector3 topOfObstacle = GetTopOfObstacle(wallOffset, hitNormalXZ, obstacleHeight);

        return CheckCrouchMantleCapsule(topOfObstacle) && CheckFeet(topOfObstacle, hitNormalXZ);
    }

    /// <summary>
    /// Determines whether the player can vault.
    /// </summary>
    /// <param name="dropCenter">The down type.</param>
    /// <param name="dropHeight">Height of the drop.</param>
    /// <param name="hitNormalXZ">The hit normal position.</param>
    /// <returns>
    ///   <c>true</c> if [is vaultable] [the specified down type]; otherwise, <c>false</c>.
    /// </returns>
    private bool IsVaultable(Vector3 dropCenter, float dropHeight, Vector3 hitNormalXZ)
    {
        // A drop of 0.1 m or less means the far side is about level with the top, so a mantle is
        // tried instead.
        bool canVault = CheckVaultCapsule(dropCenter) && dropHeight > 0.1f && CheckFeet(dropCenter, hitNormalXZ);
        return canVault;
    }

    /// <summary>
    /// Gets the top position of the obstacle.
    /// </summary>
    /// <param name="wallOffset">The wall offset position.</param>
    /// <param name="hitNormalXZ">The hit normal position.</param>
    /// <param name="obstacleHeight">Height of the obstacle.</param>
    /// <returns>Returns the top position of the obstacle.</returns>
    private Vector3 GetTopOfObstacle(Vector3 wallOffset, Vector3 hitNormalXZ, float obstacleHeight)
    {
        float dropOffset = GetObstacleOffset();
        Vector3 topOfObstacleCenter = wallOffset - hitNormalXZ * dropOffset;
        topOfObstacleCenter.y = transform.position.y + obstacleHeight;

        return topOfObstacleCenter;
    }

    /// <summary>
    /// Checks the feet.
    /// </summary>
    /// <param name="position">In what position are we aiming?</param>
    /// <param name="hitNormalXZ">Normalized normal of hit xz, normal.y = 0</param>
    /// <returns>True if all four foot points are on the ground.</returns>
    private bool CheckFeet(Vector3 position, Vector3 hitNormalXZ)
    {
        // Four probes 0.2 m each way along and across the wall, raised 0.1 m; all must hit ground
        // for the spot to count as standable.
        Vector3 firstDir = Vector3.Cross(hitNormalXZ, Vector3.up).normalized;
        Vector3 secondDir = hitNormalXZ;

        Vector3 firstRightleg = position - firstDir * 0.2f + secondDir * 0.2f + new Vector3(0.0f, 0.1f, 0.0f);
        Vector3 secondRightLeg = position + firstDir * 0.2f + secondDir * 0.2f + new Vector3(0.0f, 0.1f, 0.0f);
        Vector3 firstLeftleg = position - firstDir * 0.2f - secondDir * 0.2f + new Vector3(0.0f, 0.1f, 0.0f);
        Vector3 secondLeftleg = position + firstDir * 0.2f - secondDir * 0.2f + new Vector3(0.0f, 0.1f, 0.0f);

        // The first probe reaches 0.12 m while the other three reach 0.2 m, so that corner needs
        // ground within 2 cm of the position.
        bool rightFirstLegOnGround = Physics.Raycast(firstRightleg, -Vector3.up, 0.12f, this.layerMask);
        Color color = rightFirstLegOnGround ? Color.green : Color.red;
        Debug.DrawLine(firstRightleg, firstRightleg + (-Vector3.up) * 0.2f, color);

        bool rightSecondLegOnGround = Physics.Raycast(secondRightLeg, -Vector3.up, 0.2f, this.layerMask);
        color = rightSecondLegOnGround ? Color.green : Color.red;
        Debug.DrawLine(secondRightLeg, secondRightLeg + (-Vector3.up) * 0.2f, color);

        bool leftFirstLegOnGround = Physics.Raycast(firstLeftleg, -Vector3.up, 0.2f, this.layerMask);
        color = leftFirstLegOnGround ? Color.green : Color.red;
        Debug.DrawLine(firstLeftleg, firstLeftleg + (-Vector3.up) * 0.2f, color);

        bool leftSecondLegOnGround = Physics.Raycast(secondLeftleg, -Vector3.up, 0.2f, this.layerMask);
        color = leftSecondLegOnGround ? Color.green : Color.red;
        Debug.DrawLine(secondLeftleg, secondLeftleg + (-Vector3.up) * 0.2f, color);

        return rightFirstLegOnGround && rightSecondLegOnGround && leftFirstLegOnGround && leftSecondLegOnGround;
    }
}
