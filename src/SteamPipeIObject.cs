/*
 * Runs a networked, one-shot steam pipe trap that moves from Default to Hacked to Fired, and a
 * hacked pipe can be reset to Default. A spy tag on a hacked pipe calls FireSteamPipe, which sets
 * the state locally and by RPC so each client runs the same timed sequence in Update: the valve
 * shakes for three seconds, fires once, and the effect stops two seconds later. At the blast the
 * master client sweeps spheres along the pipe's axis to damage AI and players in front of it. Late
 * joiners and loaded saves get the state by replaying the Hacked and Fired steps in order and then
 * deactivating the valve.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using UnityEngine;
using EnumOptimization.Generics;

#endregion Using Statements

/// <summary>
/// Special, destroyable producer of extremely distractive sound.
/// </summary>
[ExecuteInEditMode]
public class SteamPipeIObject : InteractableObject, ISpyTaggable
{
    #region Constants

    /// <summary>
    /// Seconds of valve shaking after firing starts; the blast happens on the first frame at or
    /// past this time.
    /// </summary>
    private const float buildUpTimeSec = 3.0f;
    /// <summary>
    /// Seconds after the blast before the particle effect stops and the timer resets, so a full
    /// firing cycle lasts 5 s.
    /// </summary>
    private const float visualEffectTimeSec = 2.0f;
    /// <summary>
    /// Scales the random jitter, which is ±0.02 per quaternion component after the 0.2 factor, and
    /// the steady tilt, which grows by 0.1 per second of build-up.
    /// </summary>
    private const float shakeIntensity = 0.1f;
    /// <summary>
    /// Radius passed to the AI noise report when the valve fires.
    /// </summary>
    private const float noiseRange = 20.0f;

    #endregion Constants


    #region Enums

    /// <summary>
    /// The public methods move the state forward Default → Hacked → Fired, and ResetIfHacked
    /// returns Hacked to Default. The values are cast to and from int for RPCs, the network stream
    /// and saves, so they must match on every client.
    /// </summary>
    public enum SteamPipeState
    {
        Default = 0,
        Hacked = 1,
        Fired = 2
    }

    /// <summary>
    /// Its enum name becomes the key under which the state is saved.
    /// </summary>
    public enum SavePipeData
    {
        pipeState = 0
    }

    #endregion Enums


    /// <summary>
    /// Changing it through ChangeSteamPipeState raises OnStateChanged and sets isFiring on Fired;
    /// assigning it directly does neither.
    /// </summary>
    public SteamPipeState state = SteamPipeState.Default;

    public SECTR_AudioCue explosionSound;
    public SECTR_AudioCue overloadSound;

    private AICoordinator aiCoordinator;
    private SpyTagHelper spyTagHelper;

    public ParticleSystem particleEffect;
    /// <summary>
    /// Seconds since firing began. Update advances it only while isFiring, and it is streamed to
    /// other clients.
    /// </summary>
    private float timer;
    /// <summary>
    /// Set at the blast or by RPC_DeactivateSteamPipe and never reset here, so FireValve runs at
    /// most once per pipe.
    /// </summary>
    private bool hasBuildupFinished;

    /// <summary>
    /// How far the blast reaches from the valve along the pipe's rotated +Z axis.
    /// </summary>
    public float distance = 6.0f;
    /// <summary>
    /// Radius of each sweep sphere used for hits and gizmos; it is also the spacing between sphere
    /// centres.
    /// </summary>
    public float radius = 2.0f;

    /// <summary>
    /// Roots already damaged. It is never cleared, so this pipe hits each character at most once.
    /// </summary>
    private List<Transform> hitList = new List<Transform>();

    /// <summary>
    /// Buffers reused on every sweep and hit check; CalculateSweepPoints hands out an array copy of
    /// the first one.
    /// </summary>
    private readonly List<Vector3> _sweepResultCached = new List<Vector3>(2);
    private readonly List<Transform> _hitRootsCached = new List<Transform>(0);

    /// <summary>
    /// True from the moment the state becomes Fired until the firing cycle ends or the pipe is
    /// deactivated.
    /// </summary>
    private bool isFiring;
    /// <summary>
    /// The first Rigidbody found under this object. It is shaken, launched by physics at the blast,
    /// and hidden when the pipe is already spent.
    /// </summary>
    private GameObject valve;
    private Quaternion initialRotation;
    /// <summary>
    /// startPoint is the valve's position; endPoint lies distance units ahead of it along the
    /// pipe's rotation.
    /// </summary>
    private Vector3 startPoint, endPoint;
    /// <summary>
    /// Layers the blast's overlap spheres test against.
    /// </summary>
    private int layerMaskToCastAgainst;

    /// <summary>
    /// Raised only when ChangeSteamPipeState actually changes the value, not when the same state is
    /// applied again.
    /// </summary>
    public Action<SteamPipeIObject, SteamPipeState> OnStateChanged;


    #region Properties

    public bool IsFiring
    {
        get
        {
            return isFiring;
        }
    }

    public bool HasBuildupFinished
    {
        get
        {
            return hasBuildupFinished;
        }
    }

    #endregion Properties


    #region Mono Methods

    /// <summary>
    /// Because of ExecuteInEditMode, this also runs in the editor. In play mode a SpyTagHelper is
    /// added and set up; in the editor every SpyTagHelper on the object is destroyed, so none are
    /// left in the scene.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        type = InteractableObjectType.SteamPipe;

        valve = GetComponentInChildren<Rigidbody>().gameObject;

        if (Application.isPlaying)
        {
            spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
            // An empty highlight array is passed on as null.
            GameObject[] spyTagChildren = (spyTagHighlightableObjects.Length > 0) ? spyTagHighlightableObjects : null;
            spyTagHelper.InitHelper(this, controlMapIconScale, spyTagChildren);
        }
        else
        {
            SpyTagHelper[] helperList = GetComponents<SpyTagHelper>();
            foreach (SpyTagHelper helper in helperList)
            {
                DestroyImmediate(helper);
            }
        }

        layerMaskToCastAgainst = MiscUtils.MakeLayerMask("HitBox", "Player", "AI");
    }

    /// <summary>
    /// Repeats the editor-only helper removal each time the component is enabled, not only on
    /// Awake.
    /// </summary>
    private void OnEnable()
    {
        if (!Application.isPlaying)
        {
            SpyTagHelper[] helperList = GetComponents<SpyTagHelper>();
            foreach (SpyTagHelper helper in helperList)
            {
                DestroyImmediate(helper);
            }
        }
    }

    /// <summary>
    /// Caches the valve's resting rotation for the shake and its position as the blast origin. In
    /// play mode startPoint is not updated afterwards, so the blast keeps its origin after physics
    /// launches the valve.
    /// </summary>
    private void Start()
    {
        initialRotation = valve.transform.rotation;
        // Expects an object tagged AIManager with an AICoordinator component in the scene.
        aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();

        startPoint = valve.transform.position;
        endPoint = startPoint + new Vector3(0, 0, distance);
    }

    /// <summary>
    /// The same Serialize calls write on the owner and read on other clients, so the order state,
    /// timer, isFiring must match on both sides. Only the state needs converting back from int
    /// after reading.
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
        stream.Serialize(ref timer);
        stream.Serialize(ref isFiring);

        if (stream.isReading)
        {
            state = (SteamPipeState)value;
        }
    }

    /// <summary>
    /// Only the master client brings a newcomer up to date. It replays Hacked and then Fired, so
    /// the newcomer's OnStateChanged sees each step. For a fired pipe it then sends
    /// RPC_DeactivateSteamPipe, which clears the isFiring set by the Fired step and hides the
    /// valve, so the blast does not play again.
    /// </summary>
    protected override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        if (!PhotonNetwork.isMasterClient)
        {
            // Should only sync with master
            return;
        }

        if (state == SteamPipeState.Hacked || state == SteamPipeState.Fired)
        {
            photonView.RPC("ChangeSteamPipeState", newPlayer, (int)SteamPipeState.Hacked);
        }

        if (state == SteamPipeState.Fired)
        {
            photonView.RPC("ChangeSteamPipeState", newPlayer, (int)SteamPipeState.Fired);
            photonView.RPC("RPC_DeactivateSteamPipe", newPlayer);
        }
    }

    private void Update()
    {
        // keep start/end point updated in editor runtime
        if (!Application.isPlaying)
        {
            // In the editor the origin follows the valve so gizmos track it; in play mode it stays
            // where Start put it.
            startPoint = valve.transform.position;
        }
        // Recomputed every frame: offset along world +Z, then rotated about the start point by the
        // object's Euler angles, so the end point follows the pipe's orientation.
        endPoint = startPoint + new Vector3(0, 0, distance);
        endPoint = MiscUtils.RotatePointAroundPivot(endPoint, startPoint, transform.eulerAngles);

        // With the constants above, a timer from 0 to 3 s shakes the valve, the first frame
        // between 3 and 5 s fires once, and the first frame at 5 s or later ends the cycle.
        if (IsFiring)
        {
            timer += Time.deltaTime;

            // Update shake
            if (timer < buildUpTimeSec)
            {
                ShakeValve();
            }

            // Fire check
            else if (timer >= buildUpTimeSec && timer < buildUpTimeSec + visualEffectTimeSec)
            {
                if (!HasBuildupFinished)
                {
                    hasBuildupFinished = true;
                    FireValve();

                    //hit detection only on MC
                    if (PhotonNetwork.isMasterClient)
                    {
                        // Hit detection and damage run only on the master client; every client
                        // still plays the blast itself.
                        CheckForHits();
                    }
                }
            }

            // End firing and reset timer
            else
            {
                // State stays Fired and hasBuildupFinished stays true, so the pipe remains spent
                // after the cycle ends.
                particleEffect.Stop();
                isFiring = false;
                timer = 0.0f;
            }
        }
    }

    #endregion Mono Methods


    #region Public Methods

    /// <summary>
    /// Each public method is a no-op unless the pipe is in the required prior state. Otherwise it
    /// applies the change locally and then sends the same RPC to the other clients.
    /// </summary>
    public void HackSteamPipe()
    {
        if (state == SteamPipeState.Default)
        {
            ChangeSteamPipeState((int)SteamPipeState.Hacked);
            photonView.RPC("ChangeSteamPipeState", PhotonTargets.Others, (int)SteamPipeState.Hacked);
        }
    }

    public void FireSteamPipe()
    {
        if (state == SteamPipeState.Hacked)
        {
            ChangeSteamPipeState((int)SteamPipeState.Fired);
            photonView.RPC("ChangeSteamPipeState", PhotonTargets.Others, (int)SteamPipeState.Fired);
            // Counted only on the client that calls FireSteamPipe, not on the clients that receive
            // the RPC.
            Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.SteamPipeActivatedCount);
        }
    }

    public void ResetIfHacked()
    {
        if (state == SteamPipeState.Hacked)
        {
            ChangeSteamPipeState((int)SteamPipeState.Default);
            photonView.RPC("ChangeSteamPipeState", PhotonTargets.Others, (int)SteamPipeState.Default);
        }
    }

    #endregion Public Methods


    #region Private Methods

    /// <summary>
    /// Used both for local calls and as the RPC target. It sets the state without checking the
    /// previous one, so the order of calls decides the result. Setting Fired starts the Update
    /// cycle by raising isFiring.
    /// </summary>
    [RPC]
    public void ChangeSteamPipeState(int newState)
    {
        var localState = state;
        state = (SteamPipeState)newState;

        if (state == SteamPipeState.Fired)
        {
            isFiring = true;
        }

        if (state != localState)
        {
            if (OnStateChanged != null)
            {
                OnStateChanged(this, state);
            }
        }
    }

    private void ShakeValve()
    {
        // Writes quaternion components directly. x, z and w each get up to ±0.02 of jitter, and z
        // also gains timer × 0.1 (for example +0.15 at 1.5 s), so the valve tilts further as the
        // build-up goes on; y is kept.
        valve.transform.rotation = new Quaternion(
            initialRotation.x + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * 0.2f, initialRotation.y,
            initialRotation.z + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * 0.2f + timer * shakeIntensity,
            initialRotation.w + UnityEngine.Random.Range(-shakeIntensity, shakeIntensity) * 0.2f);
    }

    /// <summary>
    /// Plays the blast effect and sound, reports noise, and turns the valve into a physics body
    /// with an instant velocity change of 10 along its forward axis.
    /// </summary>
    private void FireValve()
    {
        particleEffect.Play();
        JallaTec.Factory instance = JallaTec.Factory.NewWithHighestPriority(explosionSound, transform.position, null);
        instance.SetTemplate("HAZARD");
        instance.SetAudioBus(AudioBusManager.GetLevelSFXBus());
        instance.InstantiateAndPlay();

        // Noise is reported only in single player or by the MC, so the AI get a single report.
        if (GameInfo.IsSingle() || GameInfo.gameRole == GameRole.MC)
        {
            aiCoordinator.ReportNoise(transform.position, noiseRange, NoiseType.Alarming);
        }

        valve.GetComponent<Rigidbody>().isKinematic = false;
        valve.GetComponent<Rigidbody>().AddForce(valve.transform.forward * 10.0f, ForceMode.VelocityChange);

        FootprintManager.instance.IncreaseIObjectBroken(GetType());
    }

#endregion Private Methods


#region Editor Methods

    /// <summary>
    /// Gizmo colour: white when idle, yellow when hacked, black when spent. While firing, progress
    /// = timer / 3, so at 1.5 s it is 0.5, halfway from yellow to red. From 3.0 to 3.03 s it shows
    /// yellow to mark the blast, and red after that.
    /// </summary>
    public Color GetFeedbackColor()
    {
        if (state == SteamPipeState.Default)
        {
            return Color.white;
        }
        else if (state == SteamPipeState.Hacked)
        {
            return Color.yellow;
        }
        else if (state == SteamPipeState.Fired && IsFiring)
        {
            float progress = timer / buildUpTimeSec;
            if (progress < 1)
            {
                return Color.Lerp(Color.yellow, Color.red, progress);
            }
            else if (progress >= 1 && progress <= 1.01f)
            {
                return Color.yellow;
            }
            else
            {
                return Color.red;
            }
        }
        else if (state == SteamPipeState.Fired && !IsFiring)
        {
            return Color.black;
        }
        return Color.white;
    }


    /// <summary>
    /// Draws the blast axis and every sweep sphere in the state colour.
    /// </summary>
    public override void OnDrawGizmos()
    {
        Gizmos.color = GetFeedbackColor();

        Gizmos.DrawRay(startPoint, endPoint - startPoint);

        Vector3[] points = CalculateSweepPoints(startPoint, endPoint, radius);
        for (int i = 0; i < points.Length; ++i)
            Gizmos.DrawWireSphere(points[i], radius);
    }

    /// <summary>
    /// Returns from, then to if it differs, then points stepped from from towards to by sweepRadius
    /// until the remaining gap is at most sweepRadius. For example, (0,0,0) to (0,0,6) with radius
    /// 2 gives Z values 0, 6, 2, 4; the last gap of 2 stops the loop. A zero radius never advances,
    /// so the loop is cut off after 101 steps.
    /// </summary>
    private Vector3[] CalculateSweepPoints(Vector3 from, Vector3 to, float sweepRadius)
    {
        _sweepResultCached.Clear();

        _sweepResultCached.Add(from);

        if (from != to)
        {
            _sweepResultCached.Add(to);
        }
        else
        {
            return _sweepResultCached.ToArray();
        }

        Vector3 dir = to - from;
        Vector3 normalDir = dir.normalized;

        float sweepRadiusSqr = sweepRadius * sweepRadius;

        int counter = 0;
        // Squared lengths are compared, so no square roots are needed.
        while (Vector3.SqrMagnitude(to - from) > sweepRadiusSqr)
        {
            if (counter > 100)
            {
                Debug.Log("Fucked up in steam pipe while loop");
                return _sweepResultCached.ToArray();
            }
            from += normalDir * sweepRadius;
            _sweepResultCached.Add(from);
            counter++;
        }

        return _sweepResultCached.ToArray();
    }

    /// <summary>
    /// At each sweep point it collects root transforms from both the AI coordinator's radius query
    /// and a physics overlap. A root can therefore appear many times, and hitList filters out the
    /// repeats.
    /// </summary>
    private void CheckForHits()
    {
        Vector3 hitDir = endPoint - startPoint;
        Vector3[] result = CalculateSweepPoints(startPoint, endPoint, radius);

        for (int i = 0; i < result.Length; ++i)
        {
            List<GameObject> hitAIs = AICoordinator.instance.GetAIInRadius(result[i], radius);
            for (int j = 0; j < hitAIs.Count; ++j)
            {
                _hitRootsCached.Add(hitAIs[j].transform.root);
            }

            Collider[] hitColliders = Physics.OverlapSphere(result[i], radius, layerMaskToCastAgainst);
            for (int j = 0; j < hitColliders.Length; ++j)
            {
                _hitRootsCached.Add(hitColliders[j].transform.root);
            }
        }

        for (int i = 0; i < _hitRootsCached.Count; ++i)
        {
            // Roots behind the pipe in its local space (negative Z) are skipped; the sphere at the
            // start point also reaches backwards.
            if (transform.InverseTransformPoint(_hitRootsCached[i].position).z < 0)
            {
                continue;
            }

            if (!hitList.Contains(_hitRootsCached[i]))
            {
                hitList.Add(_hitRootsCached[i]);

                // Only roots tagged AI or Player take damage, and they are expected to carry a
                // HealthBase.
                if (_hitRootsCached[i].tag == "AI" || _hitRootsCached[i].tag == "Player")
                {
                    if (_hitRootsCached[i].tag == "AI")
                    {
                        // In a multiplayer game on the server, the stat is sent to the other
                        // clients instead of being raised locally; otherwise it is raised here.
                        if (GameInfo.IsMulti() && GameInfo.isServer)
                        {
                            photonView.RPC("IncreaseEnemiesNeutralisedStat", PhotonTargets.Others);
                        }
                        else
                        {
                            IncreaseEnemiesNeutralisedStat();
                        }
                    }

                    _hitRootsCached[i].GetComponent<HealthBase>().SteamPipeDamage(hitDir);
                }
            }
        }

        // Empties the shared buffer so the next call starts clean.
        _hitRootsCached.Clear();
    }

    /// <summary>
    /// Raises the pipe-kill stat only when an achievements instance exists.
    /// </summary>
    [RPC]
    private void IncreaseEnemiesNeutralisedStat()
    {
        SteamStatsAndAchievements instance = GameAchievements.SteamAchievements();
        if (instance)
        {
            instance.IncreaseEnemiesNeutralisedPipesStat();
        }
    }

#endregion Editor Methods


#region InteractableObject

    /// <summary>
    /// These base-class interaction overrides do nothing; the state changes through the public
    /// methods, RPCs, the network stream and loading.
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
    /// Saves only the pipe state, under the SavePipeData key, appended to the newest entry of the
    /// object info list after the base data.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        var sb = SaveSerialization.GetNewSerializer();

        SaveSerialization.Append(ref sb, Enum<SavePipeData>.ToString(SavePipeData.pipeState), state);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, sb.ToString());
    }

    /// <summary>
    /// Replays Hacked and then Fired, locally and on other clients, the same sequence a late joiner
    /// gets. A saved fired pipe is then deactivated everywhere so it does not shake and blast again
    /// on load.
    /// </summary>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        SteamPipeState localState = Enum<SteamPipeState>.Parse(infoIO[Enum<SavePipeData>.ToString(SavePipeData.pipeState)]);

        if (localState == SteamPipeState.Hacked || localState == SteamPipeState.Fired)
        {
            ChangeSteamPipeState((int)SteamPipeState.Hacked);
            photonView.RPC("ChangeSteamPipeState", PhotonTargets.Others, (int)SteamPipeState.Hacked);
        }

        if (localState == SteamPipeState.Fired)
        {
            ChangeSteamPipeState((int)SteamPipeState.Fired);
            photonView.RPC("ChangeSteamPipeState", PhotonTargets.Others, (int)SteamPipeState.Fired);
            RPC_DeactivateSteamPipe();
            photonView.RPC("RPC_DeactivateSteamPipe", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Marks the pipe as spent without a blast: it ends the cycle, blocks the one-time fire and
    /// hides the valve.
    /// </summary>
    [RPC]
    private void RPC_DeactivateSteamPipe()
    {
        isFiring = false;
        hasBuildupFinished = true;
        valve.SetActive(false);
    }

#endregion Save / Load


#region ISpyTaggable

    /// <summary>
    /// Each hover and tag handler forwards to the helper only if it passes the helper's existence
    /// check.
    /// </summary>
    public void OnTagHoverStart(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverStart();
        }
    }

    public void OnTagHover(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHover();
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
            // Hands FireSteamPipe to the helper as the action to run when the tag request is
            // carried out.
            spyTagHelper.HandleOnTagged(FireSteamPipe, true, SpyTagHelper.TypeOfAction.Request);
        }
    }

    /// <summary>
    /// Only a hacked pipe can be tagged. The fired check comes first so a spent pipe reports that
    /// reason. The messages are keys handed back to the caller.
    /// </summary>
    public bool CanBeTagged(out string reportMessage)
    {
        bool isHacked = state == SteamPipeState.Hacked;
        bool isFired = state == SteamPipeState.Fired;

        reportMessage = null;

        if (isFired)
        {
            reportMessage = "Error_SpyTagSteamPipeFired";
            return false;
        }
        else if (!isHacked)
        {
            reportMessage = "Error_SpyTagSteamPipeNotHacked";
            return false;
        }

        return true;
    }

#endregion
}
