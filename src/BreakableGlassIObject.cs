/*
 * A breakable pane of glass that moves one step per hit, from Normal to Broken to Destroyed.
 * Action makes the step locally through SwitchAndReplicateState. It then asks other clients to
 * make the same step, either through a BreakableGlassIObjectNetSender on the parent, which finds
 * this pane by its save GUID, or through this object's own photonView. Once the mission has
 * started it also reports a noise to the AI. ApplyState is where a state's effects happen, both
 * for live steps and for loading a save; reaching Destroyed hides the pane, plays a particle and
 * raises OnDestroyed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

public class BreakableGlassIObject : InteractableObject, IDestroyable
{
    /// <summary>
    /// Found in Start through the object tagged "AIManager". Action needs it, so Start must have
    /// run before the pane is hit.
    /// </summary>
    private AICoordinator aiCoordinator;
    /// <summary>
    /// These values take effect only through SwitchAndReplicateState, where each hit moves Normal
    /// to Broken and Broken to Destroyed.
    /// </summary>
    public enum BreakableGlassIObjectState
    {
        Normal,
        Broken,
        Destroyed,
    }
    /// <summary>
    /// Key name that SaveData writes into the save string and LoadData looks up again.
    /// </summary>
    public enum SaveGlassData
    {
        glassState
    }

    /// <summary>
    /// Saved and loaded by enum name, and changed only inside ApplyState.
    /// </summary>
    public BreakableGlassIObjectState currentGlassState;
    public ParticleSystem destroyedGlassParticle;
    public Material brokenGlassMaterial;
    public MeshRenderer meshRenderer;
    public Collider collider;
    /// <summary>
    /// When false, ApplyState ignores Destroyed entirely, so a broken pane stays Broken and each
    /// later hit attempts the destroy again.
    /// </summary>
    public bool isDestroyable = true;

    /// <summary>
    /// Invoked from ApplyState with this pane as argument when it reaches Destroyed, after the
    /// renderers and collider have been turned off.
    /// </summary>
    public Action<IDestroyable> OnDestroyed { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // Cached here so that ApplyState and DestroyAfterParticle can use these fields whenever
        // they run after Awake.
        meshRenderer = GetComponent<MeshRenderer>();
        collider = GetComponent<Collider>();
    }
    private void Start()
    {
        aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();

        // Forces the type to Glass whatever the inspector holds; base SaveData writes this value
        // out as typeName.
        type = InteractableObjectType.Glass;
        // The particle object is activated up front so that the later Play in ApplyState runs on
        // an active object.
        if (destroyedGlassParticle != null)
        {
            destroyedGlassParticle.gameObject.SetActive(true);
        }
    }

    public override void FirstStart(){}
    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
    }

    /// <summary>
    /// Other clients receive the step, not the resulting state, so each replica advances from its
    /// own current state. The aiViewID argument is not used.
    /// </summary>
    public override void Action(int aiViewID = -1000)
    {
        SwitchAndReplicateState();
        // A parent sender takes priority: it addresses panes by GUID through the parent's view, so
        // several panes can share one photon view.
        if (transform.parent != null && transform.parent.GetComponent<BreakableGlassIObjectNetSender>() != null)
        {
            transform.parent.GetComponent<BreakableGlassIObjectNetSender>().SwitchAndReplicateStateNetSender(this);
        }
        else if (photonView != null)
        {
            photonView.RPC("SwitchAndReplicateState",PhotonTargets.Others);
        }
        else
        {
            Debug.LogError("Glass called: " + gameObject.name + " does not have photonview attached", this);
        }
        // The noise is reported on every hit, including the one that only cracks the glass, at the
        // pane's position with 25 as the second argument.
        if (MissionFlowManager.gameHasStarted)
        {
            aiCoordinator.ReportNoise(transform.position, 25f, NoiseType.Suspicious);
        }
    }

    /// <summary>
    /// Applies a state and its side effects without replicating it. Normal only records the state;
    /// it does not restore the material or the renderers.
    /// </summary>
    private void ApplyState(BreakableGlassIObjectState state)
    {
        switch (state)
        {
            case BreakableGlassIObjectState.Normal:
                currentGlassState = state;
                break;
            case BreakableGlassIObjectState.Broken:
                currentGlassState = state;
                GetComponent<MeshRenderer>().material = brokenGlassMaterial;
                // Each Broken application counts one broken object of this type, including a
                // re-application made by LoadData.
                FootprintManager.instance.IncreaseIObjectBroken(GetType());
                break;
            case BreakableGlassIObjectState.Destroyed:
                if (isDestroyable)
                {
                    currentGlassState = state;
                    hasBeenDestroyed = true;
                    collider.enabled = false;
                    GetComponent<MeshRenderer>().enabled = false;
                    // Child renderers are hidden as well; the loop variable shadows the
                    // meshRenderer field only inside this loop.
                    foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
                    {
                        meshRenderer.enabled = false;
                    }
                    // With a particle, DestroyAfterParticle keeps the children hidden until the
                    // particle stops; without one, the pane is hidden straight away.
                    if (destroyedGlassParticle != null)
                    {
                        destroyedGlassParticle.Play();
                        StartCoroutine(DestroyAfterParticle());
                    }
                    else
                    {
                        meshRenderer.enabled = false;
                        collider.enabled = false;
                    }
                    // Listeners run synchronously inside this call, after hiding has already
                    // started.
                    if (OnDestroyed != null)
                    {
                        OnDestroyed(this);
                    }
                }
                break;
        }

    }
    /// <summary>
    /// Both the local step and the RPC target on other clients. A third hit on a Destroyed pane
    /// changes nothing and only logs an error.
    /// </summary>
    [RPC]
    public void SwitchAndReplicateState()
    {
        switch (currentGlassState)
        {
            case BreakableGlassIObjectState.Normal:
                ApplyState(BreakableGlassIObjectState.Broken);
                break;
            case BreakableGlassIObjectState.Broken:
                ApplyState(BreakableGlassIObjectState.Destroyed);
                break;
            case BreakableGlassIObjectState.Destroyed:
                Debug.LogError("Destroying a destroyed glass?");
                break;
        }


    }
    /// <summary>
    /// Every 0.01 seconds it turns off all child renderers captured at the start, until the
    /// particle reports stopped; then it hides the root renderer and collider. Each pass that
    /// continues calls MiscUtils.RegisterWhileLoop.
    /// </summary>
    IEnumerator DestroyAfterParticle()
    {
        MeshRenderer[] decalmeshes = GetComponentsInChildren<MeshRenderer>();
        while (true)
        {
            for (int i = 0; i < decalmeshes.Length; i++)
            {
                decalmeshes[i].enabled = false;

            }

            yield return new WaitForSeconds(0.01f);
            if (destroyedGlassParticle.isStopped)
            {
                meshRenderer.enabled = false;
                collider.enabled = false;
                break;
            }
            MiscUtils.RegisterWhileLoop(this);
        }

    }

    public override void SendPromptMessage(){}
    public override void RemovePromptMessage(){}
    /// <summary>
    /// A shot counts as one Action, so each shot moves the pane one step and reports a noise.
    /// </summary>
    public void HasBeenShot()
    {
        Action();
    }


    /// <summary>
    /// Appends the glass state to the entry that the base just added, so base.SaveData must run
    /// first.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        StringBuilder ser = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref ser, Enum<SaveGlassData>.ToString(SaveGlassData.glassState), currentGlassState);
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, ser.ToString());
    }

    /// <summary>
    /// Re-applies the saved state without replicating it or reporting a noise; a saved Destroyed
    /// still hides the pane and raises OnDestroyed.
    /// </summary>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);
        var glassState = Enum<BreakableGlassIObjectState>.Parse(infoIO[Enum<SaveGlassData>.ToString(SaveGlassData.glassState)], false, true);
        ApplyState(glassState);
    }
}
