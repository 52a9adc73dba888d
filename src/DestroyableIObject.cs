/*
 * Switches an object from its intact state to a destroyed state when it is shot, and repeats the
 * change on the other networked clients. HasBeenShot runs StartObjectDestruction locally and then
 * sends it as an RPC to everyone else. StartObjectDestruction notifies OnDestroyed, hides the
 * intact object's renderers, LOD groups and lights, and plays the sound and particles. It then
 * either shows the destroyed replacement or, when there is none, keeps hiding mesh renderers each
 * frame and destroys the intact object after a delay.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PhotonView))]
public class DestroyableIObject : Photon.MonoBehaviour, IDestroyable
{
    public ParticleSystem destroyParticles;
    public SECTR_AudioCue destroyAudioCue; // destroy sound

    public GameObject normalstateObject;
    public GameObject destroyedObject;

    public System.Action<IDestroyable> OnDestroyed { get; set; }

    /// <summary>
    /// Set on every client that runs StartObjectDestruction, so later shots there are ignored.
    /// </summary>
    private bool hasBeenDestroyed;

    private PhotonView pview;
    /// <summary>
    /// Only set when there is no destroyed replacement. Update then disables mesh renderers every
    /// frame, which also hides any added after destruction.
    /// </summary>
    private bool disableDecals;

    /// <summary>
    /// Only checked when a destroyed replacement exists; without one the collider stays active
    /// until the object is destroyed.
    /// </summary>
    public bool disableColliderAfterDestroyed = true;

    private void Start()
    {
        // The replacement stays hidden until StartObjectDestruction activates it.
        if (destroyedObject != null)
            destroyedObject.SetActive(false);
        if (photonView == null)
            Debug.LogError("No photonview attached to object: " + gameObject.name);
        else
            pview = photonView;

        // With no intact object assigned, this GameObject itself is hidden and later destroyed,
        // together with this component.
        if (normalstateObject == null)
            normalstateObject = this.gameObject;

        if (destroyedObject != null && destroyParticles != null)
            destroyParticles.transform.gameObject.SetActive(true);  // set always active at start, does not change anything when destroyedObject is disabled
    }

    // This callback is used by AmmoHUD via SendMessage
    public void HasBeenShot()
    {
        if (!hasBeenDestroyed)
        {
            // Only objects that also have an InteractableObject are counted as broken and lose
            // their prompt.
            if (GetComponent<InteractableObject>() != null)
            {
                FootprintManager.instance.IncreaseIObjectBroken(GetType());
                GetComponent<InteractableObject>().hasBeenDestroyed = true;
                GetComponent<InteractableObject>().RemovePromptMessage();
            }
            
            // Runs locally first. PhotonTargets.Others leaves out the sender, so each client runs
            // the destruction once.
            StartObjectDestruction();
            // pview is null when Start has not run yet or found no PhotonView, so the photonView
            // property is used directly.
            if (pview == null)
                photonView.RPC("StartObjectDestruction", PhotonTargets.Others);
            else
                pview.RPC("StartObjectDestruction", PhotonTargets.Others);
        }
    }

    private void Update()
    {
        if (disableDecals)
        {
            var rends = normalstateObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < rends.Length; i++)
            {
                rends[i].enabled = false;
            }
        }
    }

    // Now call it manually, because BroadcastMessage with RPC causes problems
    [RPC]
    private void StartObjectDestruction()
    {
        if (OnDestroyed != null)
        {
            OnDestroyed(this);
        }
        // Set here and not in HasBeenShot, so that clients receiving the RPC are marked as well.
        hasBeenDestroyed = true;
        if (destroyedObject == null)
        {
            disableDecals = true;
        }
        if (normalstateObject != null)
        {
            // Components are disabled rather than the GameObject deactivated. When the intact
            // object is this GameObject, this lets this script and its coroutine keep running.
            var rends = normalstateObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rends.Length; i++)
            {
                rends[i].enabled = false;
            }
            
            var lodgrs = normalstateObject.GetComponentsInChildren<LODGroup>();
            for (int i = 0; i < lodgrs.Length; i++)
            {
                lodgrs[i].enabled = false;
            }
            var lights = normalstateObject.GetComponentsInChildren<Light>();
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].enabled = false;
            }

        }

        JallaTec.Factory.New(destroyAudioCue, transform.position, null).SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay(null);

        if (destroyParticles != null)
        {
            destroyParticles.Play();
        }

        if (destroyedObject != null)
        {
            if (collider != null && disableColliderAfterDestroyed)
            {
                collider.enabled = false;
            }

            destroyedObject.SetActive(true);
        }

        if (destroyedObject == null)
        {
            StartCoroutine("DestroyAfterSoundAndParticles");
        }
    }

    private IEnumerator DestroyAfterSoundAndParticles()
    {
        // Gives the destroy sound and particles a fixed two seconds before the removal check.
        yield return new WaitForSeconds(2.0f);

        if (particleSystem != null)
        {
            while (particleSystem.isPlaying)
            {
                Debug.LogError("particleSystem.isPlaying: " + particleSystem.isPlaying);
                yield return new WaitForSeconds(0.2f);
                MiscUtils.RegisterWhileLoop(this);
            }
        }
        // Happens only in the case with no replacement, because of the check that starts this
        // coroutine.
        Destroy(normalstateObject);
    }
}
