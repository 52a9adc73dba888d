/*
 * Drives a networked hinged door that swings a pivot toward a closed or open rotation, can start
 * locked, and can be unlocked through a timed lock-picking interaction. Player input enters
 * through TriggerAction, which calls Action on the master client or sends it there by RPC. Action
 * flips the state in SwitchDoorState and sets queueAnimation, and Update on the server then starts
 * the swing, holding a close while someone stands in the door frame. A paired door in otherDoor is
 * locked, opened, highlighted and unlocked together with this one. State reaches other Photon
 * clients through RPCs and OnPhotonSerializeView, and the save system stores door state, lock flag
 * and pivot choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EnumOptimization.Generics;

[RequireComponent(typeof(PhotonView))]
public class DoorManager : InteractableObject
{
    /// <summary>
    /// Cast to int and passed to StartLockPicking, so the declared order (Left as 0, Right as 1) is
    /// what the animator receives.
    /// </summary>
    private enum LockPickingAnimation
    {
        Left,
        Right
    }

    /// <summary>
    /// Member names are turned into strings and used as save keys in SaveData and LoadData, so
    /// renaming a member changes the key written and looked up, and existing saves would no longer
    /// match.
    /// </summary>
    private enum SavedDoorIOData
    {
        doorState,
        locked,
        usingAlternate,
        transformRot,
        alternatePivotRot
    }

    /// <summary>
    /// Random is resolved in Awake to one of Easy, Medium or Hard when the door gets locked; that
    /// roll casts the int values 1 to 3 back to this enum, so the numbers must stay contiguous.
    /// </summary>
    public enum Strength
    {
        Random = 0,
        Easy = 1,
        Medium = 2,
        Hard = 3
    }

    /// <summary>
    /// Noise volumes reported to AICoordinator in ChargeLockPicking; which one is used depends on
    /// how full the lock-picking HUD was, not on the door's strength.
    /// </summary>
    private const float volumeEasy = 5f;
    private const float volumeMedium = 7f;
    private const float volumeHard = 12f;

    protected BoxCollider alternatePivotCollider;
    public delegate void ChangedDoorStateEventHandler(object sender, DoorState newDoorState);
    public delegate void DoorAnimationEvent(DoorManager sender);
    /// <summary>
    /// Both completion events are raised from Update once the pivot is within 0.3 degrees of its
    /// target, and on other clients through the matching RPC handlers.
    /// </summary>
    public event DoorAnimationEvent ClosingAnimationCompleted;
    public event DoorAnimationEvent OpeningAnimationCompleted;

    /// <summary>
    /// Raised by SwitchDoorState and, on non-master clients, by RPC_SendChangedDoorStateEvent;
    /// Start subscribes the sound handler, so it normally has a listener.
    /// </summary>
    public event ChangedDoorStateEventHandler ChangedDoorState;
    /// <summary>
    /// Set in the inspector; Awake treats Opened as a door that starts open and works out its
    /// closed pose from the pivot's current rotation.
    /// </summary>
    public DoorState doorState = DoorState.Closed;

    /// <summary>
    /// Degrees added to the closed yaw to get the open target. When an alternate pivot exists,
    /// AssignCurrentPivotTransform and LoadData rewrite only its sign, positive for the alternate
    /// pivot and negative for this transform.
    /// </summary>
    public int rotationAngle = 90;
    public Transform alternatePivotTransform;
    /// <summary>
    /// The transform actually rotated by Update; assigned in Awake for doors that start open, in
    /// SwitchDoorState when opening, and in LoadData.
    /// </summary>
    private Transform currentPivotTransform;
    
    /// <summary>
    /// Multiplied by deltaTime and divided by 20 to form the lerp fraction; at 5 and 60 fps that is
    /// about 5 * 0.0167 / 20 = 0.004 of the remaining angle per frame, so the swing eases out.
    /// </summary>
    public float rotationSpeed = 5f;
    /// <summary>
    /// True while the pivot is rotating; TriggerAction and TriggerActionFromAI ignore input while
    /// it is set.
    /// </summary>
    public bool activateAction_Animation = false;

    /// <summary>
    /// World rotation of the active pivot in its closed pose, captured once in Awake and used as
    /// the base for both targets.
    /// </summary>
    protected Quaternion closedRotation;

    public SECTR_AudioCue openDoorCue;
    public SECTR_AudioCue closeDoorInitialCue;
    public SECTR_AudioCue closeDoorCue;
    private AudioZoneActor _audioZoneActor;
    /// <summary>
    /// Start clears this when otherDoor still plays its own sounds, so when both leaves start true,
    /// only the leaf whose Start runs second keeps playing the cues.
    /// </summary>
    private bool _handlesOwnSoundEffects = true;
    public bool HandlesOwnSoundEffects 
    { 
        get { return _handlesOwnSoundEffects; } 
        set { _handlesOwnSoundEffects = value; }
    }
    
    /// <summary>
    /// The component is added to this GameObject on first access if it is missing, then cached.
    /// </summary>
    public AudioZoneActor AudioZoneActor
    {
        get
        {
            if (_audioZoneActor == null)
            {
                _audioZoneActor = NGUITools.AddMissingComponent<AudioZoneActor>(this.gameObject);
            }
            return _audioZoneActor;
        }
    }
    public DoorManager otherDoor;
    /// <summary>
    /// Opened as soon as the state becomes Opened but closed only in ClosingAnimationDone, so the
    /// view behind stays visible until the door has finished swinging shut.
    /// </summary>
    private OcclusionPortal occlusionPortal;

    /// <summary>
    /// When assigned, lock-picking position and facing follow this transform's position and yaw
    /// instead of the door's own.
    /// </summary>
    public Transform doorHandler;
    private bool _locked;
    public bool Locked
    {
        get { return _locked; }
    }
    /// <summary>
    /// Compared with Random.Range(0, 100), an integer from 0 to 99, so it acts as a percentage: 30
    /// locks the door when the roll is 0 to 29, about 30% of the time.
    /// </summary>
    [Tooltip("Probability for this door to be locked, 0 by default")]
    public float LockedProb;
    public Strength strength = Strength.Random;

    private LockPickingAnimation _lockPickingAnimation;

    private AgentAnimationController animatorController;
    private AgentLocomotionController agentLocomotionController;
    /// <summary>
    /// Set when lock picking is requested while the agent is in cover; Update starts the lock
    /// picking once cover has been left and the animator is out of its transition.
    /// </summary>
    private bool lockpickingAfterCover;
    private AgentCoverController agentCoverController;
    private AgentCameraController agentCameraController;
    
    public Quaternion ClosedRotation
    {
        get { return closedRotation; }
    }
    
    public Transform CurrentPivotTransform
    {
        get { return currentPivotTransform; }
    }
    /// <summary>
    /// True while lock picking is in progress; LateUpdate pulls the avatar toward the lock
    /// position, and ChargeLockPicking and Action test it.
    /// </summary>
    private bool _snapTowardLocker = false;

    private bool isOpenedFromBeginning;
    public bool IsOpenedFromBeginning
    {
        get { return isOpenedFromBeginning; }
    }
    
    /// <summary>
    /// Each entry is deactivated in Awake and toggled with the door state in SwitchDoorState; null
    /// entries are removed there.
    /// </summary>
    public List<InteractableObject> ContainedInteractableObjects = new List<InteractableObject>();
    public bool isLocker = false;
    
    public DoorState CurrentDoorState
    {
        get { return doorState; }
        // Opening the state also opens the occlusion portal, but setting Closed leaves it open;
        // ClosingAnimationDone closes it after the swing ends.
        set
        {
           
            this.doorState = value;
            if (occlusionPortal != null && value == DoorState.Opened)
            {
                occlusionPortal.open = true;
            }
        }
    }

    protected override void Awake()
    {
        // The portal is matched to the inspector state before anything else so the starting
        // visibility is right.
        occlusionPortal = GetComponent<OcclusionPortal>();

        if(occlusionPortal != null)
            occlusionPortal.open = doorState == DoorState.Opened;
        
        base.Awake();

        this.type = InteractableObjectType.Door;


        // For a door that starts open, the pivot is chosen by which transform is already turned: a
        // nonzero local yaw on this transform means it is the pivot, otherwise the alternate pivot
        // is taken.
        if (doorState == DoorState.Opened)
        {
            if(Mathf.Abs(transform.localRotation.eulerAngles.y) > 0.01f)
            {
                currentPivotTransform = this.transform; 
            }
            else
            {
                if (this.alternatePivotTransform != null)
                {
                    currentPivotTransform = this.alternatePivotTransform;
                }
            }
            
            //worry about negative zeros for angle here![x][:D]
            Quaternion memo = currentPivotTransform.localRotation;
            // Local rotation is zeroed briefly to read the pivot's world rotation in its closed
            // pose, then restored so the door stays open.
            currentPivotTransform.localRotation = Quaternion.Euler(Vector3.zero);
            closedRotation = currentPivotTransform.rotation;
            currentPivotTransform.localRotation = memo;

            isOpenedFromBeginning = true;
        }
        else
        {
            // A closed door uses its current world rotation as the closed pose.
            closedRotation = transform.rotation;
        }

        // Contained objects start deactivated; SwitchDoorState reactivates them only while the
        // door is open and the player is in range.
        for (int i = 0; i < ContainedInteractableObjects.Count; i++)
        {
            ContainedInteractableObjects[i].IsDeactivated = true;           
        }

        // The lock roll runs only if the door is not already locked and the chance is above zero;
        // a locked result passes the same strength to otherDoor.
        if (LockedProb > 0 && !_locked)
        {
            _locked = Random.Range(0, 100) < LockedProb;
            if (this.strength == Strength.Random)
            {
                // The int overload excludes the upper bound, so this picks 1, 2 or 3, that is
                // Easy, Medium or Hard.
                this.strength = (Strength)Random.Range((int)Strength.Easy, (int)Strength.Hard + 1);
            }
            if (otherDoor && _locked)
            {
                otherDoor.LockOtherDoor(this.strength);
            }
        }
    }
     
    //to make life easier
    private void LockOtherDoor(Strength strength)
    {
        
        // A door that already rolled its own lock keeps its own strength. Otherwise it takes the
        // caller's strength and hides its missionCtrlElements_GO object.
        if (_locked)
            return;

        this._locked = true;
        this.strength = strength;
        missionCtrlElements_GO.SetActive(false);
    }

    /// <summary>
    /// Ordering matters in Start: sound ownership is settled against the paired door, handlers are
    /// subscribed, and the ObstructionTester is looked up under the parent, so the door needs a
    /// parent transform.
    /// </summary>
    protected virtual void Start()
    {
        if(otherDoor != null && otherDoor.HandlesOwnSoundEffects)
        {
            this.HandlesOwnSoundEffects = false;
        }
        this.ChangedDoorState += DoorManager_ChangedDoorState;
        this.ClosingAnimationCompleted += DoorManager_ClosingAnimationCompleted;
        obstructionTesterTransform = transform.parent.FindChild("ObstructionTester");
    }

    /// <summary>
    /// An opening state change plays openDoorCue at once; a closing one plays only the initial cue,
    /// and closeDoorCue follows when the swing finishes.
    /// </summary>
    void DoorManager_ChangedDoorState(object sender, DoorState newDoorState)
    {
        if(HandlesOwnSoundEffects)
        {
            if(newDoorState == DoorState.Opened)
            {
                JallaTec.Factory
                    .New(this.openDoorCue, this.transform.position, null)
                    .SetAudioZoneBus(this.AudioZoneActor.GetAudibleBus(0f))
                    .InstantiateAndPlay(null);
            }
            else if(newDoorState == DoorState.Closed)
            {
                JallaTec.Factory
                    .New(this.closeDoorInitialCue, transform.position, null)
                    .SetAudioZoneBus(this.AudioZoneActor.GetAudibleBus(0f))
                    .InstantiateAndPlay(null);
            }
        }
    }

    /// <summary>
    /// Fires after the door reaches its closed rotation, so the final close sound lines up with the
    /// end of the swing.
    /// </summary>
    void DoorManager_ClosingAnimationCompleted(DoorManager sender)
    {
        if (HandlesOwnSoundEffects)
        {

            JallaTec.Factory
                .New(this.closeDoorCue, transform.position, null)
                .SetAudioZoneBus(this.AudioZoneActor.GetAudibleBus(0f))
                .InstantiateAndPlay(null);
        }
    }

    public override void FirstStart()
    {
        // Every door subscribes to the shared fire, cancel and hit events, so the handlers
        // themselves check that this door is the one being picked.
        PlayerControls.instance.FireButtonPressedEvent += new PlayerControls.FireButtonHandler(ChargeLockPicking);
        PlayerControls.instance.CancelLockpickingButtonEvent += new PlayerControls.CancelLockpickingButtonHandler(CancelLockPicking);
        GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>().PlayerGetsHitEvent += new PlayerHealth.PlayerGetsHitHandler(CancelLockPicking);
         
        // The player components are cached by the "Player" tag, so a Player-tagged object with
        // these components must exist when FirstStart runs.
        this.animatorController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentAnimationController>();
        this.agentLocomotionController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentLocomotionController>();
        this.agentCoverController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentCoverController>();
        agentCameraController = AgentCameraController.instance;
      
    }

    public override void InitAfterLoading()
    {
    }

    /// <summary>
    /// Initiates the animation and switches the Door State
    /// </summary>
    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        // -1000 means that no actor view ID was passed. Calls are ignored while the door is
        // deactivated or while a previous switch is still waiting in queueAnimation.
        if (IsDeactivated || queueAnimation) { return; }
        // A given view ID is resolved to playerGameObjet so the pivot and prompts can use that
        // actor. A lookup failure is only logged and leaves the previous playerGameObjet in place.
        if (aiViewID != -1000)
        {
            if (LockPickingHUD.instance.IsVisible && _snapTowardLocker)
            {
                this.CancelLockPicking();
            }
            try
            {
                playerGameObjet = PhotonView.Find(aiViewID).gameObject;

            }
            catch (System.Exception e)
            {
                Debug.LogError("Error: " + e);
            }
        }
        
        // The state flips at once, but the swing only starts when Update consumes queueAnimation.
        this.SwitchDoorState(aiViewID != -1000);
        this.queueAnimation = true;
    }

    protected virtual void SwitchDoorState(bool isAI = false)
    {
        // On Agent or Alnevan clients, OverrideWallHit is called on the local player's locomotion
        // before the door moves.
        if (GameInfo.gameRole == GameRole.Agent || GameInfo.IsAlnevan)
        {
            AgentLocomotionController agentLocomotionController = GameInfoHelper.GetPlayerGameObject().GetComponent<AgentLocomotionController>();
            if (agentLocomotionController != null)
            {
                agentLocomotionController.OverrideWallHit();
            }
        }

        // A pivot is chosen only when opening; closing reuses the pivot the door opened on, so it
        // swings back around the same hinge.
        if (doorState == DoorState.Closed)
        {
            if (this.alternatePivotTransform != null)
            {
                 currentPivotTransform = AssignCurrentPivotTransform();
            }
            else
            {
                currentPivotTransform = transform;
            }
            
            CurrentDoorState = DoorState.Opened;
        }
        else
        {
            CurrentDoorState = DoorState.Closed;
        }
        
        // Contained objects are toggled only while the player is in range. Null entries are
        // removed in place, and i-- keeps the loop from skipping the entry that shifts into the
        // freed index.
        if (ContainedInteractableObjects.Count > 0 && isPlayerInRange)
        {
            for (int i = 0; i < ContainedInteractableObjects.Count; i++)
            {
                if (ContainedInteractableObjects[i] != null)
                {
                    switch (doorState)
                    {
                        case DoorState.Opened:
                            ContainedInteractableObjects[i].IsDeactivated = false;
                            ContainedInteractableObjects[i].SendPromptMessage();
                            break;
                        case DoorState.Closed:
                            if (ContainedInteractableObjects[i] != null) {

                                ContainedInteractableObjects[i].IsDeactivated = true;
                            }
                            break;
                    }
                }
                else
                {
                    ContainedInteractableObjects.RemoveAt(i);
                    i--;
                }
            }
        }

        // Prompts are refreshed for the local player always, and for other actors only when the
        // player is in range.
        if (playerGameObjet != null && playerGameObjet.CompareTag("Player"))
        {
            SendPromptMessage();
        }
        else if (playerGameObjet != null && isPlayerInRange)
        {
            SendPromptMessage();
        }


        // The master client forwards the new state so other clients set it and raise
        // ChangedDoorState as well, which plays the door sounds there.
        if (ChangedDoorState != null)
        {
            this.ChangedDoorState(this, doorState);
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RPC_SendChangedDoorStateEvent", PhotonTargets.Others, (int)doorState);
            }
        }
    }

    /// <summary>
    /// Use this method for all doors that have alternative Poviot transform.
    /// returns the pivot that has a smaller distance from the player, positon and player position is in a different space
    /// </summary>
    /// <returns></returns>
    private Transform AssignCurrentPivotTransform()
    {
        // Despite the summary, the code returns the pivot farther from playerGameObjet: with the
        // player 1 m from this transform and 2 m from the alternate, the alternate is chosen and
        // rotationAngle becomes positive. playerGameObjet must be set.
        Vector3 palyerPosition = playerGameObjet.transform.position;
        Transform resultPivotTransform;

        if (Vector3.Distance(palyerPosition, alternatePivotTransform.position) > Vector3.Distance(palyerPosition, transform.position))
        {
            resultPivotTransform = alternatePivotTransform;
            rotationAngle = Mathf.Abs(rotationAngle);
        }
        else
        {
            resultPivotTransform = transform;
            rotationAngle = -Mathf.Abs(rotationAngle);
        }
        return resultPivotTransform;
    }
    
    public override void TriggerAction(bool isHolding = false)
    {
        // Players in the IsAlnevan role cannot pick locks.
        if (_locked && GameInfo.IsAlnevan)
        {
            return;
        }
        // Input is ignored while the door is swinging. A locked door starts lock picking, leaving
        // cover first if needed, and an unlocked door toggles open or closed.
        if (!activateAction_Animation)
        {    
            if (_locked)
            {
                // Lock picking needs a held press; from cover it exits first and Update resumes
                // through lockpickingAfterCover.
                if (isPlayerInRange && isSelected && isHolding)
                {
                    if (agentCoverController.inCover)
                    {
                        agentCoverController.ExitCover();
                        lockpickingAfterCover = true;
                    }
                    else
                    {
                        StartLockPickingAction();
                    }
                }
            }
            else
            {
                // The press has to match the door's mode: a tap for tap doors and a hold for doors
                // with hasToHoldButton.
                if ((!isHolding && !hasToHoldButton) || (isHolding && hasToHoldButton))
                {                    
                    if (isPlayerInRange && isSelected)
                    {
                        // The local actor's view ID is sent so the master can pick the pivot
                        // relative to this actor; -1000 is sent if none is known.
                        int viewID = playerGameObjet != null ? playerGameObjet.GetPhotonView().viewID : -1000;
     
                        // The paired leaf is switched first, directly on the server or through an
                        // RPC to the other clients otherwise.
                        if (otherDoor != null)
                        {
                            if (GameInfo.isServer) {
                                otherDoor.Action(viewID);
                            }
                            else {
                                AgentLocomotionController agentLocomotionController = GameInfoHelper.GetPlayerGameObject().GetComponent<AgentLocomotionController>();
                                if(agentLocomotionController!= null)
                                {
                                    agentLocomotionController.OverrideWallHit();
                                }
                                otherDoor.photonView.RPC("Action", PhotonTargets.Others, viewID);
                            }
                        }
                        
                        // Only the master client runs Action itself; others send it by RPC so the
                        // master drives the swing and then relays the state back.
                        if (PhotonNetwork.isMasterClient) {
                            Action(viewID);
                        }
                        else
                        {
                            AgentLocomotionController agentLocomotionController = GameInfoHelper.GetPlayerGameObject().GetComponent<AgentLocomotionController>();
                            if (agentLocomotionController != null)
                            {
                                agentLocomotionController.OverrideWallHit();
                            }
                            photonView.RPC("Action", PhotonTargets.Others, viewID);
                        }
                    }
                    
                }
            }


        }
    }

    private void StartLockPickingAction()
    {
        // The sign of x*z of the lock position in the door's local space picks the mirrored
        // animation; if either is exactly zero, the previous choice is kept.
        Vector3 lockPickingPosition = GetLockPickingPosition();
        Vector3 relative = transform.InverseTransformPoint(lockPickingPosition);
        
        if (relative.z * relative.x > 0)
        {
            _lockPickingAnimation = LockPickingAnimation.Left;
        }
        else if (relative.z * relative.x < 0)
        {
            _lockPickingAnimation = LockPickingAnimation.Right;
        }

        int directionSign = GetDirectionSign();
        Quaternion rot;
        // With directionSign 1 the avatar faces the door's or handler's yaw minus 180 (yaw 90
        // gives -90); with -1 it takes that yaw unchanged.
        if (directionSign != -1)
        {
            if (doorHandler == null)
            {
                rot = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y - 180 * directionSign, transform.eulerAngles.z);
            }
            else
            {
                rot = Quaternion.Euler(transform.eulerAngles.x, doorHandler.eulerAngles.y - 180 * directionSign, transform.eulerAngles.z);
            }
        }
        else
        {
            if (doorHandler == null)
            {
                rot = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
            }
            else
            {
                rot = Quaternion.Euler(transform.eulerAngles.x, doorHandler.eulerAngles.y, transform.eulerAngles.z);
            }
        }

        // From here LateUpdate pulls the avatar onto the lock position each frame, while the
        // rotation below is applied at once.
        _snapTowardLocker = true;

        Vector3 lockPoz = GetLockPickingPosition();

        // The camera controller receives the lock position and the door so it can frame the
        // lock-picking view.
        agentCameraController.LockPickPlayerPosition = lockPoz;
        agentCameraController.LockPickDoor = this.transform;

        GameInfoHelper.GetMyAvatar().transform.rotation = rot;

        if(animatorController == null)
        {
            animatorController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentAnimationController>();
        }
        // The animator is fetched again if FirstStart has not cached it yet.
        animatorController.StartLockPicking((int)_lockPickingAnimation);
        
        // The HUD is shown before the prompt refresh so SendPromptMessage picks the
        // LockPickingPressFire prompt.
        LockPickingHUD.instance.Activate();

        SendPromptMessage();
    }

    private void SetLockedStatus()
    {
    }

    public override void TriggerActionFromMC()
    {
        Debug.LogError("TriggerActionFromMC");
        // In single player the action runs locally; otherwise it goes by RPC to the other clients
        // with the no-actor view ID.
        if (GameInfo.IsSingle())
        {
            this.Action();
        }
        else
        {
            photonView.RPC("Action", PhotonTargets.Others, -1000);
        }
    }

    private Vector3 lockPos;
    private void LateUpdate()
    {
        // Only the local Agent on the server is moved here.
        if(GameInfo.isServer && GameInfo.gameRole == GameRole.Agent)
        {
            if (_snapTowardLocker)
            {
                lockPos = GetLockPickingPosition();
                // Lerping by deltaTime * 10 covers about 17% of the remaining distance per frame
                // at 60 fps, so the avatar slides into place.
                GameInfoHelper.GetMyAvatar().transform.position = Vector3.Lerp(GameInfoHelper.GetMyAvatar().transform.position, new Vector3(lockPos.x, lockPos.y, lockPos.z), Time.deltaTime * 10f);

                // Height is set to the lock position exactly instead of being eased.
                GameInfoHelper.GetMyAvatar().transform.position = new Vector3(GameInfoHelper.GetMyAvatar().transform.position.x, lockPos.y, GameInfoHelper.GetMyAvatar().transform.position.z);
            }
        }
    }

    public bool isObstructed { get; set; }

    private bool queueAnimation;
    private DoorObsructionTester obstructionTester;
    private Transform obstructionTesterTransform;
    protected void Update()
    {
        // A queued switch waits here until the door frame is clear, then hands over to the
        // rotation below.
        if (GameInfo.isServer && queueAnimation)
        {
            if (obstructionTester == null)
            {
                if (this.transform.parent != null && obstructionTesterTransform !=null)
                {
                    obstructionTester = obstructionTesterTransform.GetComponent<DoorObsructionTester>();
                }
                if(obstructionTester==null)
                    Debug.LogWarning("No ObstructionTester found");
            }

            // Either leaf's tester can block: this door's tester covers its own swing area and the
            // paired door's covers someone walking into the closed frame.
            bool isObstructed = obstructionTester != null && obstructionTester.playerInDoorFrame // this if covers the rotation interval (open doors), where the door could hit the player while rotation to its open state
                || (otherDoor != null && otherDoor.obstructionTester != null && otherDoor.obstructionTester.playerInDoorFrame); // this if is used when the player walks into the door frame, coliding with the door, when the door is closed

            // The prompt is hidden while the switch is waiting, so the player cannot trigger the
            // door again meanwhile.
            RemovePromptMessage();
            // doorState already holds the new state here, so an opening always proceeds and a
            // closing waits until no one is in the frame.
            if (!isObstructed || doorState == DoorState.Opened)
            {
                activateAction_Animation = true;
                queueAnimation = false;

                if (isPlayerInRange)
                {
                    SendPromptMessage();
                }
            }
        }

        // The rotation runs only on the server; clients get the resulting pose by other means.
        if (GameInfo.isServer)
        {
            float rotSpeed = rotationSpeed * Time.deltaTime;

            float angle;

            if (activateAction_Animation)
            {
                if (doorState == DoorState.Closed)
                {
                    // The end test runs before the lerp, so the completion frame still applies one
                    // last small step toward the target.
                    if (Quaternion.Angle(closedRotation, CurrentPivotTransform.rotation) > 0.3f)
                    { // not the animation end
                    }
                    else
                    { // should end
                        activateAction_Animation = false;
                        ClosingAnimationDone();
                    }

                    // Lerp toward the closed pose by the fraction explained at rotationSpeed.
                    CurrentPivotTransform.rotation = Quaternion.Lerp(CurrentPivotTransform.rotation, closedRotation, rotSpeed / 20);

                }
                else if (doorState == DoorState.Opened)
                {

                    // The open target is the closed yaw plus rotationAngle: closed yaw 0 with
                    // rotationAngle -90 targets yaw 270.
                    angle = Quaternion.Angle(CurrentPivotTransform.rotation, Quaternion.Euler(closedRotation.eulerAngles.x, closedRotation.eulerAngles.y + rotationAngle, closedRotation.eulerAngles.z));
                    if (angle > 0.3f)
                    { // not the animation end
                    }
                    else
                    { // should end
                        activateAction_Animation = false;
                        // The opening event is raised, and forwarded by the master client, only
                        // when a local listener exists.
                        if (this.OpeningAnimationCompleted != null)
                        {
                            OpeningAnimationCompleted(this);

                            if (PhotonNetwork.isMasterClient)
                            {
                                photonView.RPC("RPC_SendOpeningAnimationCompletedEvent", PhotonTargets.Others);
                            }
                        }
                    }

                    CurrentPivotTransform.rotation = Quaternion.Lerp(CurrentPivotTransform.rotation, Quaternion.Euler(closedRotation.eulerAngles.x, closedRotation.eulerAngles.y + rotationAngle, closedRotation.eulerAngles.z), rotSpeed / 20);

                }
            }

            // Lock picking queued from cover starts 0.2 s after the agent leaves cover and the
            // animator is out of its transition.
            if (lockpickingAfterCover && !agentCoverController.inCover && !animatorController.IsInTransition())
            {
                Invoke("StartLockPickingAction", 0.2f);
                lockpickingAfterCover = false;
            }
        }
    }

    private void CheckIfPivotChanged()
    {
        activateAction_Animation = true;

        queueAnimation = false;
    }

    private void ClosingAnimationDone()
    {
        // The master client relays the closing event to the others; their RPC handler calls this
        // method again, but they are not master, so it does not bounce back.
        if (this.ClosingAnimationCompleted != null)
        {
            ClosingAnimationCompleted(this);

            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("RPC_SendClosingAnimationCompletedEvent", PhotonTargets.Others);
            }
        }

        // The portal is closed even when nothing listens to the event.
        if (occlusionPortal != null)
        {
            occlusionPortal.open = false;
        }
    }

    public override void SendPromptMessage()
    {
        // The old prompt from this door is always removed first, so each call replaces it instead
        // of stacking.
        if (IsDeactivated) { return; }

        PromptManager.instance.DequeuePrompt(gameObject,false, false);

        // Locked doors show LockPickingPressFire while the HUD is up, Door_Locked for Alnevan
        // players who cannot pick, and otherwise the held LockPicking prompt.
        if (_locked)
        {
            if (LockPickingHUD.instance.IsVisible)
            {
                PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.LockPickingPressFire, false, string.Empty, false);
            }
            else if (GameInfo.IsAlnevan)
            {
                PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Door_Locked, false, string.Empty, false);
            }
            else
            {
                PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.LockPicking, true, string.Empty, false);
            }
        }
        else
        {
            // Unlocked doors offer Open or Close only while the player is in range, using the
            // door's hold setting.
            if (isPlayerInRange)
            {
                if (doorState == DoorState.Closed)
                {
                    PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Open_Door, hasToHoldButton, string.Empty, false);
                }
                else
                {
                    PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Close_Door, hasToHoldButton, string.Empty, false);
                }
            }
        }
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject,false, true);
    }
    #region AI


    /// <summary>
    /// AI actors skip lockers and doors that are still swinging. They call Action on both leaves
    /// directly without RPCs, and Action also resolves the view ID to playerGameObjet.
    /// </summary>
    public void TriggerActionFromAI(int aiViewID)
    {
        if (isLocker)
        {
            return;
        }

        if (activateAction_Animation)
        {
            return;
        }

        playerGameObjet = PhotonView.Find(aiViewID).gameObject;

        Action(aiViewID);
        if (otherDoor != null)
        {
            otherDoor.Action(aiViewID);
        }

    }
    #endregion

    public override void HighlightInteractableObject()
    {
        if (IsDeactivated) { return; }

        // Each highlight renderer pulses its color with a ping-pong iTween; nulls in the list are
        // skipped.
        if (highlightFeedback != null && highlightFeedback.Count > 0)
        {
            _isHighlighted = true;
            Hashtable h = iTween.Hash("time", 0.4F, "color", new Color(1f, 1f, 3f), "loopType", "pingPong", "easeType", "easeInOutQuad", "includeChildren", true);
            for (int i = 0; i < highlightFeedback.Count; i++)
            {
                if (highlightFeedback[i] != null)
                {
                    iTween.ColorTo(highlightFeedback[i], h);
                }
            }

            // The IsHighlighted check stops the two leaves from highlighting each other without
            // end.
            if (otherDoor != null && !otherDoor.IsHighlighted)
            {
                otherDoor.HighlightInteractableObject();
            }
        }
    }

    public override void DeHighlightInteractableObject(bool dehighlighRemotely = false)
    {
        // Without a pair, or when called from the partner, only this leaf is cleared. Otherwise
        // both clear when the partner is not highlighted, or when it is but the player is out of
        // its range.
        _isHighlighted = false;

        if (otherDoor == null || dehighlighRemotely)
        {
            base.DeHighlightInteractableObject();
        }
        else if (otherDoor != null && !otherDoor.IsHighlighted && !this.IsHighlighted)
        {
            base.DeHighlightInteractableObject();
            otherDoor.DeHighlightInteractableObject(true);
        }
        else if (otherDoor != null && otherDoor.IsHighlighted && !this.IsHighlighted && !otherDoor.isPlayerInRange)
        {
            base.DeHighlightInteractableObject();
            otherDoor.DeHighlightInteractableObject(true);
        }
        
    }

    public void CancelLockPicking()
    {
        // All doors receive the cancel and hit events, so this acts only for the door whose lock
        // is on screen, and not while the HUD waits for an animation.
        if (LockPickingHUD.instance.IsVisible && !LockPickingHUD.instance.waitForAnimation && PromptManager.instance.IsCurrentPromptSender(this.gameObject) && isSelected && isPlayerInRange)
        {
            DisableLockPicking(true);
            SendPromptMessage();
        }
    }

    private void ResetPromptAfterLockpicking()
    {
        // The prompt is restored only if this door still owns the current prompt and is selected
        // with the player in range.
        if (PromptManager.instance.IsCurrentPromptSender(this.gameObject) && isSelected && isPlayerInRange)
        {
            SendPromptMessage();
        }
    }

    public Vector3 GetLockPickingPosition()
    {
        // Without a handler: the door position plus right * 0.7 plus forward * 0.4 * sign, so a
        // door at the origin facing +z gives (0.7, 0, 0.4) for sign 1. With a handler: the
        // handler's x and z at door height, moved 0.4 along its forward.
        Vector3 pozition;
        int directionSign = GetDirectionSign();

        if (doorHandler == null)
        {
            pozition = this.transform.position + this.transform.right;
            pozition += this.transform.forward * 0.4f * directionSign;
            pozition += -this.transform.right * 0.3f;
        }
        else
        {
            pozition = new Vector3(doorHandler.position.x, this.transform.position.y, doorHandler.position.z);
            pozition += doorHandler.forward * 0.4f * directionSign;
        }            
        return pozition;
    }

    private int GetDirectionSign()
    {
        // Returns which side of the door the reference stands on: 1 or -1, staying 1 when no
        // reference exists or it sits exactly in the door's plane.
        int directionSign = 1;

        if (GameInfoHelper.GetMyAvatar() != null)
        {
            // With an alternate pivot, being nearer to it than to this transform counts as the -1
            // side.
            if (alternatePivotTransform != null)
            {
                if (Vector3.Distance(GameInfoHelper.GetMyAvatar().transform.position, alternatePivotTransform.position) < Vector3.Distance(GameInfoHelper.GetMyAvatar().transform.position, this.transform.position))
                {
                    directionSign = -1;
                }
            }
            else
            {
                // Without one, the sign of the local z coordinate decides the side.
                Vector3 relative = transform.InverseTransformPoint(GameInfoHelper.GetMyAvatar().transform.position);
                if (relative.z > 0)
                {
                    directionSign = 1;
                }
                else if (relative.z < 0)
                {
                    directionSign = -1;
                }
            }
        }
        else
        {
            //from AttachedServer AI spawner
            GameObject goTemp = GameObject.FindGameObjectWithTag("AgentOwnedSpawner");
            if (goTemp != null)
            {
                if (alternatePivotTransform != null)
                {
                    if (Vector3.Distance(goTemp.transform.position, alternatePivotTransform.position) < Vector3.Distance(goTemp.transform.position, this.transform.position))
                    {
                        directionSign = -1;
                    }
                }
                else
                {
                    Vector3 relative = transform.InverseTransformPoint(goTemp.transform.position);
                    if (relative.z > 0)
                    {
                        directionSign = 1;
                    }
                    else if (relative.z < 0)
                    {
                        directionSign = -1;
                    }
                }
            }
        }

        return directionSign;
    }

    public void ChargeLockPicking()
    {
        if (_locked && _snapTowardLocker && LockPickingHUD.instance.IsVisible && isPlayerInRange)
        {
            // fillAmount of the HUD sprite sets the outcome. Easy always unlocks, counting as
            // broken above 0.5. Medium unlocks above 0.5, broken when Value is above 0.8. Hard
            // unlocks only above 0.8.
            float hudRotation = LockPickingHUD.instance.fillingSprite.fillAmount;
            switch (strength)
            {
                case Strength.Easy:
                    if (hudRotation > 0.5f)
                    {
                        FootprintManager.instance.IncreaseIObjectBroken(this.GetType());
                    }
                    else
                    {
                        FindObjectOfType<SteamStatsAndAchievements>().IncreasePickedLocksStat();
                    }
                    _locked = false;
                    break;
                // Medium at fill 0.6 and Value 0.5 unlocks, adds a picked lock to the stats and
                // reports the medium noise volume below.
                case Strength.Medium:
                    if (hudRotation > 0.5f)
                    {
                        if (LockPickingHUD.instance.Value > 0.8f)
                        {
                            FootprintManager.instance.IncreaseIObjectBroken(this.GetType());
                        }
                        else
                        {
                            FindObjectOfType<SteamStatsAndAchievements>().IncreasePickedLocksStat();
                        }
                        _locked = false;
                    }
                    break;
                case Strength.Hard:
                    if (hudRotation > 0.8f)
                    {
                        _locked = false;
                        FindObjectOfType<SteamStatsAndAchievements>().IncreasePickedLocksStat();
                    }
                    break;
            }

            // The noise does not depend on strength: fill up to 0.5 reports volume 5, above 0.5
            // with Value up to 0.8 reports 7, and above 0.8 reports 12.
            if (hudRotation <= 0.5f)
            {
                AICoordinator.instance.ReportNoise(GameInfoHelper.GetMyAvatar().transform.position, GameInfoHelper.GetMyAvatar(), volumeEasy, NoiseType.Suspicious);
            }
            else if (hudRotation > 0.5f && LockPickingHUD.instance.Value <= 0.8f)
            {
                AICoordinator.instance.ReportNoise(GameInfoHelper.GetMyAvatar().transform.position, GameInfoHelper.GetMyAvatar(), volumeMedium, NoiseType.Suspicious);
            }
            else if (hudRotation > 0.8f)
            {
                AICoordinator.instance.ReportNoise(GameInfoHelper.GetMyAvatar().transform.position, GameInfoHelper.GetMyAvatar(), volumeHard, NoiseType.Suspicious);
            }

            if (animatorController == null)
            {
                animatorController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentAnimationController>();
            }
            // The animator is told whether the lock opened, and waitForAnimation blocks
            // CancelLockPicking from acting on this door while the animation plays.
            animatorController.LockPickingCharge(!_locked);
            LockPickingHUD.instance.waitForAnimation = true;

            // A success also unlocks the paired leaf, reports a lock-picking visual event to the
            // AI and ends the session without cancelling the animation.
            if (!_locked)
            {
                if (otherDoor != null)
                {
                    otherDoor._locked = false;
                }
                AICoordinator.instance.ReportVisualEvent(VisualEventContext.Lockpicking, GameObject.FindGameObjectWithTag("Player"));
                DisableLockPicking();
            }
            ResetPromptAfterLockpicking();
        }

    }

    //PUN
    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Only the master client sends late joiners the current rotations of this transform and of
        // the alternate pivot.
        base.OnPhotonPlayerConnected(newPlayer);
        if (!PhotonNetwork.isMasterClient)
            return;

        photonView.RPC("SetInitialRotation", newPlayer, transform.rotation);

        if (alternatePivotTransform != null)
        {
            photonView.RPC("SetInitialRotationAlternatePivot", newPlayer, alternatePivotTransform.rotation);
        }
    }

    [RPC]
    protected void SetInitialRotation(Quaternion rotation)
    {
        // Sets this door's world rotation from the master client's value.
        this.transform.rotation = rotation;
    }

    [RPC]
    protected void SetInitialRotationAlternatePivot(Quaternion rotation)
    {
        // Sets the alternate pivot's rotation from the master client's value.
        alternatePivotTransform.rotation = rotation;
    }

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The same Serialize call writes the lock flag when sending and overwrites it when
        // receiving.
        stream.Serialize(ref this._locked);

        // The door state travels as its enum name, and the receiver parses it back with
        // System.Enum.Parse.
        string doorStateString = string.Empty;
        if (stream.isWriting)
        {
            doorStateString = this.doorState.ToString();
            stream.Serialize(ref doorStateString);
        }
        else
        {
            stream.Serialize(ref doorStateString);

            if (doorStateString != string.Empty)
            {
                // The comparison runs before the state is assigned, so the prompt is refreshed
                // only when the received state differs.
                bool needsPromptSent = !doorState.ToString().Equals(doorStateString); //only send prompt if door state string changed
                this.CurrentDoorState = (DoorState)System.Enum.Parse(typeof(DoorState), doorStateString);

                if (needsPromptSent)
                {
                    SendPromptMessage();
                }
            }
            else
            {
                Debug.LogError("ERROR: Received empty doorStateString ");
            }

        }

    }

    private void DisableLockPicking(bool cancelAnimation = false)
    {
        // Snapping stops and the HUD hides; the lock-picking animation is stopped only when
        // cancelAnimation is true, as a success leaves it to LockPickingCharge.
        _snapTowardLocker = false;
        LockPickingHUD.instance.Deactivate(this);
        if (cancelAnimation)
        {
            if (animatorController == null)
            {
                animatorController = GameObject.FindGameObjectWithTag("Player").GetComponent<AgentAnimationController>();
            }
            animatorController.StopLockPicking();
        }
    }

    public override void OnDrawGizmos()
    {
    }

    #region IO Save System

    public override void SaveData(ref MissionSaveData data)
    {
        // Base data is written first; the door's keys are then appended to the last ioInfo entry.
        base.SaveData(ref data);

        StringBuilder infoValues = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref infoValues, SavedDoorIOData.doorState.ToString(), this.doorState);
        SaveSerialization.Append(ref infoValues, SavedDoorIOData.locked.ToString(), _locked);
        // True only when an alternate pivot exists and is the active one, so a door never opened
        // saves false.
        bool needAlternate = alternatePivotTransform != null && currentPivotTransform == alternatePivotTransform;
        SaveSerialization.Append(ref infoValues, SavedDoorIOData.usingAlternate.ToString(), needAlternate);
        
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, infoValues.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        // Each loaded value is applied locally and then pushed to other clients by RPC. The keys
        // must be present, and bool.Parse throws on anything but a boolean string.
        CurrentDoorState = (DoorState)Enum<DoorState>.Parse(infoIO[SavedDoorIOData.doorState.ToString()], false, true);
        photonView.RPC("RPC_SyncDoorStateEvent", PhotonTargets.Others, (int)doorState);

        _locked = bool.Parse(infoIO[SavedDoorIOData.locked.ToString()]);
        photonView.RPC("RPC_SyncLockedStateEvent", PhotonTargets.Others, (bool)_locked);

        bool needsAlternate = bool.Parse(infoIO[SavedDoorIOData.usingAlternate.ToString()]);
        if (needsAlternate)
        {
            currentPivotTransform = alternatePivotTransform;
        }
        else
        {
            currentPivotTransform = this.transform;
        }

        // The sign rule matches AssignCurrentPivotTransform: positive on the alternate pivot,
        // negative on this transform.
        if(alternatePivotTransform != null)
        {
            if(needsAlternate)
                rotationAngle = Mathf.Abs(rotationAngle);
            else
                rotationAngle = -Mathf.Abs(rotationAngle);
        }


        // The loaded pose is applied directly with no swing: the closed rotation, or the closed
        // yaw plus rotationAngle when open.
        if (doorState == DoorState.Closed)
        {
            currentPivotTransform.rotation = closedRotation;
        }
        else
        {
            currentPivotTransform.rotation = Quaternion.Euler(closedRotation.eulerAngles.x, closedRotation.eulerAngles.y + rotationAngle, closedRotation.eulerAngles.z);
        }
    }

    /// <summary>
    /// Sets the lock flag from a loaded save on other clients, without refreshing prompts.
    /// </summary>
    [RPC]
    protected void RPC_SyncLockedStateEvent(bool isLocked)
    {
        _locked = isLocked;
    }

    /// <summary>
    /// Sets the loaded state without raising ChangedDoorState, so no sounds play; an Opened value
    /// still opens the occlusion portal through CurrentDoorState.
    /// </summary>
    [RPC]
    protected void RPC_SyncDoorStateEvent(int newDoorState)
    {
        this.CurrentDoorState = (DoorState)newDoorState;
    }

    /// <summary>
    /// Runs the same completion path as the master client, closing the local occlusion portal.
    /// </summary>
    [RPC]
    protected void RPC_SendClosingAnimationCompletedEvent()
    {
        ClosingAnimationDone();
    }

    /// <summary>
    /// Raises the opening event locally only; it is not forwarded again.
    /// </summary>
    [RPC]
    protected void RPC_SendOpeningAnimationCompletedEvent()
    {
        if (this.OpeningAnimationCompleted != null)
        {
            OpeningAnimationCompleted(this);
        }
    }

    /// <summary>
    /// Sets the state and raises ChangedDoorState locally, so door sounds also play on the
    /// receiving client.
    /// </summary>
    [RPC]
    protected void RPC_SendChangedDoorStateEvent(int newDoorState)
    {
        this.CurrentDoorState = (DoorState)newDoorState;
        if (ChangedDoorState != null)
        {
            ChangedDoorState(this, doorState);
        }
    }
    #endregion
}
