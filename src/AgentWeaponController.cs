/*
 * Drives the local agent's hand weapon. Each frame, when the mission has started and this Photon
 * view is owned locally, it reads input for firing, aiming and reloading or choosing a magazine.
 * It also reacts to holster, drop and pickup requests. Many actions only start an animation, and
 * the animation later calls the public event methods (WeaponHolster, WeaponUnholster, DropGunEvent
 * and the magazine and slide events) that actually move the weapon or magazine. Slot 0 of the
 * inventory's magazine list holds the magazine of the weapon in hand, so whenever a weapon reaches
 * the hand, its magazine is written into slot 0 and takes over slot 0's UI slider. Weapon
 * references and placement are mirrored to other clients through RPCs, and the magazine indexes
 * and weapon data go into and come back from mission saves.
 */
using UnityEngine;
using System.Text;

public class AgentWeaponController : Photon.MonoBehaviour, ISaveMissionData
{
    /// <summary>
    /// Parameterless signatures for the four events below; subscribers are only notified and
    /// receive no data.
    /// </summary>
    public delegate void ChangeMagazineHandler();
    public delegate void FireEventHandler();
    public delegate void PickingUpHandler();
    public delegate void ReloadingHandler();

    #region Fields
    /// <summary>
    /// Minimum seconds between two accepted calls of the same animation event handler. For example,
    /// a second ReleaseMagazineEvent 1.5 s after the first is ignored, while one 2.0 s or more
    /// later goes through.
    /// </summary>
    private const float minCallInterval = 2f;
    /// <summary>
    /// Null while unarmed; isArmed is derived from it, and most handlers below return or skip work
    /// when it is null.
    /// </summary>
    public Weapon currentWeapon { get; private set; } // the weapon currently in use on the agent's hand
    public PlayerGadget currentGadget { get; private set; } // the current selected gadget
    public bool isArmed { get { return currentWeapon != null; } }
    /// <summary>
    /// When set, OnHolster follows the holster by starting the pickup animation toward the
    /// inventory's picked-up item, then clears the flag.
    /// </summary>
    public bool IsPickingupAfterHolster { get; set; }
    [HideInInspector]
    public bool isAiming; // when you're zooming and holding a weapon
    [HideInInspector]
    public bool IsReloading;
    private Transform agentCameraTransform;
    private CrossHair crossHair;
    private ZoomController zoomController;
    public event ReloadingHandler ReloadingEvent;
    public event PickingUpHandler PickingUpEvent;
    public event FireEventHandler FireEvent;
    public event ChangeMagazineHandler ChangeMagazineEvent;
    public SECTR_AudioCue soundWeaponUnholster;
    public SECTR_AudioCue soundWeaponHolster;
    private AgentAnimationController animationController;
    private PlayerHealth playerHealth;
    private Inventory inventory;
    private Joints joints;
    private AICoordinator aiCoordinator;
    private AgentInit agentInit;
    /// <summary>
    /// Set together with selectedMagazineIndex by SwitchCurrentMagazine; PickupWeapon and
    /// ReleaseWeapon use it to find the HUD slider to show or hide.
    /// </summary>
    public int currentMagazineIndex = 0; // the current index of the magazine in the All Magazines
    // A way to decouple the status of the current magazine from the current magazine itself, because we need a way to display the status of the current magazine without actually using it in the game.
    public int selectedMagazineIndex = 0;
    /// <summary>
    /// True once the player cycles magazines by hand during the current reload hold. On release it
    /// decides whether the automatic pick or the hand-picked index is loaded, and it is then reset.
    /// </summary>
    private bool customSelection = false;
    /// <summary>
    /// Makes GetNextMagazine run once per reload hold instead of every frame; cleared when the
    /// reload button is released.
    /// </summary>
    private bool alreadyCalculatedNextMagazine;
    /// <summary>
    /// Whether the automatic search found a better magazine; cleared when a release without manual
    /// selection loads that pick.
    /// </summary>
    private bool switchNewMagazine = false;
    /// <summary>
    /// Index found by the last automatic search; highlighted while no manual choice is made, and
    /// written into saves.
    /// </summary>
    public int finalIndex;
    /// <summary>
    /// Set to the last instance that ran Awake; ChamberedbulletRemoved is reset through it.
    /// </summary>
    public static AgentWeaponController instance;
    #endregion

    #region Drop Gun
    /// <summary>
    /// Stored by DropCurrentWeapon so DropGunEvent, fired later by the animation, can pass the same
    /// pose on to ReleaseWeapon.
    /// </summary>
    private Vector3 dropPosition;
    /// <summary>
    /// Read by ReleaseWeapon on the master client: true places the released weapon at the stored
    /// pose, false lets it fall to the ground.
    /// </summary>
    private bool switchWeapon = false;
    private Quaternion dropRotation;
    #endregion
    
    #region Unload Current Ammunition

    /// <summary>
    /// Set when the drop button is pressed while reload is held, which ejects the chambered round.
    /// While it is set, magazine selection is skipped, and the next reload release only clears it
    /// and the reload flag.
    /// </summary>
    public bool ChamberedbulletRemoved = false;

    #endregion
    
    #region Methods

    /// <summary>
    /// Time.time of the last accepted call of each animation event, compared against
    /// minCallInterval; all three start at 0.
    /// </summary>
    private float releaseMagazineEventTime;
    private float magazineInsertEventTime;
    private float slideActionEventTime;
    public AgentWeaponController(PlayerGadget currentGadget)
    {
        this.currentGadget = currentGadget;
    }

    /// <summary>
    /// Caches the sibling components and registers this as the static instance. It runs before
    /// Start, so the handlers subscribed there find the components set.
    /// </summary>
    private void Awake()
    {
        instance = this;
        joints = GetComponent<Joints>();
        playerHealth = GetComponent<PlayerHealth>();
        animationController = GetComponent<AgentAnimationController>();
        inventory = GetComponent<Inventory>();
        agentInit = GetComponent<AgentInit>();
    }

    /// <summary>
    /// The drop button has two handlers, in this order. DropButtonPressed_Event returns early while
    /// reload is held, and RemoveChamberedBullet acts only while reload is held, so one press does
    /// only one of the two things.
    /// </summary>
    private void Start()
    {
        PlayerControls.instance.DropWeaponButtonEvent += DropButtonPressed_Event;
        PlayerControls.instance.DropWeaponButtonEvent += RemoveChamberedBullet;
        PlayerControls.instance.HolsterUnholsterEvent += HandleHolsteringControls;
    }

    /// <summary>
    /// Only on the Agent role does this look up the agent camera, crosshair, zoom controller and AI
    /// coordinator. Firing, aiming and holstering use these, so Init has to run before those paths
    /// are reached.
    /// </summary>
    public void Init()
    {
        if (GameInfo.gameRole == GameRole.Agent)
        {
            agentCameraTransform = GameObject.FindGameObjectWithTag("AgentCamera").transform;
            crossHair = agentCameraTransform.GetComponent<CrossHair>();
            zoomController = agentCameraTransform.GetComponent<ZoomController>();
            aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
        }
    }

    /// <summary>
    /// Skips all input while chat is open. The three handlers run only once the mission has
    /// started, on the owning client, outside dialog, and while no gadget throw is being aimed.
    /// </summary>
    private void Update()
    {
        if (GameInfo.IsChatOpened){
            return;            
        }

        if (MissionFlowManager.gameHasStarted && photonView.isMine && ConversationHandler.instance.ConversationState != ConversationStates.Dialog && !GadgetController.instance.aimingThrow)
        {
            HandleFiringControls();
            HandleAimingControls();
            HandleReloadingControls();
        }
    }

    private void AttemptFire()
    {
        // The ray starts at the agent camera and runs along its view, so both the shot and the
        // friendly check follow the crosshair.
        Ray ray = new Ray(agentCameraTransform.position, agentCameraTransform.forward);
        // These two ammo warnings are posted independently of the decision below; whether a shot
        // goes off depends only on the next condition.
        if (!Inventory.instance.HasAmmoForWeaponType(currentWeapon.weaponType))
        {
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_NoAmmoForCurrentWeapon");
        }
        else if (!currentWeapon.HasAmmoToFire())
        {
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantShootWithNoAmmo");
        }
        // A shot needs all of these: the weapon allows firing, aiming is active, no reload is
        // running, and the animator is in an aiming state. Because && short-circuits, the friendly
        // check runs last and only when the rest pass, and it posts its own message.
        if (currentWeapon.CanFire() && isAiming && !IsReloading && animationController.InAimingState()
            && !IsPlayerAimingAtFriendly(ray)
            )
        {
            // Counts the shot in analytics by chambered ammo type; None and any type not listed
            // are not counted.
            switch (currentWeapon.chamberedRound)
            {
                case AmmunitionType.Ball:
                    Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ShotsFiredBall);
                    break;
                
                case AmmunitionType.AP:
                    Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ShotsFiredAP);
                    break;
                
                case AmmunitionType.Airfoil:
                    Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ShotsFiredAirfoil);
                    break;
                
                case AmmunitionType.Salvo:
                    Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ShotsFiredSalvo);
                    break;

                case AmmunitionType.Uranium:
                    Analytics.ClandestineAnalytics.IncrementParameter(Analytics.AnalyticsParameter.ShotsFiredUranium);
                    break;
            }

            // Achievement Safety First
            if (currentWeapon.chamberedRound != AmmunitionType.None && currentWeapon.chamberedRound != currentWeapon.currentMagazine.ammoType)
            {
                // Unlocked when the chambered round differs from the loaded magazine's ammo type,
                // for example an AP round chambered while a Ball magazine is loaded.
                GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.SafetyFirst);
            }

            // Forensic evidence is recorded with the chambered type before Fire consumes it. Fire
            // gets the crosshair's current spread and this agent's transform.
            FootprintManager.instance.ForensicEvidenceLeft(currentWeapon.chamberedRound);
            currentWeapon.Fire(ray, crossHair.spread, this.transform);
            animationController.Shoot();
            crossHair.OnFire();
            // FireEvent subscribers hear only about shots that actually went off.
            if (FireEvent != null)
            {
                FireEvent();
            }
        }
    }

    /// <summary>
    /// Casts up to 100 units against the HitBox layer only. A shot is blocked only if the root of
    /// the hit object carries AIKnowledge with a Friendly civilian type. A miss, a root without
    /// AIKnowledge or any other civilian type returns false.
    /// </summary>
    private bool IsPlayerAimingAtFriendly(Ray ray)
    {
        int hitBoxMask = MiscUtils.MakeLayerMask("HitBox");
        RaycastHit hitBoxHit;
        if (Physics.Raycast(ray, out hitBoxHit, 100, hitBoxMask))
        {
            Transform target = hitBoxHit.transform.root;
            AIKnowledge civilianKnowledge = target.GetComponent<AIKnowledge>();
            if (null == civilianKnowledge)
                return false;
            if (civilianKnowledge.civType != AICivilianType.Friendly)
                return false;
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantShootFriendly");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Automatic weapons try to fire on every frame the button is held, while others fire only on
    /// the frame it goes down, so a held trigger gives one shot. An unconscious or unarmed agent
    /// skips this.
    /// </summary>
    private void HandleFiringControls()
    {
        if (!playerHealth.IsConscious())
        {
            return;
        }
        
        if (this.currentWeapon == null)
        {
            return;
        }

        if (currentWeapon.Automatic)
        {
            if (LAInput.GetButton(Controls.Spy.ShootTakedownForcelock))
            {
                AttemptFire();
            }
        }
        else
        {
            if (LAInput.GetButtonDown(Controls.Spy.ShootTakedownForcelock))
            {
                AttemptFire();
            }
        }
    }

    /// <summary>
    /// isAiming is recomputed every frame. It is true only while a weapon is held, the agent is
    /// conscious, the aim button is down, the zoom controller reports zooming, and no reload,
    /// unholster or holster animation is playing. AttemptFire requires isAiming, so this also gates
    /// firing.
    /// </summary>
    private void HandleAimingControls()
    {
        if (currentWeapon != null && playerHealth.IsConscious() && LAInput.GetButton(Controls.Spy.AimZoom) && zoomController.isZooming && !animationController.InReloadState() && !animationController.InUnholsterState() && !animationController.InHolterState())
        {
            isAiming = true;
        }
        else
        {
            isAiming = false;
        }
    }

    /// <summary>
    /// While reload is held, a magazine is chosen and highlighted, and the next and previous keys
    /// cycle through magazines. Releasing the button commits the choice through
    /// SwitchCurrentMagazine and starts the reload animation. The whole block is skipped while the
    /// HUD or chat is open or during the listed animation states, so a release in those moments is
    /// not acted on.
    /// </summary>
    private void HandleReloadingControls()
    {
        if (this.currentWeapon != null && !PlayerControls.instance.IsHUDVisible() && !GameInfo.IsChatOpened
            && !animationController.InDropGunState() && !animationController.InClimbState() && !animationController.InReloadState() && !animationController.InTakedownState()
            && !animationController.InActivateRadioGadgetArmedState() && !animationController.InUnholsterState() && !animationController.InHolterState())
        {
            // Selection runs only while reload is held and no chambered round has been ejected
            // during this hold.
            if ( PlayerControls.instance.IsReloadPressed && !ChamberedbulletRemoved )
            {
                // GetNextMagazine runs once per hold. If it found a better magazine, that index
                // becomes the selection. Otherwise the message says either that no spare of this
                // weapon type has rounds, or that the player must choose one by hand.
                if (!alreadyCalculatedNextMagazine)
                {
                    alreadyCalculatedNextMagazine = true;
                    bool magazineFound = GetNextMagazine(out switchNewMagazine, out finalIndex);
                    if (switchNewMagazine)
                    {
                        selectedMagazineIndex = finalIndex;
                    }
                    else if (!magazineFound)
                    {
                        AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_NoAmmoForCurrentWeapon");
                    }
                    else
                    {
                        AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_SelectManuallyAnotherMagazine");
                    }
                }

                // Highlights the automatic pick until the player cycles by hand, and the
                // hand-picked index after that.
                HighlightSelectedMagazine(customSelection);

                // Caps the search loops when no magazine fits: after 101 extra steps the loop logs
                // an error and stops at its current index.
                int remainingIterations = 100;
                // Steps forward with wrap-around. For example, with 4 magazines and selection 3,
                // the index becomes (3+1)%4 = 0, then skips any magazine of another weapon type.
                // The new index is kept only if AreTheRestMagazinesEmpty returns false.
                if (LAInput.GetKeyDown(Controls.Spy.NextMagazine))
                {
                    int index = selectedMagazineIndex;
                    index++;
                    index = index % inventory.AllMagazines.Count;
                    bool restMagazinesEmpty = Inventory.instance.AreTheRestMagazinesEmpty();

                    while (!DoesMagazineFitWeapon(index))
                    {
                        index++;
                        index = index % inventory.AllMagazines.Count;
                        remainingIterations--;
                        if (remainingIterations < 0)
                        {
                            Debug.LogError("ERROR while getting the next available magazine");
                            break;
                        }
                        MiscUtils.RegisterWhileLoop(this);
                    }

                    customSelection = true;
                    if (!restMagazinesEmpty)
                    {
                        AgentHUDManager.instance.PlaySoundSelectionMagazine();
                        selectedMagazineIndex = index;
                    }
                }
                else if (LAInput.GetKeyDown(Controls.Spy.PreviousMagazine))
                {
                    // C# % keeps the sign of the dividend, so -1 % 4 is -1, and the check below
                    // adds the count to wrap it to 3. Here the search loop itself runs only when
                    // the other magazines are not all empty.
                    int index = selectedMagazineIndex;
                    index--;
                    index = index % inventory.AllMagazines.Count;
                    if (index < 0)
                    {
                        index = inventory.AllMagazines.Count + index;
                    }
                    bool restMagazinesEmpty = Inventory.instance.AreTheRestMagazinesEmpty();

                    if (!restMagazinesEmpty)
                    {
                        while (!DoesMagazineFitWeapon(index))
                        {
                            index--;
                            index = index % inventory.AllMagazines.Count;
                            if (index < 0)
                            {
                                index = inventory.AllMagazines.Count + index;
                            }
                            remainingIterations--;
                            if (remainingIterations < 0)
                            {
                                Debug.LogError("ERROR while getting the next available magazine");
                                break;
                            }
                            MiscUtils.RegisterWhileLoop(this);
                        }
                    }

                    customSelection = true;
                    if (!restMagazinesEmpty)
                    {
                        AgentHUDManager.instance.PlaySoundSelectionMagazine();
                        selectedMagazineIndex = index;
                    }
                }
            }

            // On release, if the chambered round was ejected during this hold, only that flag and
            // the reload-pressed flag are cleared; no magazine change happens.
            if (LAInput.GetButtonUp(Controls.Spy.Reload))
            {
                if (ChamberedbulletRemoved)
                {
                    PlayerControls.instance.IsReloadPressed = false;
                    AgentWeaponController.instance.ChamberedbulletRemoved = false;
                }
                else
                {
                    // switch magazines is how you cancel a manual reload
                    alreadyCalculatedNextMagazine = false;
                    StopHighlightSelectedMagazine();
                    // Without manual selection, the automatic pick is loaded only if the search
                    // set switchNewMagazine. With manual selection, any index except 0 (the
                    // magazine already in the weapon) is loaded.
                    if (!customSelection)
                    {
                        if (switchNewMagazine == true)
                        {
                            switchNewMagazine = false;
                            SwitchCurrentMagazine(selectedMagazineIndex);
                            PlayReloadingAnimation();
                        }
                    }
                    else if (selectedMagazineIndex != 0)
                    {
                        SwitchCurrentMagazine(selectedMagazineIndex);
                        PlayReloadingAnimation();
                    }
                    customSelection = false;
                }
            }
        }
    }

    /// <summary>
    /// Makes three passes over the magazine list, always skipping slot 0, which is the magazine in
    /// the weapon. The first pass decides the return value: whether any spare of this weapon type
    /// still has rounds. The second checks whether such a spare also has the current ammo type. The
    /// third picks the fullest spare, preferring the current ammo type when one exists, and reports
    /// it through the out parameters.
    /// </summary>
    private bool GetNextMagazine(out bool otherSwitchNewMagazine,out int otherFinalIndex)
    {
        bool magazineFound = false;
        for (int index = 0; index < inventory.AllMagazines.Count; index++)
        {
            if (index != 0)
            {
                if (currentWeapon.weaponType == inventory.AllMagazines[index].weaponType
                    && inventory.AllMagazines[index].currentBulletCount > 0)
                {
                    magazineFound = true;
                    break;
                }
            }
        }

        bool magazineWithSameAmmunitionFound = false;
        for (int index = 0; index < inventory.AllMagazines.Count; index++)
        {
            if (index != 0)
            {
                if (currentWeapon.currentMagazine.ammoType == inventory.AllMagazines[index].ammoType
                    && currentWeapon.weaponType == inventory.AllMagazines[index].weaponType
                    && inventory.AllMagazines[index].currentBulletCount > 0)
                {
                    magazineWithSameAmmunitionFound = true;
                    break;
                }
            }
        }

        // The baseline is the loaded magazine's count. A spare of the same ammo type must be at
        // least as full, for example loaded 5 with same-type spares of 5 at index 1 and 8 at index
        // 2: index 1 ties and is taken, then index 2 replaces it, giving final index 2.
        int bestCount = currentWeapon.currentMagazine.currentBulletCount;
        otherSwitchNewMagazine = false;
        otherFinalIndex = 0;
        // Get the best magazine
        for (int index = 0; index < inventory.AllMagazines.Count; index++)
        {
            if (magazineWithSameAmmunitionFound)
            {
                if (inventory.AllMagazines[index].currentBulletCount > 0
                    && index != 0
                    && inventory.AllMagazines[index].currentBulletCount >= bestCount
                    && inventory.AllMagazines[index].ammoType == currentWeapon.currentMagazine.ammoType
                    && currentWeapon.weaponType == inventory.AllMagazines[index].weaponType)
                {
                    bestCount = inventory.AllMagazines[index].currentBulletCount;
                    otherSwitchNewMagazine = true;
                    otherFinalIndex = index;
                }
            }
            else
            {
                // With no same-type spare, a tie is not enough. A spare of another type holding 5
                // rounds against a loaded 5 leaves the switch flag false while the return value is
                // true, so the caller posts the select-manually message.
                if (inventory.AllMagazines[index].currentBulletCount > 0
                    && index != 0
                    && inventory.AllMagazines[index].currentBulletCount > bestCount
                    && currentWeapon.weaponType == inventory.AllMagazines[index].weaponType)
                {
                    bestCount = inventory.AllMagazines[index].currentBulletCount;
                    otherSwitchNewMagazine = true;
                    otherFinalIndex = index;
                }
            }
        }

        return magazineFound;
    }

    /// <summary>
    /// Notifies listeners before marking the reload as started; IsReloading stays true until
    /// SlideActionEvent clears it.
    /// </summary>
    private void PlayReloadingAnimation()
    {
        if (ReloadingEvent != null)
        {
            ReloadingEvent();
        }
        IsReloading = true;
        animationController.StartReload();
    }

    /// <summary>
    /// Runs from the holster input event rather than from Update, so it repeats the mission,
    /// ownership and role checks itself. It also refuses during lock picking and the listed
    /// animation states.
    /// </summary>
    private void HandleHolsteringControls()
    {
        if (MissionFlowManager.gameHasStarted && photonView.isMine && GameInfo.gameRole == GameRole.Agent && ConversationHandler.instance.ConversationState != ConversationStates.Dialog && !GadgetController.instance.aimingThrow && !LockPickingHUD.instance.IsVisible
            && !animationController.InDropGunState() && !animationController.InClimbState() && !animationController.InReloadState() && !animationController.InTakedownState()
            && !animationController.InActivateRadioGadgetArmedState() && !animationController.InUnholsterState() && !animationController.InHolterState())
        {
            // Passes when the hand is empty, the held weapon is concealable, or the agent is not
            // in low profile. Then: a weapon in hand and one in the holster are swapped; with
            // neither, an error is posted; with only a holstered one, it is unholstered; with only
            // the one in hand, it is holstered unless the AI is making an arrest.
            if (currentWeapon == null || currentWeapon.concealable || !agentInit.IsLowProfile())
            {
                if (currentWeapon != null && inventory.holster != null)//Switch Weapons
                {
                    animationController.StartSwitchWeapons();
                }
                else if (currentWeapon == null && inventory.holster == null)
                {
                    AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_NoWeaponToUnholster");
                }
                else if (currentWeapon == null && inventory.holster != null) //Unholster
                {
                    animationController.StartUnholster();
                }
                else if (inventory.holster == null) //Holster
                {
                    if(!aiCoordinator.IsAIArresting())
                    {
                        animationController.StartHolster();
                    }
                    else
                    {
                        AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantHolsterArrest");
                    }
                }
            }
            else
            {
                Debug.Log("Can't conceal this weapon in low profile");
            }
        }
    }

    /// <summary>
    /// While reload is held, the drop button ejects the chambered round instead (see
    /// RemoveChamberedBullet), so dropping is skipped. A plain drop passes false with a zero pose:
    /// the animation plays, and the weapon falls when DropGunEvent fires.
    /// </summary>
    private void DropButtonPressed_Event()
    {
        if (PlayerControls.instance.IsReloadPressed)
        {
            return;
        }

        if (MissionFlowManager.gameHasStarted && photonView.isMine && ConversationHandler.instance.ConversationState != ConversationStates.Dialog && !GadgetController.instance.aimingThrow
            && !animationController.InDropGunState() && !animationController.InClimbState() && !animationController.InReloadState() && !animationController.InTakedownState()
            && !animationController.InActivateRadioGadgetArmedState() && !animationController.InUnholsterState() && !animationController.InHolterState() && currentWeapon != null)
        {
            DropCurrentWeapon(false, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// Starts both animations directly, without the checks, ReloadingEvent or IsReloading update
    /// that PlayReloadingAnimation adds.
    /// </summary>
    public void StartUnholsteringAndReloadingAnimations()
    {
        animationController.StartUnholster();
        animationController.StartReload();
    }
    
    /// <summary>
    /// Public entry to PlayReloadingAnimation, so listeners and IsReloading update as they do for a
    /// reload started from input.
    /// </summary>
    public void StartReloadingAnimation()
    {
        PlayReloadingAnimation();
    }

    /// <summary>
    /// Does nothing with an empty hand. Otherwise it plays the holster sound, closes an open slide,
    /// stops aiming, gives the weapon to the inventory and clears the hand. A pickup waiting on the
    /// holster starts afterwards.
    /// </summary>
    public void OnHolster()
    {
        if (currentWeapon != null)
        {
            JallaTec.Factory.New(soundWeaponHolster, transform.position, null).SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay();
            if (currentWeapon.SlideOpen)
            {
                currentWeapon.ReleaseSlide();
            }
            isAiming = false;
            inventory.HolsterWeapon(currentWeapon.gameObject);
            currentWeapon = null;
            if (IsPickingupAfterHolster)
            {
                IsPickingupAfterHolster = false;
                animationController.PickUpItem(inventory.PickedUpItem.transform.position);
            }
        }
    }

    /// <summary>
    /// Does nothing if a weapon is already in hand. On the Agent role, the unholstered weapon's
    /// magazine takes slot 0, a round is chambered if needed, and the equipment dock is refreshed.
    /// </summary>
    public void OnUnholster()
    {
        if (currentWeapon == null)
        {
            PutWeaponOnHand();

            if (GameInfo.gameRole == GameRole.Agent)
            {
                if (currentWeapon != null)
                {
                    // The slider is copied before slot 0 is overwritten, so the HUD bar that slot
                    // 0 drove now follows the new magazine.
                    currentWeapon.currentMagazine.magazineUISlider = Inventory.instance.allMagazines[0].magazineUISlider;
                    Inventory.instance.allMagazines[0] = currentWeapon.currentMagazine;
                }
                else
                {
                    Debug.LogError("currentWeapon is null");
                }

                UpdateChamberRound();

                // Update equipment dock (magazines, belt, inventory, etc)
                AgentHUDManager.instance.UpdateEquipmentDock();
            }
        }
    }

    /// <summary>
    /// Takes the sidearm from the inventory and parents it to the right-hand joint. Rotation is set
    /// before position, so the grip offset is read in the new orientation. For example, with the
    /// hand at (0,1,0) and the grip 0.1 above the weapon origin, the origin goes to (0,0.9,0) and
    /// the grip lands on the hand.
    /// </summary>
    public void PutWeaponOnHand()
    {
        JallaTec.Factory.NewWithHighestPriority(soundWeaponHolster, transform.position, null).SetAudioBus(AudioBusManager.GetLevelSFXBus()).InstantiateAndPlay();
        currentWeapon = inventory.UnholsterSidearm();
        Transform handAttachmentJoint = currentWeapon.GetComponent<Weapon>().handAttachmentJoint;

        currentWeapon.transform.parent = joints.rightHand;
        currentWeapon.transform.rotation = joints.rightHand.rotation;
        currentWeapon.transform.position = joints.rightHand.position - (handAttachmentJoint.position - currentWeapon.transform.position);
    }

    /// <summary>
    /// With an empty chamber, a round is chambered only if the magazine has rounds. With a round
    /// already chambered, the HUD is only told its type. Does nothing when unarmed.
    /// </summary>
    public void UpdateChamberRound()
    {
        if (currentWeapon != null)
        {
            if (currentWeapon.chamberedRound == AmmunitionType.None)
            {
                if (currentWeapon.currentMagazine.currentBulletCount > 0)
                {
                    currentWeapon.ChamberRound();
                }
            }
            else
            {
                AgentHUDManager.instance.ChangeChamberedRound(currentWeapon.chamberedRound);
            }            
        }
    }

    /// <summary>
    /// Other clients look up the weapon by its Photon view ID, so their currentWeapon points at the
    /// same networked object.
    /// </summary>
    [RPC]
    void ReferenceWeaponOnClient(int viewID)
    {
        currentWeapon = PhotonView.Find(viewID).GetComponent<Weapon>();
    }
    /// <summary>
    /// A weapon already in hand is handled first. It is dropped at the picked-up gun's pose when
    /// the holster is full, or when it cannot be concealed in low profile (&amp;&amp; binds tighter
    /// than ||); otherwise it is holstered. The new gun then becomes current, is announced to other
    /// clients and is placed in the hand.
    /// </summary>
    public void PickupWeapon(GameObject gunObject)
    {
        if (currentWeapon != null)
        {
            if (inventory.holster != null || agentInit.IsLowProfile() && !currentWeapon.concealable)
            {
                isAiming = false;
                DropCurrentWeapon(true, gunObject.transform.position, gunObject.transform.rotation);
            }
            else
            {
                OnHolster();
            }               
        }

        currentWeapon = gunObject.GetComponent<Weapon>();
        photonView.RPC("ReferenceWeaponOnClient", PhotonTargets.Others, currentWeapon.photonView.viewID);
        
        PositionWeaponInHand();
        // the amount of magazines at the start of the level should be 1. Found a bug where more than 1 magazine is created meaning two sliders are filled.
        if (Inventory.instance.AllMagazines.Count == 0)
        {
            // Creates a Ball magazine bound to the HUD's current-loaded slider when the list is
            // empty, so slot 0 exists before it is read below.
            currentWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, currentWeapon.weaponType, AgentHUDManager.instance.sliderCurrentLoaded.gameObject);
            currentWeapon.currentMagazine.magazineUISlider = AgentHUDManager.instance.sliderCurrentLoaded.gameObject;
            Inventory.instance.AllMagazines.Add(currentWeapon.currentMagazine);
        }        
        // The slider at currentMagazineIndex is shown below, and it is also used for a new Ball
        // magazine if the gun carries none.
        GameObject gameObj = Inventory.instance.AllMagazines[currentMagazineIndex].GetUISlider().gameObject;

        if (currentWeapon.currentMagazine == null)
        {
            currentWeapon.currentMagazine = new Magazine(AmmunitionType.Ball, currentWeapon.weaponType, gameObj);
        }

        // The gun stops being interactive as a pickup, and its magazine takes slot 0 and its
        // slider, as in OnUnholster.
        currentWeapon.MakeNonInteractive();
        NGUITools.SetActive(gameObj, true);
        currentWeapon.currentMagazine.magazineUISlider = Inventory.instance.AllMagazines[0].magazineUISlider;
        Inventory.instance.AllMagazines[0] = currentWeapon.currentMagazine;
        
        UpdateChamberRound();

        // The pickup is reported to the AI as a visible player-shoot event.
        aiCoordinator.ReportVisualEvent(VisualEventContext.PlayerShoot, this.gameObject);
        
        animationController.PickUpWeapon();
        
        if (PickingUpEvent != null)
        {
            PickingUpEvent();
        }
        // In the tutorial, a pickup with only the loaded magazine adds three Ball spares bound to
        // the HUD's three spare sliders, making the list four long. Exceptions are logged rather
        // than passed to the caller.
        try
        {
            if (GameInfo.IsTutorial() && Inventory.instance.AllMagazines.Count == 1)
            {
                NGUITools.SetActive(AgentHUDManager.instance.sliderMag01.gameObject, true);
                NGUITools.SetActive(AgentHUDManager.instance.sliderMag02.gameObject, true);
                NGUITools.SetActive(AgentHUDManager.instance.sliderMag03.gameObject, true);

                Inventory.instance.SpareMagazines.Add(new Magazine(AmmunitionType.Ball, currentWeapon.currentMagazine.weaponType, AgentHUDManager.instance.sliderMag01.gameObject));
                Inventory.instance.SpareMagazines.Add(new Magazine(AmmunitionType.Ball, currentWeapon.currentMagazine.weaponType, AgentHUDManager.instance.sliderMag02.gameObject));
                Inventory.instance.SpareMagazines.Add(new Magazine(AmmunitionType.Ball, currentWeapon.currentMagazine.weaponType, AgentHUDManager.instance.sliderMag03.gameObject));

                Inventory.instance.AllMagazines.Add(Inventory.instance.SpareMagazines[0]);
                Inventory.instance.AllMagazines.Add(Inventory.instance.SpareMagazines[1]);
                Inventory.instance.AllMagazines.Add(Inventory.instance.SpareMagazines[2]);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Also an RPC. The owner places the weapon and, in multiplayer, asks other clients to run the
    /// same placement on their copy; this relies on ReferenceWeaponOnClient having set
    /// currentWeapon there. Other clients do not forward it again, because the view is not theirs.
    /// </summary>
    [RPC]
    private void PositionWeaponInHand() 
    {
        Transform handAttachmentJoint = currentWeapon.handAttachmentJoint;

        currentWeapon.transform.parent = joints.rightHand;
        currentWeapon.transform.rotation = joints.rightHand.rotation;
        currentWeapon.transform.position = joints.rightHand.position - (handAttachmentJoint.position - currentWeapon.transform.position);
        if (photonView.isMine && GameInfo.IsMulti())
        {
            photonView.RPC("PositionWeaponInHand", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Points both the loaded and the selected index at the new magazine. The HUD update and
    /// ChangeMagazineEvent run only on the owner.
    /// </summary>
    public void SwitchCurrentMagazine(int index)
    {
        currentMagazineIndex = index;
        selectedMagazineIndex = index;
        if (photonView.isMine)
        {
            AgentHUDManager.instance.ChangeMagazine();
            if (ChangeMagazineEvent != null)
            {
                ChangeMagazineEvent();
            }
        }
    }

    /// <summary>
    /// Without manual selection, highlights the automatic pick only when one was found; with manual
    /// selection, highlights the selected index. Runs on the owner only.
    /// </summary>
    private void HighlightSelectedMagazine(bool otherCustomSelection)
    {
        if (otherCustomSelection == false)
        {
            if (switchNewMagazine == true && photonView.isMine)
            {
                AgentHUDManager.instance.HighlightMagazine(finalIndex);
                
            }
        }
        else
        {
            if (photonView.isMine)
            {
                AgentHUDManager.instance.HighlightMagazine(selectedMagazineIndex);
            }            
        }
    }

    /// <summary>
    /// Clears the highlight on selectedMagazineIndex, which in the automatic case was set equal to
    /// finalIndex when a pick was found.
    /// </summary>
    private void StopHighlightSelectedMagazine()
    {
        if (photonView.isMine)
        {
            AgentHUDManager.instance.StopHighlightMagazine(selectedMagazineIndex);
        }
    }

    /// <summary>
    /// Swaps the hand and holster weapons through the inventory and grips the new one the same way
    /// PutWeaponOnHand does. Slot 0, the chamber and the HUD are updated only on the master client.
    /// </summary>
    public void OnSwitchWeapons()
    {
        currentWeapon = inventory.SwitchWeapons(currentWeapon);
        Transform handAttachmentJoint = currentWeapon.GetComponent<Weapon>().handAttachmentJoint;

        currentWeapon.transform.parent = joints.rightHand;
        currentWeapon.transform.rotation = joints.rightHand.rotation;
        currentWeapon.transform.position = joints.rightHand.position - (handAttachmentJoint.position - currentWeapon.transform.position);

        if (PhotonNetwork.isMasterClient)
        {
            currentWeapon.currentMagazine.magazineUISlider = Inventory.instance.AllMagazines[0].magazineUISlider;
            Inventory.instance.AllMagazines[0] = currentWeapon.currentMagazine;

            UpdateChamberRound();

            // Update equipment dock (magazines, belt, inventory, etc)
            AgentHUDManager.instance.UpdateEquipmentDock();
        }
    }

    /// <summary>
    /// Stores the switch flag and pose for ReleaseWeapon. For a switch, the release happens at once
    /// and, in co-op on the Agent role, is also sent to other clients. A plain drop only starts the
    /// animation, and DropGunEvent performs the release later.
    /// </summary>
    public void DropCurrentWeapon(bool otherSwitchWeapon, Vector3 switchedWeaponPosition, Quaternion switchedWeaponRotation)
    {
        if (currentWeapon == null)
        {
            return;
        }

        switchWeapon = otherSwitchWeapon;
        dropPosition = switchedWeaponPosition;
        dropRotation = switchedWeaponRotation;
        
        
        if (otherSwitchWeapon == true)
        {
            ReleaseWeapon(dropPosition, dropRotation); 
            if (GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.Agent)
            {
                photonView.RPC("ReleaseWeapon", PhotonTargets.Others, dropPosition, dropRotation);
            }           
        }
        else
        {
            animationController.DropWeapon();    
        }
    }

    public void DropGunEvent()
    {
        // The drop gun event is triggered by the animation. The animation sometimes changes the state of the weapon even if is node owned by the player.
        if (!photonView.isMine)
        {
            return;
        }

        // Sends the release to others in co-op in the same way as the immediate switch path does.
        ReleaseWeapon(dropPosition, dropRotation);
        
        if (GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.Agent)
        {
            photonView.RPC("ReleaseWeapon", PhotonTargets.Others, dropPosition, dropRotation);
        }        
    }

    /// <summary>
    /// On the master client, unparents the weapon, then either drops it to the ground or places it
    /// at the given pose, clears the hand, and refreshes slot 0 and the HUD. Other peers only
    /// unparent their copy and move it to the given pose.
    /// </summary>
    [RPC]
    void ReleaseWeapon(Vector3 otherDropPosition, Quaternion otherDropRotation)
    {
        if (PhotonNetwork.isMasterClient)
        {
            currentWeapon.transform.parent = null;
            if (switchWeapon == false)
            {
                RaycastHit Hit;
                Vector3 whereToDrop = currentWeapon.transform.position;
                // Only the Default layer counts as ground. If the downward ray hits nothing, no
                // drop animation starts and the weapon stays where it was unparented.
                int mask = 1 << LayerMask.NameToLayer("Default");
                // Shift the raycast origin forward so the drop does not cast sideways for long weapons.
                if (Physics.Raycast((whereToDrop + transform.forward), -Vector3.up, out Hit, Mathf.Infinity, mask) == true)
                {
                    Vector3 dist = Hit.point;
                    currentWeapon.DropDownAnimation(dist);                    
                }
            }
            else
            {
                currentWeapon.transform.position = otherDropPosition;
                currentWeapon.transform.rotation = otherDropRotation;
                // Placed at the stored pose and made interactive again so it can be picked up.
                currentWeapon.MakeInteractive();                
            }

            currentWeapon = null;
            
            // With a holstered weapon, unholstering starts and its magazine takes slot 0.
            // Otherwise, the slider of the loaded magazine is hidden and the magazine UI is
            // refreshed.
            if (inventory.holster != null)
            {
                animationController.StartUnholster();
                inventory.holster.GetComponent<Weapon>().currentMagazine.magazineUISlider = Inventory.instance.AllMagazines[0].magazineUISlider;
                Inventory.instance.AllMagazines[0] = inventory.holster.GetComponent<Weapon>().currentMagazine;
                
                AgentHUDManager.instance.UpdateEquipmentDock();
            }
            else
            {
                if (inventory.holster == null && currentWeapon == null)
                {
                    NGUITools.SetActive(Inventory.instance.AllMagazines[currentMagazineIndex].GetUISlider().gameObject, false);
                    AgentHUDManager.instance.UpdateEquipmentDock();
                }
                AgentHUDManager.instance.UpdateMagazinesUI();
            }
        }
        else
        {
            currentWeapon.transform.parent = null;
            currentWeapon.transform.position = otherDropPosition;
            currentWeapon.transform.rotation = otherDropRotation;
        }
    }

    /// <summary>
    /// A magazine fits when its weapon type matches the held weapon's. Ammo type and bullet count
    /// are not checked, so empty magazines fit too. Needs a weapon in hand and an index inside the
    /// list.
    /// </summary>
    public bool DoesMagazineFitWeapon(int index)
    {
        return currentWeapon.weaponType == inventory.AllMagazines[index].weaponType;
    }

    #region Animation Events

    /// <summary>
    /// Animation callback; ignored on clients and when called again within minCallInterval.
    /// </summary>
    public void ReleaseMagazineEvent()
    {
        if (GameInfo.isClient)
        {
            return;
        }
        if (Time.time - releaseMagazineEventTime < minCallInterval)
        {
            return;
        }
        releaseMagazineEventTime = Time.time;
        currentWeapon.ReleaseMagazine();
    }

    /// <summary>
    /// Throttled by minCallInterval like the other callbacks, but with no client check.
    /// </summary>
    public void MagazineInsertEvent()
    {
        if (Time.time - magazineInsertEventTime < minCallInterval)
        {
            return;
        }
        magazineInsertEventTime = Time.time;
        currentWeapon.InsertMagazine();
    }

    /// <summary>
    /// Last step of a reload: pulls the slide, clears IsReloading so firing can resume, and
    /// finishes the reload with the loaded magazine's count and ammo type. Ignored on clients and
    /// within minCallInterval.
    /// </summary>
    public void SlideActionEvent()
    {
        if (GameInfo.isClient)
        {
            return;
        }
        if (Time.time - slideActionEventTime < minCallInterval)
        {
            return;
        }
        slideActionEventTime = Time.time;
        currentWeapon.PullSlide();
        IsReloading = false;
        currentWeapon.FinishReloading(currentWeapon.currentMagazine.currentBulletCount, currentWeapon.currentMagazine.ammoType);
    }

    /// <summary>
    /// During a weapon switch, WeaponHolster performs the swap, so the unholster callback does
    /// nothing then.
    /// </summary>
    public void WeaponUnholster()
    {
        if (!animationController.InSwitchWeaponsState())
        {
            OnUnholster();
        }
    }
    /// <summary>
    /// Performs the swap while in the switch-weapons state and a normal holster otherwise.
    /// </summary>
    public void WeaponHolster()
    {
        if (animationController.InSwitchWeaponsState())
        {
            OnSwitchWeapons();
        }
        else
        {
            OnHolster();
        }
    }

    #endregion

    /// <summary>
    /// Runs on the drop button and acts only while reload is held. It marks the round as removed
    /// (even when unarmed), ejects it, clears the magazine highlight, rechambers from the magazine
    /// if it has rounds, and shows the chambered type on the HUD.
    /// </summary>
    private void RemoveChamberedBullet()
    {
        if (PlayerControls.instance.IsReloadPressed == true)
        {
            ChamberedbulletRemoved = true;

            Weapon weapon = currentWeapon;
            if (weapon == null)
            {
                return;
            }

            weapon.RemoveChamberRound();

            StopHighlightSelectedMagazine();

            Debug.LogError("RemoveChamberRound: " + weapon.currentMagazine.currentBulletCount + "  weapon.chamberedRound: " + weapon.chamberedRound);
            UpdateChamberRound();
            
            AgentHUDManager.instance.ChangeChamberedRound(weapon.chamberedRound);
        }
    }
    #endregion

    #region Gun Grip
    void OnDrawGizmos()
    {
        if (currentWeapon != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(currentWeapon.CurrentWeaponController.GetComponent<GunAttachments>().gunModel.transform.position, currentWeapon.CurrentWeaponController.GetComponent<GunAttachments>().gunModel.transform.position + (-(currentWeapon.CurrentWeaponController.GetComponent<GunAttachments>().gunModel.transform.forward) * 0.25f));
        }
    }
    #endregion

    #region Save data

    /// <summary>
    /// Keys for the index values in the save string; each is written through ToString, so renaming
    /// a member changes its key.
    /// </summary>
    private enum WeaponSavedData
    {
        currentMagazineIndex,
        selectedMagazineIndex,
        finalIndex,
    }

    /// <summary>
    /// Writes either the weapon's own save data or a weaponType entry of "null", then the three
    /// magazine indexes. LoadData reads the weaponType key to decide whether to spawn a weapon.
    /// </summary>
    public void SaveData(ref MissionSaveData data)
    {
        StringBuilder stream = SaveSerialization.GetNewSerializer();

        if (currentWeapon == null)
        {
            // No weapon
            SaveSerialization.Append(ref stream, Weapon.WeaponData.weaponType.ToString(), "null");
        }
        else
        {
            // Append weapon data to save data
            stream.Append(currentWeapon.GetSaveData());
        }

        // Select custom magazines
        SaveSerialization.Append(ref stream, WeaponSavedData.currentMagazineIndex.ToString(), currentMagazineIndex);
        SaveSerialization.Append(ref stream, WeaponSavedData.selectedMagazineIndex.ToString(), selectedMagazineIndex);
        SaveSerialization.Append(ref stream, WeaponSavedData.finalIndex.ToString(), finalIndex);
        
        data.agentWeaponController = stream.ToString();
    }

    /// <summary>
    /// Destroys any held weapon over the network. Then, unless the saved type is "null", it spawns
    /// a gun of that type at the origin with the listed options off and no ammo, restores its data
    /// and puts it in hand for every client.
    /// </summary>
    public void LoadData(MissionSaveData data)
    {
        // Decode save data
        SaveDictionary saveData = SaveSerialization.DecodeSaveData(data.agentWeaponController);

        //Validate weapon
        string weaponType = saveData[Weapon.WeaponData.weaponType.ToString()];

        if(currentWeapon != null)
        {
            // Destroy current weapon
            PhotonNetwork.Destroy(currentWeapon.gameObject);
            currentWeapon = null;
        }

        // Spawn a weapon
        if (weaponType != "null")
        {
            // Enum.Parse throws if the stored text is not a WeaponType member name.
            WeaponType saveWeaponType = (WeaponType)System.Enum.Parse(typeof(WeaponType), weaponType);
            GameObject weaponGameObject = GunSpawner.SpawnGun(Vector3.zero, Quaternion.identity, saveWeaponType,false,false,false,false,false,false, AmmunitionType.None);
            Weapon weapon = weaponGameObject.GetComponent<Weapon>();
            weapon.LoadDecodedData(saveData);
            currentWeapon = weapon;

            // Backup weapon on Client
            photonView.RPC("ReferenceWeaponOnClient", PhotonTargets.Others, currentWeapon.photonView.viewID);
            // The reference RPC is sent before the placement, in the same order as in
            // PickupWeapon.
            PositionWeaponInHand();
            animationController.StartUnholster();
            currentWeapon.MakeNonInteractive();
        }
    }

    #endregion
}
