using UnityEngine;


/// <summary>
/// Applies gravity and fall animation for the local player, and landing effects and damage from the
/// distance measured when the fall began.
/// </summary>
public class FallingController : Photon.MonoBehaviour
{
    public GameObject particleEffect; // A particle effect for when the player falls. 

    public float hardFallDistance = 5.0f;
    public float lethalFallDistance = 8.0f;

    private AgentAnimationController animationController; // AgentAnimationController reference.

    private CharacterController characterController; // CharacterController reference

    private PlayerHealth health;

    /// <summary>
    /// Distance to ground measured once at fall start; landing damage uses this value, not the
    /// height actually fallen.
    /// </summary>
    private float fallDistance; 
    private float fallSpeed;

    public void Awake()
    {
        this.animationController = GetComponent<AgentAnimationController>();

        this.characterController = GetComponent<CharacterController>();

        this.health = GetComponent<PlayerHealth>();
    }

    private void Update()
    {
        if (!MissionFlowManager.gameHasStarted || !this.photonView.isMine)
        {
            return;
        }

        if (!health.IsConscious())
        {
            return;
        }

        // Skips gravity while ClimbController has disabled the controller during a climb.
        if (!characterController.enabled)
        {
            return;
        }

        /*
         * Logic:
         * 
         * We check if we do not have in our state a fall state. If not, we do:
         *
         *   Shoot a sphere raycast downwards.
         * 
         *   Then in case the collision object has hitted something we do:
         *
         *     We save what is the fall distance and play the animation.
         * 
         * Then:
         * 
         * If we are falling:
         * 
         *  In case we are on the ground:
         *  
         *  If we have fall more than one meter, we create a particle effect. 
         *  We check if the player has traveled a long distance so as to give damage.
         *  
         *    Damage of the fall.
         *  
         *  Otherwise if the user has crashed into the ground heavily we put a hard landing.
         *  Otherwise put a normal landing. 
         */

        //If we are in gravity, we make gravity.
        Gravity();

        // Check if we're not in fall state. 
        if ((!this.animationController.InFallingState() && !this.animationController.NextFallingState()) && !characterController.isGrounded)
        {
            // Get the position.
            Vector3 pos = transform.position + new Vector3(0.0f, (this.characterController.radius + 0.04f), 0.0f);
            Ray ray = new Ray(pos, -Vector3.up);
            RaycastHit fallHit;

            // Shoot a sphere raycast downwards. 
            Physics.SphereCast(ray, this.characterController.radius, out fallHit, 10.0f, GameLayer.PlayerCollisionLayerMask);

            // Falls of 0.5 m or less start no fall animation, so small steps and ledges are walked
            // off without it.
            if (Physics.SphereCast(ray, this.characterController.radius, out fallHit, 10.0f, GameLayer.PlayerCollisionLayerMask) && fallHit.distance > 0.5f)
            {
                // Get the fall distance and put the fall animation. 
                this.fallDistance = fallHit.distance;
                this.animationController.StartFall();
            }
        }

        // Check if we're in the fall state.
        if (this.animationController.InFallingState() && !this.animationController.NextLandindState() && characterController.isGrounded)
        {
            // Check if the player has travelled more than one meter and create a particle effect.
            if (this.fallDistance > 1.0f)
            {
                GameObject particleEffectGo = Instantiate(this.particleEffect, transform.position, transform.rotation) as GameObject;
                MiscUtils.ParentToTrash(particleEffectGo);
            }

            // Check if the user has crashed into the ground. Giving him damage.
            if (this.fallDistance > lethalFallDistance)
            {
                // Lethal landing starts no landing animation, unlike the hard-fall branch.
                this.health.FallDamage(fallSpeed, true);
            }
            else if (this.fallDistance > hardFallDistance)
            {
                this.health.FallDamage(fallSpeed, false);

                // Put bold animation for fall. 
                this.animationController.StartLanding(true);
            }
            else
            {
                //No damage for short falls.

                //Start normal landing
                this.animationController.StartLanding(false);
            }
        }
    }

    /// <summary>
    /// Gravities this instance.
    /// </summary>
    private void Gravity()
    {
        if(!this.characterController.isGrounded)
        {
            this.fallSpeed += 9.81f * Time.deltaTime;
            // Clamped to at least 5 m/s, so the first airborne frame already moves down at 5 m/s
            // rather than from zero.
            this.fallSpeed = Mathf.Clamp(this.fallSpeed, 5.0f, 55.0f);

            this.characterController.Move(-Vector3.up * this.fallSpeed * Time.deltaTime);
        }
        else
        {
            this.fallSpeed = 0.0f;
        }
    }
}
