/*
 * Runs the local player's gadget selection and throw. SetGadgetType builds the gadget object for
 * the chosen type, and EnableAiming starts the trajectory preview. UseGadget takes a charge from
 * the inventory, spawns the networked object in the right hand, captures its start position and
 * velocity, and plays the throw animation. The animation event calls ThrowGrenadeEvent, which
 * releases the object to physics and activates the gadget, and Update forces that release if no
 * event arrives within three seconds. In multiplayer the owning client uses an RPC to tell the
 * others which spawned object is the held gadget.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System;

public class GadgetController : Photon.MonoBehaviour
{
	/// <summary>
	/// Seconds after UseGadget before Update releases a pending gadget without waiting for the
	/// animation event.
	/// </summary>
	private const float fallbackTimeThreshold = 3f;
	/// <summary>
	/// Assigned in Awake, so it refers to the controller that woke most recently.
	/// </summary>
	public static GadgetController instance;
	/// <summary>
	/// The gadget waiting for release. It is non-null from UseGadget until SpawnAndThrowGadget
	/// clears it on the owner, and Update's fallback watches it.
	/// </summary>
	public PlayerGadget thrownGadget = null;
	AgentAnimationController animationController;
	Joints joints;
	private GameObject instantiatedGadget;
	private Vector3 initialVelocity;
	private Vector3 startPosition;
	public bool aimingThrow { get { return TrajectorySimulation.instance.showing; } }
	private float startThrowTime;

	public PlayerGadget CurrentGadget { get; set; }
	/// <summary>
	/// Raised by SetGadgetType only when the type differs from the previous one.
	/// </summary>
	public Action<GadgetController,GadgetType> OnCurrentGadgetChanged;

	private void Awake()
	{
		instance = this;
		animationController = GetComponent<AgentAnimationController>();
		joints = GetComponent<Joints>();
		thrownGadget = null;
		SetInitialGadget();
	}

	private void SetInitialGadget()
	{
		// An empty placeholder keeps CurrentGadget non-null before any type is chosen, and the
		// selected-gadget icon is hidden to match.
		CurrentGadget = new PlayerGadget () { gadgetName = string.Empty };
		AgentHUDManager.instance.IconSelectedGadget.enabled = false;
	}

	public void UseGadget()
	{
		// Requires a selected gadget with at least one charge left in the inventory.
		if (!PlayerHasGadget()) { return; }
		Inventory.instance.RemoveGadget (CurrentGadget.gadgetType);

		instantiatedGadget = InstantiateGadget (joints.rightHand);

		// thrownGadget is set only when an object was actually spawned. Without one, neither the
		// animation event nor Update's fallback releases anything.
		if (instantiatedGadget != null) {
			thrownGadget = CurrentGadget;
		}
		// This time is the reference point for the fallback timer in Update.
		startThrowTime = Time.time;
		AICoordinator.instance.ReportVisualEvent(VisualEventContext.GadgetThrow, gameObject);
		ThrowAnimation ();
	}

	private bool PlayerHasGadget()
	{
		return CurrentGadget != null && Inventory.instance.PlayerGadgetsDictionary [CurrentGadget.gadgetType] > 0;
	}

	public void EnableAiming()
	{
		if(PlayerHasGadget()) { TrajectorySimulation.instance.Aim (); }
	}

	private GameObject InstantiateGadget(Transform atWhichHand)
	{
		GameObject gadgetInstance = null;
		
		if(CurrentGadget == null)
			return null;

		// Only the agent role spawns the object and captures the throw parameters; for any other
		// role gadgetInstance stays null.
		if (GameInfo.gameRole == GameRole.Agent) {
			CurrentGadget.SetCurrentHand(atWhichHand);
			Transform hand = CurrentGadget.GetCurrentHand();
			gadgetInstance = InstantiateGadget (CurrentGadget.GetCurrentPrefabString (), hand.position, hand.rotation);

			GrenadeExplosion grenadeExplosion = gadgetInstance.GetComponent<GrenadeExplosion> ();
			if (grenadeExplosion) {
				// The grenade explosion component is given the gadget object, which holds the
				// type-specific effect.
				grenadeExplosion.GrenadeFuntionality = CurrentGadget;
			}

			PickableIObject pickable = gadgetInstance.GetComponentInChildren<PickableIObject>();
			if(pickable != null) pickable.HasBeenThrown = true;

			InteractableObjectTrigger intTrigger = gadgetInstance.GetComponentInChildren<InteractableObjectTrigger>();
			// While the object is held and thrown, its interaction trigger is switched off and, if
			// it is a PickableIObject with loot glint particles, the glint is stopped.
			if(intTrigger) 
			{
				intTrigger.gameObject.SetActive(false);
				InteractableObject inObj = gadgetInstance.GetComponentInChildren<InteractableObject>();
				if(inObj is PickableIObject &&
					(inObj as PickableIObject).LootGlintParticles != null)
				{
					(inObj as PickableIObject).LootGlintParticles.Stop();
				}
			}
			// Parenting to the hand makes the object follow the throw animation until ThrowGadget
			// detaches it.
			gadgetInstance.transform.parent = hand;

			// The start position and velocity are captured at spawn time and used later by
			// ThrowGadget, so aim changes during the animation don't alter the throw.
			startPosition = GadgetAiming.GetStartPosition();
			initialVelocity = TrajectorySimulation.instance.GetInitialVelocity();
			
			TrajectorySimulation.instance.ShowVisualization(false);
		}

		// Only the owning client tells the other clients the view ID of the held object.
		if (GameInfo.IsMulti() && photonView.isMine) {
			photonView.RPC("SetInstantiatedGadgetRPC", PhotonTargets.Others, gadgetInstance.GetPhotonView().viewID);
			TrajectorySimulation.instance.ShowVisualization(false);
        }

		return gadgetInstance;
	}

	[RPC]
	private void SetInstantiatedGadgetRPC(int viewID)
	{
		// On receiving clients the object is found by view ID, made kinematic so local physics
		// leaves it alone, and marked as thrown.
		instantiatedGadget = PhotonView.Find (viewID).gameObject;
		if (instantiatedGadget.rigidbody != null) {
			instantiatedGadget.rigidbody.isKinematic = true;
        }

        PickableIObject pickable = instantiatedGadget.GetComponentInChildren<PickableIObject>();
        if (pickable != null)
        {
            pickable.HasBeenThrown = true;
        }
	}

	/// <summary>
	/// Moves the held object to the captured start position, records forensic evidence for the
	/// gadget type, detaches it from the hand and hands it to physics. The null checks only log
	/// errors, and execution carries on past them.
	/// </summary>
	public GameObject ThrowGadget(PlayerGadget gadget)
	{
		if(!instantiatedGadget) { Debug.LogError ("ERROR: instantiatedGadget is null in ThrowGadget"); }
		if(gadget == null) { Debug.LogError ("ERROR: gadget is null. Cannot be added to footprint. ThowGadget.cs"); }

		instantiatedGadget.transform.position = startPosition;

		if (gadget != null)	{ FootprintManager.instance.ForensicEvidenceLeft (gadget.gadgetType); }
		Transform trans = instantiatedGadget.transform;
		trans.parent = null;

		Rigidbody rb = instantiatedGadget.GetComponentInChildren<Rigidbody>();
		if(!rb) { Debug.LogError ("rigidBody is null in ThrowGadget"); }
		rb.isKinematic = false;
		rb.useGravity = true;

		// VelocityChange applies initialVelocity directly as a change in velocity, ignoring the
		// body's mass.
		rb.AddForce(initialVelocity, ForceMode.VelocityChange);

		return instantiatedGadget;
	}

	/// <summary>
	/// Spawns through Photon in group 0, so the object is created for every client in the room.
	/// </summary>
	public static GameObject InstantiateGadget(string gadgetPrefab, Vector3 pos, Quaternion rot)
	{
		return PhotonNetwork.Instantiate(gadgetPrefab, pos, rot, 0);
    }

	private void ThrowAnimation()
	{
		// This is the value in cover that the player is looking
		float angle = GetComponent<AgentCoverController>().coverLookAngle;
		// The throw animation takes angles in 45-degree steps.
		angle = RoundToClosest45 (angle);

		animationController.Throw(angle);
	}

	/// <summary>
	/// Tries each multiple of 45 from -180 to 180 and keeps the nearest. Only a strictly smaller
	/// distance replaces the current pick, so ties go to the lower angle. For 100, 90 is 10 away
	/// and 135 is 35 away, so the result is 90. For 22.5, 0 and 45 are equally far and 0 wins.
	/// Angles outside the range end up at -180 or 180.
	/// </summary>
	public static float RoundToClosest45(float angle)
	{
		float closest = -180f;
		float closestDistance = float.MaxValue;

		for (float i = -180f; i <= 180f; i += 45f)
		{
			float distance = Mathf.Abs(i - angle);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = i;
			}
		}
		return closest;
	}

	public void CancelGrenadeThrowing()
	{
		TrajectorySimulation.instance.CancelAiming();
	}

	public void ThrowGrenadeEvent()
	{
		SpawnAndThrowGadget ();
	}

	/// <summary>
	/// Only the owner releases and activates the gadget, then clears thrownGadget so the release
	/// happens once and Update's fallback stops. Every client then asks the hotbar to select a
	/// gadget.
	/// </summary>
	private void SpawnAndThrowGadget()
	{
		if (thrownGadget == null) { return; }
		if (photonView.isMine) {
			ThrowGadget (thrownGadget);
			thrownGadget.ActivateAction(instantiatedGadget);
			thrownGadget = null;
		}
		HotbarManager.instance.SelectGadgetAfterThrow ();
	}

	void Update()
	{
		// Fallback for a lost animation event: after three seconds with a gadget still pending on
		// the agent, the gadget is released here.
		if (GameInfo.gameRole == GameRole.Agent && thrownGadget != null && (Time.time - startThrowTime) > fallbackTimeThreshold) {
			Debug.LogError ("ERROR: Animation event for throwing has not been received. Throwing gadget now to prevent errors");
			SpawnAndThrowGadget();
		}
	}

    /// <summary>
    /// Builds a new gadget object on every call, even when the type is unchanged, and unknown types
    /// get a plain PlayerGadget. The grenade constructors read their stats from the object tagged
    /// ItemsInfo, so that object has to be in the scene when this runs.
    /// </summary>
    public void SetGadgetType( GadgetType gadgetType )
    {
		// The previous type is read before CurrentGadget is replaced, so the change check below
		// compares old with new.
		GadgetType currentGadgetType = CurrentGadget != null ? CurrentGadget.gadgetType : GadgetType.None;
        switch (gadgetType)
        {
            case GadgetType.GrenadeFlashbang:
                CurrentGadget = new GrenadeFlashbang();
                break;
			
			case GadgetType.GrenadeFragmentation:
				CurrentGadget = new GrenadeFragmentation();
				break;
				
			case GadgetType.GrenadeKnockoutGas:
                CurrentGadget = new GrenadeKnockout();
				break;
				
			case GadgetType.GrenadeNerveGas:
                CurrentGadget = new GrenadeNerveGas();
				break;

            case GadgetType.GadgetBanshee:
                CurrentGadget = new Banshee();
                    break;
                    
            case GadgetType.GadgetPager:
                    CurrentGadget = new PagerGadget();
                    break;

            case GadgetType.GadgetRemoteModem:
                    CurrentGadget = new GadgetRemoteModem();
                    break;
                    
            default:
                    CurrentGadget = new PlayerGadget();
                    break;            
        }

        // Type and name are assigned after construction and overwrite whatever the constructor
        // set.
        CurrentGadget.gadgetType = gadgetType;
        CurrentGadget.gadgetName = gadgetType.ToString();

		if(currentGadgetType != gadgetType && OnCurrentGadgetChanged != null) 
			OnCurrentGadgetChanged.Invoke(this,gadgetType);
    }
}
