/*
 * Runs a networked transformer trap that moves from Default to Hacked to Overloaded and, once an
 * AI comes close, to Fired. Hacking and overloading set the state locally and send it by RPC to
 * the other clients; a spy tag on a hacked transformer triggers the overload. While it is
 * overloaded, the master client checks each physics step for the nearest conscious, unobstructed
 * AI within the radius, damages it and fires. Other clients replay the effect through
 * FireTransformerRPC. Late joiners and loaded saves are brought in line by SyncWithMC, which
 * resends the state as the same sequence of steps.
 */
using System;
using Assets.Scripts.Lightning;
using UnityEngine;
using EnumOptimization.Generics;

public class TransformerIObject : InteractableObject, ISpyTaggable
{
    /// <summary>
    /// Radius of the noise report made on the master client when the transformer fires.
    /// </summary>
    private const float noiseRange = 10f;

    public SECTR_AudioCue explosionSound;
    public SECTR_AudioCue overloadSound;

    /// <summary>
    /// Root of the fired effect; SetParticlesActive plays or stops it together with all its child
    /// systems.
    /// </summary>
    [SerializeField]
    private ParticleSystem firedParticleEffect = null;
    /// <summary>
    /// Two visual variants; SwitchVisualizationToBroken hides the first and shows the second.
    /// </summary>
    [SerializeField]
    private GameObject normalTransformer = null, brokenTransformer = null;
    /// <summary>
    /// Seconds the lightning stays on its target before StopLightningEffect clears it.
    /// </summary>
    [SerializeField]
    private float lightningLifetime = 1f;
    /// <summary>
    /// Radius around the transformer in which AI are detected; the gizmo draws it.
    /// </summary>
    [SerializeField]
    private float radius = 2f;

    private Assets.Scripts.Lightning.LightningController lightningController;
    /// <summary>
    /// ChangeTransformerState raises OnStateChanged, but firing assigns this field directly.
    /// </summary>
    private TransformState state;
    private SpyTagHelper spyTagHelper;
    
    // testing
    public bool testHack = false;
    /// <summary>
    /// Like testHack, an inspector switch: Update runs the matching method once and clears the
    /// flag.
    /// </summary>
    public bool testOverload = false;

    //events
    public Action<TransformerIObject, TransformState> OnStateChanged;


    /// <summary>
    /// Values are cast to int for RPCs, the stream and saves. Locally, Fired is reached from
    /// Overloaded through FixedUpdate or FireTransformerRPC.
    /// </summary>
    public enum TransformState
    {
        Default = 0,
        Hacked = 1,
        Overloaded = 2,
        Fired = 3,
    }

    /// <summary>
    /// Its enum name becomes the key under which the state is saved.
    /// </summary>
    public enum SaveTransformerData
    {
        transformerState = 0,
    }

    public TransformState State
    {
        get
        {
            return state;
        }
    }

    #region Mono Methods

    /// <summary>
    /// Stops the fired effect so it does not show before firing, and always adds and sets up a
    /// SpyTagHelper. An empty highlight array is passed as null.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake();
        type = InteractableObjectType.Transformer;
        lightningController = GetComponent<LightningController>();
        SetParticlesActive(false);
        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        GameObject[] spyTagChildren = (spyTagHighlightableObjects.Length > 0) ? spyTagHighlightableObjects : null;
        spyTagHelper.InitHelper(this, controlMapIconScale, spyTagChildren);
    }


    /// <summary>
    /// Only the state is streamed; the same Serialize call writes on the owner and reads on other
    /// clients.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // do not send stream if game didn't started yet
        if (!MissionFlowManager.gameHasStarted)
        {
            return;
        }

        int value = (int)state;
        stream.Serialize(ref value);

        if (stream.isReading)
        {
            state = (TransformState)value;
        }
    }

    /// <summary>
    /// Only the master client pushes the current state to a newcomer.
    /// </summary>
    protected override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        if (!PhotonNetwork.isMasterClient)
        {
            // should only sync with master
            return;
        }
        SyncWithMC();
    }

    /// <summary>
    /// Networking function, changes the state (currently transformer is setting instance var "state" manually)
    /// </summary>
    private void ChangeTransformerState(TransformState newState)
    {
        // Converts to int so local calls and RPC receivers share one path.
        ChangeTransformerState((int)newState);
    }

    /// <summary>
    /// Sets the state without checking the previous value. Fired also swaps to the broken model,
    /// while Overloaded needs no visual change here. OnStateChanged fires only on a real change.
    /// </summary>
    [RPC]
    private void ChangeTransformerState(int newState)
    {
        var localState = state;
        state = (TransformState)newState;
        switch(state)
        {
            case TransformState.Overloaded:
                break;
            case TransformState.Fired:
                SwitchVisualizationToBroken();
                break;
        }
        if (state != localState)
        {
            if (OnStateChanged != null)
            {
                OnStateChanged(this, state);
            } 
        }
    }

    private void Update ()
    {
        if (testHack)
        {
            HackTransformer();
            testHack = false;
        }

        if (testOverload)
        {
            OverloadTransformer();
            testOverload = false;
        }
    }

    private void FixedUpdate()
    {
        // Only the master client looks for victims, and only while overloaded; firing sets the
        // state to Fired, which ends the check.
        if (state != TransformState.Overloaded || !PhotonNetwork.isMasterClient)
        {
            return;
        }

        Transform affectedAI;
        if (CheckForAffectedAI(out affectedAI))
        {
            // Damage points from the transformer's centre towards the AI's root.
            Vector3 direction = affectedAI.position - transform.position;
            affectedAI.GetComponent<AIHealth>().TransformerDamage(direction);
            FireTransformer(affectedAI);
        }
    }

    public override void OnDrawGizmos()
    {
        if (state == TransformState.Default)
        {
            Gizmos.color = Color.green;
        }
        else if (state == TransformState.Hacked)
        {
            Gizmos.color = Color.yellow;
        }
        else if (state == TransformState.Overloaded)
        {
            Gizmos.color = Color.red;
        }
        else if (state == TransformState.Fired)
        {
            Gizmos.color = Color.black;
        }
        Gizmos.DrawWireSphere(transform.position, radius);
    }
    #endregion Mono Methods

    #region Public Methods

    /// <summary>
    /// Each public method is a no-op unless the transformer is in the required prior state.
    /// Otherwise it applies the change locally and then sends the same RPC to the others.
    /// </summary>
    public void HackTransformer()
    {
        if (state == TransformState.Default)
        {
            ChangeTransformerState(TransformState.Hacked);
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Hacked);
        }
    }

    public void OverloadTransformer()
    {
        if (state == TransformState.Hacked)
        {
            ChangeTransformerState(TransformState.Overloaded);
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Overloaded);
            // Counted only on the client that calls OverloadTransformer.
            Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.TransformerActivatedCount);
        }
    }

    public void ResetIfHacked()
    {
        if (state == TransformState.Hacked)
        {
            ChangeTransformerState(TransformState.Default);
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Default);
        }
    }

    /// <summary>
    /// Reached on every client through ChangeTransformerState(Fired) and TriggerFireEffect.
    /// </summary>
    public void SwitchVisualizationToBroken()
    {
        normalTransformer.SetActive(false);
        brokenTransformer.SetActive(true);
    }

    #endregion Public Methods


    #region Private Methods

    private void FireTransformer(Transform affectedAI)
    {
        // Master-side firing. The field is set directly, so OnStateChanged is not raised here. The
        // AI's view id goes to the others so they can aim at the same target.
        state = TransformState.Fired;
        TriggerFireEffect(affectedAI.GetComponent<Joints>().chest);
        photonView.RPC("FireTransformerRPC", PhotonTargets.Others, affectedAI.GetComponent<PhotonView>().viewID);
        FootprintManager.instance.IncreaseIObjectBroken(GetType());
    }

    [RPC]
    public void FireTransformerRPC(int affectedID)
    {
        // Runs on other clients: it finds the AI from its view id so the lightning hits the same
        // chest, and counts the broken object locally.
        state = TransformState.Fired;
        PhotonView affectedView = PhotonView.Find(affectedID);
        TriggerFireEffect(affectedView.GetComponent<Joints>().chest);
        FootprintManager.instance.IncreaseIObjectBroken(GetType());
    }

    private void TriggerFireEffect(Transform lightningTarget)
    {
        // Runs on every client that fires. Noise goes out only from the master client and only
        // after the mission has started.
        SetParticlesActive(true);
        JallaTec.Factory instance = JallaTec.Factory.NewWithHighestPriority(explosionSound, transform.position, null);
        instance.SetTemplate("HAZARD");
        instance.SetAudioBus(AudioBusManager.GetLevelSFXBus());
        instance.InstantiateAndPlay();
        
        if (PhotonNetwork.isMasterClient && MissionFlowManager.gameHasStarted)
        {
            AICoordinator.instance.ReportNoise(transform.position, noiseRange, NoiseType.Alarming);
        }

        SwitchVisualizationToBroken();
        // Invoke finds the method by name, so this string must match StopLightningEffect.
        Invoke("StopLightningEffect", lightningLifetime);
        lightningController.AddTarget(lightningTarget);
    }

    private void StopLightningEffect()
    {
        // Clears the list returned by GetTargets, ending the arc.
        lightningController.GetTargets().Clear();
    }

    private void SetParticlesActive(bool active)
    {
        // GetComponentsInChildren includes the root system, so the whole effect plays or stops
        // together.
        var effects = firedParticleEffect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < effects.Length; ++i)
        {
            if (active)
            {
                effects[i].Play();
            }
            else
            {
                effects[i].Stop();
            }
        }
    }

    /// <summary>
    /// Picks the nearest root tagged AI that is conscious and visible from the transformer. Squared
    /// distances are compared, and the cheap distance test runs before the raycast. For example,
    /// two such AI at 1.5 and 1.0 units give 2.25 and 1.0, so the second wins. When a target is
    /// found, the kill stat is also raised.
    /// </summary>
    private bool CheckForAffectedAI(out Transform affectedAI)
    {
        Collider[] hits = Physics.OverlapSphere(transform.position, radius, MiscUtils.MakeLayerMask("HitBox", "AI"));

        affectedAI = null;
        if (hits.Length == 0)
        {
            return false;
        }

        float minDistance = Mathf.Infinity;
        for (int i = 0; i < hits.Length; ++i)
        {
            Transform root = hits[i].transform.root;

            // Several colliders can share one root, so an AI may be checked more than once; the
            // distance test skips repeats at the same distance.
            if (root.tag != "AI")
            {
                continue;
            }

            if (!root.GetComponent<AIHealth>().IsConscious())
            {
                continue;
            }

            float aiDistance = (root.position - transform.position).sqrMagnitude;
            if (aiDistance >= minDistance)
            {
                continue;
            }

            if (!IsVisible(root))
            {
                continue;
            }

            minDistance = aiDistance;
            affectedAI = root;
        }

        if (affectedAI != null)
        {
            // In a multiplayer game on the server, the stat goes to the other clients instead of
            // being raised locally; otherwise it is raised here.
            if (GameInfo.IsMulti() && GameInfo.isServer)
            {
                photonView.RPC("IncreaseEnemiesNeutralisedStat", PhotonTargets.Others);
            }
            else
            {
                IncreaseEnemiesNeutralisedStat();
            }
        }

        return affectedAI != null;
    }

    [RPC]
    private void IncreaseEnemiesNeutralisedStat()
    {
        SteamStatsAndAchievements instance = GameAchievements.SteamAchievements();
        if (instance)
        {
            instance.IncreaseEnemiesNeutralisedPipesStat();
        }
    }

    /// <summary>
    /// Casts one ray on the Default layer from the transformer to the AI's chest. Any hit on a
    /// collider not under this transformer blocks the view, and the transformer's own colliders are
    /// ignored, so the hit order does not matter.
    /// </summary>
    private bool IsVisible(Transform aiTransform)
    {
        var hitPosition = aiTransform.GetComponent<Joints>().chest.position;

        RaycastHit[] hits = Physics.RaycastAll(transform.position, hitPosition - transform.position,
            Vector3.Distance(transform.position, hitPosition), MiscUtils.MakeLayerMask("Default"));

        for (int i = 0; i < hits.Length; ++i)
        {
            if (hits[i].collider.gameObject.GetComponentInParent<TransformerIObject>() != this)
            {
                return false;
            }
        }
        return true;
    }
    #endregion Private Methods

    #region InteractableObject
    /// <summary>
    /// These base-class interaction overrides do nothing; the state changes through the public
    /// methods, RPCs, the stream and loading.
    /// </summary>
    public override void FirstStart()
    {
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
    }

    public override void Action(int aiViewID = -1000)
    {
    }

    public override void SendPromptMessage()
    {

    }

    public override void RemovePromptMessage()
    {

    }

    #endregion InteractableObject

    #region Save / Load
    /// <summary>
    /// Saves only the transformer state, under the SaveTransformerData key, appended to the newest
    /// entry of the object info list after the base data.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        var sb = SaveSerialization.GetNewSerializer();

        SaveSerialization.Append(ref sb, Enum<SaveTransformerData>.ToString(SaveTransformerData.transformerState), state);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, sb.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        TransformState localState = Enum<TransformState>.Parse(infoIO[Enum<SaveTransformerData>.ToString(SaveTransformerData.transformerState)]);

        // Applies the loaded state locally, then sends it to the other clients.
        ChangeTransformerState(localState);
        SyncWithMC();
    }

    /// <summary>
    /// Resends the state as the steps a client would have seen: Hacked and then Overloaded for an
    /// overloaded transformer. A fired one gets only Fired, which is enough to show the broken
    /// model. Default sends nothing.
    /// </summary>
    private void SyncWithMC()
    {
        if (state == TransformState.Hacked || state == TransformState.Overloaded)
        {
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Hacked);
        }
        if (state == TransformState.Overloaded)
        {
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Overloaded);
        }
        if (state == TransformState.Fired)
        {
            photonView.RPC("ChangeTransformerState", PhotonTargets.Others, (int)TransformState.Fired);
        }
    }
    #endregion Save / Load

    #region ISpyTaggable

    public void OnTagHoverStart(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverStart();
        }
    }

    public void OnTagHoverFinished()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverFinished();
        }
    }

    public void OnTagged()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            // The overload runs when the tag request is carried out.
            spyTagHelper.HandleOnTagged(() => OverloadTransformer(), true, SpyTagHelper.TypeOfAction.Request);
        }
    }

    public void OnTagHover(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHover();
        }
    }

    /// <summary>
    /// Only a hacked transformer can be tagged. Fired and overloaded each get their own message and
    /// are checked before not-hacked. The messages are keys handed back to the caller.
    /// </summary>
    public bool CanBeTagged(out string reportMessage)
    {
        reportMessage = null;

        bool isHacked = state == TransformState.Hacked;
        bool isFired = state == TransformState.Fired;
        bool isOverloaded = state == TransformState.Overloaded;

        if (isFired)
        {
            reportMessage = "Error_SpyTagTransformerFired";
            return false;
        }
        else if (isOverloaded)
        {
            reportMessage = "Error_SpyTagTransformerOverloaded";
            return false;
        }
        else if (!isHacked)
        {
            reportMessage = "Error_SpyTagTransformerNotHacked";
            return false;
        }

        return true;
    }
    #endregion
}
