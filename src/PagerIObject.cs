/*
 * Throwable pager gadget. It can be picked up, shown on the tactical map, and triggered to beep
 * and report a suspicious noise to the AI. After spawning, the owning client settles it over about
 * four seconds, freezes its physics and shows its map marker on every client. While it is still
 * falling, the owner keeps missionCtrlElements_GO following it. Triggering plays a beep and a
 * two-second blue flash on the marker, and the master client always runs the noise report. Picking
 * it up turns it back into an inventory gadget and destroys its networked parent.
 */
using UnityEngine;
using System;
using System.Collections;
using EnumOptimization.Generics;


[RequireComponent(typeof(PhotonView))]
public class PagerIObject : PickableIObject, ISpyTaggable
{
    private AgentAnimationController agentAnimController;
    private AICoordinator aiCoordinator;

    public GameObject trigger;
    public GameObject tacticalMapMarker;

    private SpyTagHelper spyTagHelper;

    /// <summary>
    /// Set when the flash starts and never cleared in this class.
    /// </summary>
    public bool hasBeenTriggered = false;
    private PagerSoundEffects _pagerSoundEffects;

    /// <summary>
    /// reportingNoise, _startTime and _waitTime drive the marker flash in Update. pulsefrequency
    /// multiplies Time.time inside the sine.
    /// </summary>
    private bool reportingNoise = false;
    private float _startTime;
    private float startAfterSec = 3.0f;
    private float _waitTime = 2.0f;
    private float pulsefrequency = 9f;

    #region ISpyTaggable implementation

    void ISpyTaggable.OnTagHoverStart(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverStart();
        }
    }

    void ISpyTaggable.OnTagHover(Vector3 raycastHitPos)
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHover();
        }
    }

    void ISpyTaggable.OnTagHoverFinished()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            spyTagHelper.HandleOnTagHoverFinished();
        }
    }

    void ISpyTaggable.OnTagged()
    {
        if (SpyTagHelper.AssertHelperExists(spyTagHelper))
        {
            // Tagging is passed through the helper as a request action that calls
            // TriggerActionFromMC.
            spyTagHelper.HandleOnTagged(() => TriggerActionFromMC(), true, SpyTagHelper.TypeOfAction.Request);
        }
    }

    bool ISpyTaggable.CanBeTagged(out string reportMessage)
    {
        // The pager can always be tagged and gives no report message.
        reportMessage = null;
        return true;
    }

    #endregion


    public override bool HasBeenThrown
    {
        get
        {
            return base.HasBeenThrown;
        }
        set
        {
            // The tag is never changed back when the value is set to false.
            base.HasBeenThrown = value;

            // Change tag so the NPC triggers him automatically when walked into
            if (value == true)
            {
                tag = "Pager";
            }
        }
    }

    public PagerSoundEffects PagerSoundEffects
    {
        get
        {
            // The component is looked up on first use and cached. If it is absent, the field stays
            // null and the lookup repeats on each access.
            if (_pagerSoundEffects == null)
            {
                _pagerSoundEffects = gameObject.GetComponent<PagerSoundEffects>();
            }
            return _pagerSoundEffects;
        }
    }

    void Start()
    {
        InitializePickableObject();
        Initialize();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
        pickableType = PickableObjectType.Pager;
    }

    public void Initialize()
    {
        // Only the owner runs the settling coroutine. Other clients get the marker through the
        // RPC, and late joiners through SetRotationPositionOnConnected.
        if (photonView.isMine)
        {
            StartCoroutine(InitializePager());
        }
    }

    public IEnumerator InitializePager()
    {
        collider.enabled = true;
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        // Timeline: collider and upright rotation at once, trigger after 1 s, then after
        // startAfterSec (3 s) the marker, kinematic freeze and missionCtrlElements_GO placement,
        // about 4 s in total.
        yield return new WaitForSeconds(1f);

        trigger.SetActive(true);
        yield return new WaitForSeconds(startAfterSec);
        var Yoffset = new Vector3(0f, 0.2f, 0f);

        ActivateTacticalMapMarker();
        // Freezing the rigidbody ends the falling branch in Update, so missionCtrlElements_GO
        // stops following after this placement.
        transform.rigidbody.isKinematic = true;
        missionCtrlElements_GO.transform.position = transform.position;
        missionCtrlElements_GO.transform.rotation = Quaternion.Euler(0f, -135f, 0f);

        if (LootGlintParticles)
        {
            LootGlintParticles.Play();
        }

        photonView.RPC("ActivateTacticalMapMarker", PhotonTargets.Others);

        RaycastHit hit;
    }

    [RPC]
    private void ActivateTacticalMapMarker()
    {
        tacticalMapMarker.SetActive(true);
    }

    protected override void Awake()
    {
        base.Awake();

        // Handling of tag bookkeeping
        spyTagHelper = gameObject.AddComponent<SpyTagHelper>();
        // An empty highlightable array is passed to the helper as null.
        var highlightables = (spyTagHighlightableObjects.Length > 0) ? spyTagHighlightableObjects : null;
        spyTagHelper.InitHelper(this, controlMapIconScale, highlightables, true);
    }

    private void Update()
    {
        if (reportingNoise)
        {
            var elapsed = Time.time - _startTime;
            // The blue channel is |sin(9t)|, which repeats every π/9, about 0.35 s. A 2 s flash
            // therefore gives roughly six pulses before the color goes back to white.
            var osc = Math.Abs(Mathf.Sin(Time.time * pulsefrequency));
            tacticalMapMarker.GetComponent<UISprite>().color = new Color(0.0f, 0.0f, osc, 1.0f).gamma;

            if (elapsed > _waitTime)
            {
                // we have now stopped the flashing effect, reset color back to original value
                reportingNoise = false;
                tacticalMapMarker.GetComponent<UISprite>().color = Color.white;
            }

        }

        if (photonView.isMine)
        {
            // if still falling, keep ctrlpanel updated. 
            if (!transform.rigidbody.isKinematic)
            {
                missionCtrlElements_GO.transform.position = transform.position;
                missionCtrlElements_GO.transform.rotation = Quaternion.Euler(0f, -135f, 0f);
            }
            // The owner forces an upright rotation every frame, including after the freeze.
            transform.rotation = Quaternion.identity;
        }
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
        // A non-master client in multiplayer shows the beep and flash itself, then asks the master
        // to repeat them and report the noise. In single player, or on the master, the report runs
        // directly.
        if (GameInfo.IsMulti() == true && !PhotonNetwork.isMasterClient)
        {
            if (PagerSoundEffects != null)
                PagerSoundEffects.PlayPagerBeepSFX();
            StartFlashinEffect();
            photonView.RPC("ReportPagerNoise", PhotonTargets.MasterClient);
        }
        else
            ReportPagerNoise();
    }

    [RPC]
    void ReportPagerNoise()
    {

        if (PagerSoundEffects != null)
            PagerSoundEffects.PlayPagerBeepSFX();

        StartFlashinEffect();

        // Needs an object tagged AIManager that has an AICoordinator. The noise is reported at the
        // pager's position as Suspicious.
        var npcNoise = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
        npcNoise.ReportNoise(transform.position, 25.0f, NoiseType.Suspicious);
    }

    private void StartFlashinEffect()
    {
        hasBeenTriggered = true;
        reportingNoise = true;
        // Restarts the two-second flash window, even if a flash is already running.
        _startTime = Time.time;
    }


    public override void TriggerAction(bool isholding = false)
    {
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        PickUpPager();
    }

    private void PickUpPager()
    {
        // When there is no room for a gadget, the pickup is ignored and the pager stays.
        if (!Inventory.instance.CanPickupGadget())
        {
            return;
        }

        AgentAnimationController characterAnimations = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
        characterAnimations.PickUpItem(transform.position);

        RemovePromptMessage();
        FootprintAndPlayerMessage();
        // The pager's transform is passed along with the gadget type.
        Inventory.instance.AddOrSwapGadget(GadgetType.GadgetPager, transform);
        Inventory.instance.UpdateEquipmentHUD(GadgetType.GadgetPager, true);

        // must be at this point, especially for master client
        PhotonNetwork.Destroy(transform.parent.gameObject);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PagerPickUp);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }

    protected override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Only the master answers, and only to the joining player. It sends both transforms and
        // whether the map marker is shown.
        photonView.RPC("SetRotationPositionOnConnected", newPlayer, transform.position, transform.rotation, missionCtrlElements_GO.transform.position, missionCtrlElements_GO.transform.rotation, tacticalMapMarker.activeSelf);
    }

    [RPC]
    private void SetRotationPositionOnConnected(Vector3 pos, Quaternion rot, Vector3 posIcon, Quaternion rotIcon, bool activatedOnTacticalMap)
    {
        transform.position = pos;
        transform.rotation = rot;
        missionCtrlElements_GO.transform.position = posIcon;
        missionCtrlElements_GO.transform.rotation = rotIcon;
        if (activatedOnTacticalMap)
        {
            ActivateTacticalMapMarker();
        }
    }

    public override void EnableTrigger()
    {
        // Does nothing when no trigger object is assigned.
        if (trigger)
        {
            trigger.SetActive(true);
        }
    }
}
