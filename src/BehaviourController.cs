/*
 * Drives one AI character through a Behave behaviour tree by supplying the Init and Tick handlers
 * that the tree calls for each action node. Update lets ticks through only on the server, once the
 * mission has started, while the character is conscious and not playing a dialog animation. It
 * then ticks the tree about ten times a second and resets it whenever it finishes. Most handlers
 * turn the node's context, string and float parameters into calls on sibling components and the
 * shared AICoordinator, then report Success, Failure or Running. State passed between handlers
 * lives in knownledge (target, order, investigations) and in the local coverPoint, oneShotSequence
 * and isInterrupted fields.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each Init/Tick override receives the running tree as sender, and sender.ActiveContext selects
/// which variant of the action to run, so one handler serves several tree nodes. A Running result
/// keeps the node active for the next tick, while Success or Failure lets the tree move on.
/// </summary>
public class BehaviourController : BABehaviorLib_AgentBlueprint {
    private const float frequency = 10f; // Frequency at which agent is ticked in times per second

    // References
    private WaypointController waypointController;
    private AILocomotionController locomotionController;
    private AIKnowledge knownledge;
    private AIHealth health;
    private AIWeaponController weaponController;
    private AIAnimationController animationController;
    private AISensors sensors;
    private AICoordinator aiCoordinator;
    private PersonalHeatMapController personalHeatMapController;
    private AICoverController coverController;
    private BarkController barkController;

    // Movement
    public static float lostTargetTime = 10f;       // Time during which the character keeps searching for its last known target location

    private float timer; // Timer used to maintain AI tick frequency
    /// <summary>
    /// Null until Init runs. TickAI calls Tick on it without a check, so Init must be called before
    /// the first Update that gets past the gate.
    /// </summary>
    public Behave.Runtime.Tree BehaveTree { get; set; }
    public bool isPlayingDialogAnimation = false;
    /// <summary>
    /// Chosen by TickFindCoverAction and read later by TickReserveCoverAction and the CoverState
    /// move, so the tree has to find cover before it reserves it or moves to it.
    /// </summary>
    private CoverPoint coverPoint;

    // oneShotSequence used to determine wether animation is over when playing only clips in the 'OnsShots' layer. Needs to be initialized first with AnimationSequence.Initianted.
    private AnimationSequence oneShotSequence;

    // If interrupted by manual tick or event it will stop doing what it's doing and execute the tick evaluation. Good for overriding the behaviour tree.
    private bool isInterrupted = false;

    /// <summary>
    /// Resolves all references once, from components on this GameObject and from the object tagged
    /// AIManager, which has to exist and carry an AICoordinator.
    /// </summary>
    private void Awake()
    {
        // On a networked client (apart from the IsAlnevan case) Awake returns before any reference
        // is resolved, so every field stays null. Update still dereferences health unless an
        // earlier condition short-circuits, so the early-return conditions in Update must keep
        // covering this path.
        if (GameInfo.IsMulti())
        {
            if (GameInfo.isClient && !GameInfo.IsAlnevan) // Networked AI is only able to move on the server, the clients sends all events to the respective models.
                return;
        }

        // FindGameObjectWithTag returns null when no object has the tag, so the AICoordinator
        // lookup below depends on an AIManager being in the scene.
        GameObject AIManager = GameObject.FindGameObjectWithTag("AIManager");

        // References
        waypointController = GetComponent<WaypointController>();
        locomotionController = GetComponent<AILocomotionController>();
        knownledge = GetComponent<AIKnowledge>();
        health = GetComponent<AIHealth>();
        weaponController = GetComponent<AIWeaponController>();
        animationController = GetComponent<AIAnimationController>();
        sensors = GetComponent<AISensors>();
        aiCoordinator = AIManager.GetComponent<AICoordinator> ();
        personalHeatMapController = GetComponent<PersonalHeatMapController>();
        coverController = GetComponent<AICoverController>();
        barkController = GetComponent<BarkController>();

        // Zero makes the first Update that passes the gate tick the tree immediately, without
        // waiting a tenth of a second.
        timer = 0.0f;
    }

    /// <summary>
    /// Builds the tree from the knowledge component's aiType: Enemy gets the Guard tree and every
    /// other type gets the Civilian tree. It reads knownledge, so it must run after Awake has
    /// filled the references.
    /// </summary>
    public void Init()
    {
        BehaveTree = BLBehaviorLib.InstantiateTree((knownledge.aiType == AIType.Enemy) ? BLBehaviorLib.TreeType.Guard : BLBehaviorLib.TreeType.Civilian, this);
    }

    void Update() {
        // The Behave debugger is updated in the editor on the server even on frames where the gate
        // below stops the AI tick.
        if (Application.isEditor && GameInfo.isServer)
            Behave.Debugger.Debugging.Update();
        // Any one of these conditions skips the rest of Update, including the timer countdown, so
        // a paused agent resumes later with whatever time was left on the timer.
        if (!MissionFlowManager.gameHasStarted || !GameInfo.isServer || !health.IsConscious() || isPlayingDialogAnimation)
            return;

        // The frame that ticks does not also subtract deltaTime, so the real interval runs
        // slightly past 1/frequency. At 60 fps the timer is set to 0.1, about six frames of 0.0167
        // bring it to roughly zero, and the tick lands about seven or eight frames after the last
        // one.
        if (timer <= 0) {
            TickAI();
            timer = 1.0f / frequency;
        }
        else {
            timer -= Time.deltaTime;
        }
    }

    private void TickAI() {
        // Any finished result, Success or Failure, resets the tree so the next tick starts again
        // from the root. A Running tree resumes where it left off.
        if (BehaveTree.Tick() != Behave.Runtime.BehaveResult.Running) {
            BehaveTree.Reset();
        }
    }
        
	/// <summary>
	/// Fallback for action IDs that have no dedicated override. It logs the action name cast from
	/// sender.ActiveID and fails the node.
	/// </summary>
	public override Behave.Runtime.BehaveResult Tick(Behave.Runtime.Tree sender) 
    {
        Debug.LogError("Unhandled tick received: " + ((BLBehaviorLib.ActionType)sender.ActiveID), this);
        return Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Never completes on its own, so an idle node holds the tree on this branch for as long as
    /// that branch stays active.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickIdleAction(Behave.Runtime.Tree sender)
    {
        return Behave.Runtime.BehaveResult.Running;
    }

    public override Behave.Runtime.BehaveResult TickHasWaypointAction(Behave.Runtime.Tree sender)
    {
        return waypointController.HasNextWaypoint() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Starts a move chosen by context and returns Success as soon as the command is issued.
    /// TickMoveToAction then polls until locomotion reports done. MoveTo takes a mode and a
    /// stopping distance: -1 in most contexts, otherwise taken from the order, a constant or the
    /// node's float parameter. StrafeTo is used for the strafing contexts.
    /// </summary>
    public override Behave.Runtime.BehaveResult InitMoveToAction(Behave.Runtime.Tree sender)
    {
        // Clears any cell reservation left over from a previous move before a new destination is
        // issued.
        locomotionController.reservedCell = -1;

        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.Move:
            {
                // Agents that have been in combat, and all civilians, run between waypoints. An
                // enemy that has never been in combat walks.
                AIMoveMode moveMode = (knownledge.beenInCombat || knownledge.aiType == AIType.Civilian) ? AIMoveMode.Run : AIMoveMode.Walk;
                Waypoint wp = waypointController.targetWaypoint;
                // The waypoint's own wait setting is passed as the last argument, where the other
                // contexts pass true.
                locomotionController.MoveTo(wp.transform.position, moveMode, -1f, false, wp.wait);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.InvestigateByOrder:
            {
                Vector3 position = personalHeatMapController.GetInvestigationMoveToPosition(transform.position);
                
                // Too far for personalHeatMap... Requesting by shortest nav mesh distance could removed.
                if (position == Vector3.zero)
                {
                    // Not a valid point found on heat map. Move without personal heat map.
                    locomotionController.MoveTo(transform.position, AIMoveMode.Walk, -1f, false, true);
                    return Behave.Runtime.BehaveResult.Success;
                }

                locomotionController.MoveTo(position, AIMoveMode.Walk, -1f, false, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.InvestigateDeadBodyByOrder:
            {
                // Unlike RunToPosition, the result of the cast is not checked here, so the current
                // order must already be a DeadBodyInvestigationOrder when this context runs.
                DeadBodyInvestigationOrder order = (knownledge.order as DeadBodyInvestigationOrder);
                locomotionController.MoveTo(order.deadCharacterPosition, AIMoveMode.Run, -1f, false, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.ApproachLostTargetOrder:
            {
                // Every agent approaching a lost target heads for the single position held by the
                // shared coordinator, not for a position of its own.
                locomotionController.StrafeTo(aiCoordinator.currentInvestigationPosition, false);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.ApproachArrestOrder:
            {
                ApproachArrestOrder order = (knownledge.order as ApproachArrestOrder);
                locomotionController.StrafeTo(order.GetApproachPosition(), true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.CheckSuspicion:
            {
                // Walks to the position stored in knownledge.suspiciousInvestigation, the value
                // that TickFinishSuspiciousInvestigationAction later sets to null.
                SuspiciousInvestigation investigation = knownledge.suspiciousInvestigation;
                locomotionController.MoveTo(investigation.position, AIMoveMode.Walk, -1f, false, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.RunToPosition:
            {
                RunToOrder order = (knownledge.order as RunToOrder);

                // A missing order and an order of another type both fail the node instead of
                // moving, because the as cast yields null in both cases.
                if (order == null)
                {
                    Debug.LogError(knownledge.prefix + "Didn't have RunToOrder");
                    return Behave.Runtime.BehaveResult.Failure;
                }

                // This is the only context that takes its stopping distance from the order itself.
                locomotionController.MoveTo(order.position, AIMoveMode.Run, order.stoppingDistance, false, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.Combat:
            {
                Vector3 newCombatPosition = personalHeatMapController.GetCombatPosition();
                // The node's string parameter picks how to reach the combat position. "Strafe"
                // strafes there. "Run" runs with the node's float parameter as the third MoveTo
                // argument. Any other string fails the node.
                switch ((string)sender.ActiveStringParameter)
                {
                    case "Strafe":
                        locomotionController.StrafeTo(newCombatPosition, false);
                        break;
                    case "Run":
                        locomotionController.MoveTo(newCombatPosition, AIMoveMode.Run, sender.ActiveFloatParameter, false, true);
                        break;
                    default:
                        Debug.Log("Unknown ActiveStringParameter");
                        return Behave.Runtime.BehaveResult.Failure;
                }
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.CoverState:
            {
                // Moves to the coverPoint stored by TickFindCoverAction.
                locomotionController.StrafeTo(coverPoint.transform.position, false);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.CombatCover:
            {
                // CombatCover always strafes to the combat position. The string parameter that
                // Combat reads is not consulted here.
                Vector3 newCombatPosition = personalHeatMapController.GetCombatPosition();
                locomotionController.StrafeTo(newCombatPosition, false);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.FollowCriminal:
            {
                // Runs toward the criminal's last known position with 4 passed as the stopping
                // distance. With no recent criminal in memory, the node fails without moving.
                CharacterMemory criminal = knownledge.GetRecentCriminal();

                if (criminal == null)
                {
                    Debug.LogWarning("Can't follow crimimal. No memory of a visible criminal found.");
                    return Behave.Runtime.BehaveResult.Failure;
                }

                locomotionController.MoveTo(criminal.lastKnownPosition, AIMoveMode.Run, 4f, false, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.MoveToNearestDespawner:
            {
                AIDespawner despawner = AIDespawner.GetNearestDespawner(transform.position);
                
                if (despawner == null){
                    Debug.LogError("Couldn't find despawner");
                    return Behave.Runtime.BehaveResult.Success;
                }
                
                Vector3 position = despawner.transform.position;

                locomotionController.MoveTo(position, AIMoveMode.Walk, -1f, false, true);

                return Behave.Runtime.BehaveResult.Success;                
            }
            default:
                Debug.LogError("Unkwown MoveTo context");
                return Behave.Runtime.BehaveResult.Failure;
        }
    }

    /// <summary>
    /// Polls the move started by InitMoveToAction. In Combat context it first compares the heat
    /// map's current combat position with the NavMeshAgent destination. When they are more than
    /// 1.77 apart, it reissues the move the same way InitMoveToAction does and ends the node with
    /// Success. Example: destination (0,0,0) and new combat position (2,0,0) are 2 apart, which
    /// exceeds 1.77, so the move is redirected. Otherwise the node stays Running until locomotion
    /// reports done.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickMoveToAction(Behave.Runtime.Tree sender)
    {
        if (sender.ActiveContext == (int)BLBehaviorLib.ContextType.Combat)
        {
            Vector3 desiredCombatPosition = personalHeatMapController.GetCombatPosition();
            Vector3 currentMoveToPosition = GetComponent<NavMeshAgent>().destination;

            if (!MiscUtils.WithinDistance(desiredCombatPosition, currentMoveToPosition, 1.77f))
            {
                switch ((string)sender.ActiveStringParameter)
                {
                    case "Strafe":
                        locomotionController.StrafeTo(desiredCombatPosition, false);
                        break;
                    case "Run":
                        locomotionController.MoveTo(desiredCombatPosition, AIMoveMode.Run, sender.ActiveFloatParameter, false, true);
                        break;
                    default:
                        Debug.Log("Unknown ActiveStringParameter");
                        return Behave.Runtime.BehaveResult.Failure;
                }
                return Behave.Runtime.BehaveResult.Success;
            }
        }

        return locomotionController.IsDone() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Running;
    }

    /// <summary>
    /// Issues a turn and returns Success, and TickTurnToAction polls until locomotion is done.
    /// Apart from the waypoint case, each direction is the vector from this agent to the target,
    /// flattened by MiscUtils.NormalizeXZ.
    /// </summary>
    public override Behave.Runtime.BehaveResult InitTurnToAction(Behave.Runtime.Tree sender)
    {
        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.Move:
            {
                // Uses the target waypoint's own forward vector, not a direction toward some
                // object.
                locomotionController.TurnTo(waypointController.targetWaypoint.transform.forward, false);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.InteractWithKeypadAnimation:
            {
                TurnOffAlarmOrder order = (knownledge.order as TurnOffAlarmOrder);

                // A current order that is not a TurnOffAlarmOrder fails the node before
                // order.alarm would be read.
                if (order == null)
                {
                    Debug.LogError("TurnToAction did not have a TurnOffAlarmOrder");
                    return Behave.Runtime.BehaveResult.Failure;
                }

                Vector3 dirToAlarm = MiscUtils.NormalizeXZ(order.alarm.transform.position - transform.position);

                locomotionController.TurnTo(dirToAlarm, false);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.FollowCriminal:
            {
                CharacterMemory criminal = knownledge.GetRecentCriminal();

                if (criminal == null)
                {
                    Debug.LogError("No visible criminal found");
                    return Behave.Runtime.BehaveResult.Failure;
                }

                Vector3 dirToCriminal = MiscUtils.NormalizeXZ(criminal.lastKnownPosition - transform.position);
                locomotionController.TurnTo(dirToCriminal, true);
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.TurnTowardsPlayer:
            {
                // The player is looked up by tag on every call, so this context needs an object
                // tagged Player to exist.
                GameObject player = GameObject.FindGameObjectWithTag("Player");

                Vector3 dirToCriminal = MiscUtils.NormalizeXZ(player.transform.position - transform.position);
                locomotionController.TurnTo(dirToCriminal, true);
                return Behave.Runtime.BehaveResult.Success;
            }

            default:
                Debug.LogError("Unkwown TurnTo context");
                return Behave.Runtime.BehaveResult.Failure;
        }
    }

    public override Behave.Runtime.BehaveResult TickTurnToAction(Behave.Runtime.Tree sender)
    {
        return locomotionController.IsDone() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Running;
    }

    /// <summary>
    /// Waits on animation sequence flags owned by other components rather than on a timer.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickWaitForAnimationAction(Behave.Runtime.Tree sender)
    {
        switch((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.RotateTo:
            {
                // Fails at once when locomotion's current state is not an AITurnTo, so the node
                // only waits on a turn state that is still active.
                AITurnTo state = locomotionController.state as AITurnTo;
                if (state == null)
                    return Behave.Runtime.BehaveResult.Failure;
                else
                    return (state.sequence == AnimationSequence.Done) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Running;
            }
            case BLBehaviorLib.ContextType.Holster:
            {
                // Completes when animationController.unholsterSequence reaches Done and stays
                // Running until then.
                return (animationController.unholsterSequence == AnimationSequence.Done) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Running;
            }
            default:
                Debug.LogError("Unkwown RotateTo context" + ((BLBehaviorLib.ContextType)sender.ActiveContext));
                return Behave.Runtime.BehaveResult.Failure;
        }
    }

    /*  Inherited from BABehaviourLib_AgentBlueprint.cs
     *  Description: Check conditional statements.
     *  @return Behave.Runtime.BehaveResult successCode
     */
    public override Behave.Runtime.BehaveResult TickHasOrderAction(Behave.Runtime.Tree sender)
    {
        // FollowOrder accepts any current order. Every other context requires the order to be of
        // the matching type.
        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.FollowOrder:
                return knownledge.HasOrder() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.InvestigateByOrder:
                return knownledge.HasOrder(typeof(HeatMapInvestigationOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.InvestigateDeadBodyByOrder:
                return knownledge.HasOrder(typeof(DeadBodyInvestigationOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.OverwatchOrder:
                return knownledge.HasOrder(typeof(OverwatchOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.ApproachLostTargetOrder:
                return knownledge.HasOrder(typeof(ApproachLostTargetOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.ApproachArrestOrder:
                return knownledge.HasOrder(typeof(ApproachArrestOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.PerformArrestOrder:
                return knownledge.HasOrder(typeof(PerformArrestOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.RunToOrder:
                return knownledge.HasOrder(typeof(RunToOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.TurnOffAlarmOrder:
                return knownledge.HasOrder(typeof(TurnOffAlarmOrder)) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            default:
                Debug.LogError("Unknown HasOrder context: " + ((BLBehaviorLib.ContextType)sender.ActiveContext));
                return Behave.Runtime.BehaveResult.Failure;
        }
    }

    /*  Inherited from BABehaviourLib_AgentBlueprint.cs
     *  Description: Check conditional statements.
     *  @return Behave.Runtime.BehaveResult successCode
     */
    public override Behave.Runtime.BehaveResult TickIsGunHolsteredAction(Behave.Runtime.Tree sender)
    {
        return weaponController.IsHolstered ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickDrawGunAction(Behave.Runtime.Tree sender)
    {
        // The draw is handed to EnterCombatNoise together with the agent's facing, and the node
        // succeeds without waiting for any animation.
        animationController.EnterCombatNoise(transform.forward);
        return Behave.Runtime.BehaveResult.Success;
    }

    /// <summary>
    /// SeeHostile, CombatCover and FollowCriminal read knowledge memories, while the other contexts
    /// ask the sensors directly. Unknown contexts log and fall through to Failure.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickSeeAction(Behave.Runtime.Tree sender)
    {
        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.SeeHostile:
            {
                return knownledge.GetVisibleHostile() != null ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.SeeHostileNoBark:
            {
                return sensors.SeeTarget() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.SeeFriendlyHostile:
            {
                return sensors.SeeFriendlyInCombat() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.CombatCover:
            {
                // The CombatCover context checks for a visible arrest target, the same memory that
                // TargetArrest picks.
                return knownledge.GetVisibleArrest() != null ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.SeeFriendlyArrest:
            {
                return sensors.SeeFriendlyArresting() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.FollowCriminal:
            {
                return knownledge.GetRecentCriminal() != null ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            case BLBehaviorLib.ContextType.TurnTowardsPlayer:
            {
                return sensors.SeePlayer() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            }
            default:
            {
                Debug.LogError("Unknown See context: " + ((BLBehaviorLib.ContextType)sender.ActiveContext));
                break;
            }
        }

        return Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Sets knownledge.target from a memory chosen by context, then forces a personal heat map
    /// update. No memory for the context means Failure, and the current target is left as it was.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickTargetAction(Behave.Runtime.Tree sender)
    {
        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.TargetHostile:
            {
                CharacterMemory visibleHostile = knownledge.GetVisibleHostile();
                
                if (visibleHostile == null)
                    return Behave.Runtime.BehaveResult.Failure;
                
                knownledge.target = visibleHostile;
                personalHeatMapController.ForceUpdate();
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.TargetArrest:
            {
                CharacterMemory visibleArrest = knownledge.GetVisibleArrest();

                if (visibleArrest == null)
                    return Behave.Runtime.BehaveResult.Failure;
                
                knownledge.target = visibleArrest;
                personalHeatMapController.ForceUpdate();
                return Behave.Runtime.BehaveResult.Success;
            }
            case BLBehaviorLib.ContextType.TargetFriendly:
            {
                CharacterMemory friendly = knownledge.GetFriendlyTarget();

                if (friendly == null)
                {
                        return Behave.Runtime.BehaveResult.Failure;
                }

                // The stored entry is a clone with isVisible set to false, not the memory object
                // GetFriendlyTarget returned.
                friendly = friendly.Clone();
                friendly.isVisible = false;

                // BinarySearch is only valid on a list sorted the way its comparer expects, which
                // is why the add branch re-sorts with SortKnowCharacters. A matching entry is
                // replaced in place rather than added a second time.
                if(!knownledge.knownCharacters.Contains(friendly)){
                    knownledge.knownCharacters.Add(friendly);
                    knownledge.SortKnowCharacters();
                }else{
                    int index = knownledge.knownCharacters.BinarySearch(friendly);
                    knownledge.knownCharacters[index] = friendly;
                }

                knownledge.target = friendly;

                if (knownledge.target == null)
                {
                    Debug.LogError("Can't aquire friendly target");
                    return Behave.Runtime.BehaveResult.Failure;
                }

                // Makes the sensors aware of the chosen target's GameObject before the heat map is
                // refreshed.
                sensors.ForcePlayerAwareness(knownledge.target.gameObject);
                personalHeatMapController.ForceUpdate();
                return Behave.Runtime.BehaveResult.Success;
            }
            default:
            {
                Debug.LogError("Unknown Target context: " + ((BLBehaviorLib.ContextType)sender.ActiveContext));
                break;
            }
        }
        return Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsBribedAction(Behave.Runtime.Tree sender)
    {
        return knownledge.bribed ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIgnoreWaypointRotationAction(Behave.Runtime.Tree sender)
    {
        // The result is inverted: Success means the waypoint's rotation is to be ignored, that is,
        // useRotation is false.
        return (waypointController.targetWaypoint.useRotation) ? Behave.Runtime.BehaveResult.Failure : Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickTargetInitialWaypointAction(Behave.Runtime.Tree sender)
    {
        return waypointController.TargetInitialWaypoint() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult InitWaitForWaypointAction(Behave.Runtime.Tree sender)
    {
        // The wait only starts within 2 units of the target waypoint. Farther away the node fails
        // and no wait begins.
        if (!MiscUtils.WithinDistance(transform.position, waypointController.targetWaypoint.transform.position, 2f))
            return Behave.Runtime.BehaveResult.Failure;

        waypointController.StartWait();
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickWaitForWaypointAction(Behave.Runtime.Tree sender)
    {
        // An act starts only while waiting, when none is already playing, the waypoint defines one
        // and animator layer 0 is not mid-transition. Because this runs on every tick, an act that
        // ends before the wait does is started again.
        if (waypointController.IsWaiting() && !animationController.InActState() && waypointController.targetWaypoint.act != Act.NoAct && !animationController.IsInTransition(0))
        {
            // The Act enum value is passed directly to PlayAct as the animation hash.
            int actHashID = (int)waypointController.targetWaypoint.act;
            animationController.PlayAct(actHashID);
        }
            
        if (waypointController.IsWaiting()){
            return Behave.Runtime.BehaveResult.Running;
        }else{
            // When the wait ends, any playing act is stopped and the controller advances to the
            // next waypoint. The advance happens once, on the tick the wait is found to be over.
            if (animationController.InActState())
                animationController.StopAct();

            waypointController.NextWaypoint();
            return Behave.Runtime.BehaveResult.Success;
        }
    }

    public override Behave.Runtime.BehaveResult TickSomeIsApproachingLostTargetAction(Behave.Runtime.Tree sender)
    {
        return aiCoordinator.SomeoneIsApprochingLostTarget() ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Barks the lost-enemy line and hands the search to the coordinator.
    /// TickSomeIsApproachingLostTargetAction asks the same coordinator whether someone is already
    /// approaching.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickRequestLostTargetInvestigationAction(Behave.Runtime.Tree sender)
    {
        barkController.Bark(CName.AIEnemyLost);
        aiCoordinator.RequestLostTargetInvestigation(gameObject);
        return Behave.Runtime.BehaveResult.Success;
    }

    /// <summary>
    /// Vector3.zero from the heat map is treated as no position yet, and keeps the node Running.
    /// Otherwise Success means the agent is already within the node's float parameter of the combat
    /// position. Example: with a parameter of 3, a position 2 units away gives Success and one 5
    /// units away gives Failure.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickCheckCombatMoveDistanceAction(Behave.Runtime.Tree sender)
    {
        Vector3 desiredCombatPosition = personalHeatMapController.GetCombatPosition();

        if (desiredCombatPosition == Vector3.zero)
        {
            return Behave.Runtime.BehaveResult.Running;
        }

        return MiscUtils.WithinDistance(desiredCombatPosition, transform.position, sender.ActiveFloatParameter) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickClearTargetAction(Behave.Runtime.Tree sender)
    {
        knownledge.target = null;
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickIsConsciousAction(Behave.Runtime.Tree sender)
    {
        // Only the SeeHostileNoBark context can succeed. In every other context this check fails,
        // whatever the target's state.
        if (sender.ActiveContext == (int)BLBehaviorLib.ContextType.SeeHostileNoBark && knownledge.target != null && knownledge.target.isConscious)
            return Behave.Runtime.BehaveResult.Success;
        else
            return Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickHasSeenTargetRecentlyAction(Behave.Runtime.Tree sender)
    {
        // Example with lostTargetTime of 10: a target last seen at 100 s gives a gap of 8 at 108
        // s, which is below 10, so the node succeeds. At 111 s it fails. lostTargetTime is static,
        // so a change applies to every agent.
        if (knownledge.target != null && Time.time - knownledge.target.timeLastSeen < lostTargetTime)
            return Behave.Runtime.BehaveResult.Success;
        else
            return Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Looks for cover near the heat map's combat position, measured against the target's last
    /// known position, and keeps the result in coverPoint. knownledge.target must be set before
    /// this runs.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickFindCoverAction(Behave.Runtime.Tree sender)
    {
        Vector3 position = personalHeatMapController.GetCombatPosition();

        coverPoint = coverController.GetCover(position, knownledge.target.lastKnownPosition);

        return (coverPoint != null) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickInCoverAction(Behave.Runtime.Tree sender)
    {
        return (coverController.inCover) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickReserveCoverAction(Behave.Runtime.Tree sender)
    {
        // A reservation held by anyone fails the node. Otherwise the cover controller takes the
        // reservation.
        if (coverPoint.reservedBy != null)
            return Behave.Runtime.BehaveResult.Failure;
        
        coverController.ReserveCover(coverPoint);
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickEnterCoverAction(Behave.Runtime.Tree sender)
    {
        // Always succeeds right after asking the cover controller to enter cover.
        // TickInCoverAction reads coverController.inCover separately.
        coverController.EnterCover();
        return Behave.Runtime.BehaveResult.Success;
    }

 
    /// <summary>
    /// Resets oneShotSequence before starting the context's animation, so TickPlayAnimationAction
    /// tracks this clip and not one that finished earlier.
    /// </summary>
    public override Behave.Runtime.BehaveResult InitPlayAnimationAction(Behave.Runtime.Tree sender)
    {
        oneShotSequence = AnimationSequence.Initianted;

        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.LookAroundAnimation:
                animationController.LookAround();
                return Behave.Runtime.BehaveResult.Success;
            case BLBehaviorLib.ContextType.LookForwardAnimation:
                animationController.LookForward();
                return Behave.Runtime.BehaveResult.Success;
            case BLBehaviorLib.ContextType.InvestigateDeadBodyByOrder:
                animationController.CheckDeadBody();
                return Behave.Runtime.BehaveResult.Success;
            case BLBehaviorLib.ContextType.InteractWithKeypadAnimation:
                animationController.InteractWithKeypad();
                return Behave.Runtime.BehaveResult.Success;
            default:
                    Debug.LogError("Unknown PlayAnimation context: " + ((BLBehaviorLib.ContextType)sender.ActiveContext));
                    return Behave.Runtime.BehaveResult.Failure;
        }   
    }

    /// <summary>
    /// Two-step state machine over the OneShots layer. Initianted becomes Playing once the layer is
    /// seen playing, and Playing becomes Done once it is seen idle again. If InOnesShotsState gives
    /// the same answer twice in one call, both steps cannot fire on the same tick, so Success takes
    /// at least two ticks. A clip that never shows in the layer keeps the node Running.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickPlayAnimationAction(Behave.Runtime.Tree sender)
    {   
        if (oneShotSequence == AnimationSequence.Initianted && animationController.InOnesShotsState())
        {                 
            oneShotSequence = AnimationSequence.Playing;
        }

        if (oneShotSequence == AnimationSequence.Playing && !animationController.InOnesShotsState())
        {   
            oneShotSequence = AnimationSequence.Done;
        }

        return (oneShotSequence == AnimationSequence.Done) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Running;
    }

    public override Behave.Runtime.BehaveResult TickInvestigationDoneAction(Behave.Runtime.Tree sender)
    {
        HeatMapInvestigationOrder order = (knownledge.order as HeatMapInvestigationOrder);

        // Success means no heat map investigation order remains. That includes having no order at
        // all, or an order of another type.
        return  (order == null) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    /// <summary>
    /// Carries out the side effects of completing the current order but does not clear it, which
    /// TickClearOrderAction does. A dead body order starts the coordinator's second investigation
    /// phase. An alarm order stops the alarm and barks. A follow-up order is passed to GiveOrder
    /// last, after those effects.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickFinishOrderAction(Behave.Runtime.Tree sender)
    {
        if (!knownledge.HasOrder())
        {
            Debug.LogError("Has no order to finish!");
            return Behave.Runtime.BehaveResult.Failure;
        }

        if (knownledge.HasOrder(typeof(DeadBodyInvestigationOrder)))
        {
            aiCoordinator.RequestDeadBodyInvestigationPhase2(gameObject);
        }

        if (knownledge.HasOrder(typeof(TurnOffAlarmOrder)))
        {
            TurnOffAlarmOrder order = (knownledge.order as TurnOffAlarmOrder);
            // The AlarmInteractable is looked up on the alarm object and its children.
            AlarmInteractable alarmInteractable = order.alarm.GetComponentInChildren<AlarmInteractable>();
            alarmInteractable.StopAlarm();
            barkController.Bark(CName.AIAlarmResponse);
        }

        // Reading knownledge.order here depends on the HasOrder check at the start of this method.
        if (knownledge.order.followUpOrder != null)
            knownledge.GiveOrder(knownledge.order.followUpOrder);

        return  Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickHasSuspiciousInvestigationAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.suspiciousInvestigation != null) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickFinishSuspiciousInvestigationAction(Behave.Runtime.Tree sender)
    {
        // Setting this to null makes TickHasSuspiciousInvestigationAction fail from now on.
        knownledge.suspiciousInvestigation = null;

        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickHasCuriousInvestigationAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.curiousInvestigation) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickFinishCuriousInvestigationAction(Behave.Runtime.Tree sender)
    {
        // Setting this to false makes TickHasCuriousInvestigationAction fail from now on.
        knownledge.curiousInvestigation = false;

        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickOverwatchAction(Behave.Runtime.Tree sender)
    {
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickRelocateAction(Behave.Runtime.Tree sender)
    {
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickResetRelocateTimerAction(Behave.Runtime.Tree sender)
    {
        knownledge.relocateTimeStamp = 0.0f;
        return Behave.Runtime.BehaveResult.Success;
    }

    /// <summary>
    /// Clears the order, removes this agent from the coordinator's investigators and stops the
    /// shared investigation once the last investigator has left. Example: with two investigators,
    /// the first to clear leaves one in the list and the investigation continues. When the second
    /// clears, the count is 0 and StopInvestigation runs.
    /// </summary>
    public override Behave.Runtime.BehaveResult TickClearOrderAction(Behave.Runtime.Tree sender)
    {
        knownledge.ClearOrder();

        if(aiCoordinator.investigators != null && aiCoordinator.investigators.Contains(gameObject))
            aiCoordinator.investigators.Remove(gameObject);

        if (aiCoordinator.investigators != null && aiCoordinator.currentInvestigation != InvestigationType.None && aiCoordinator.investigators.Count == 0)
        {
            aiCoordinator.StopInvestigation();
        }

		return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetHostileAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.target != null && knownledge.target.threatLevel == ThreatLevel.Hostile) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetThreateningAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.target != null && knownledge.target.threatLevel == ThreatLevel.Threatening) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetArmedAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.target != null && knownledge.target.isArmed) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetMovingAction(Behave.Runtime.Tree sender)
    {
        if (knownledge.target == null)
            return Behave.Runtime.BehaveResult.Failure;

        // Movement is read from the target's AgentLocomotionController, and a target without one
        // counts as not moving.
        AgentLocomotionController aiController = knownledge.target.gameObject.GetComponent<AgentLocomotionController>();

        if (aiController == null)
            return Behave.Runtime.BehaveResult.Failure;
        else
            return (aiController.IsMoving()) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetVisibleAction(Behave.Runtime.Tree sender)
    {
        return (knownledge.target != null && knownledge.target.isVisible) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickRequestArrestAction(Behave.Runtime.Tree sender)
    {
        aiCoordinator.RequestArrest(gameObject);
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickPerformArrestAction(Behave.Runtime.Tree sender)
    {
        // While the target stays visible, the player's ArrestController is asked to start the
        // arrest on every tick and the node keeps Running. Once the target is no longer visible
        // the node succeeds.
        if (knownledge.target.isVisible)
        {
            GameObject player =  GameObject.FindGameObjectWithTag("Player");
            ArrestController arrestController = player.GetComponent<ArrestController>();

            arrestController.StartArrest(gameObject);
            return Behave.Runtime.BehaveResult.Running;
        }

        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickPlayActAction(Behave.Runtime.Tree sender)
    {
        // Unlike TickWaitForWaypointAction, this plays the act without checking the animator
        // state, and it succeeds whether or not the waypoint has an act.
        if (waypointController.targetWaypoint.act == Act.NoAct)
            return Behave.Runtime.BehaveResult.Success;

        int actHashID = (int)waypointController.targetWaypoint.act;
        animationController.PlayAct(actHashID);


        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickIsWaitingForConversationAction(Behave.Runtime.Tree sender)
	{
        return knownledge.waitingForConversation ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsReinforcementAction(Behave.Runtime.Tree sender)
    {
        return knownledge.reinforcement ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickDespawnAction(Behave.Runtime.Tree sender)
    {
        aiCoordinator.DespawnAI(gameObject);
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickFleeAction(Behave.Runtime.Tree sender)
    {
        knownledge.Flee();

        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickIsCivilianAction(Behave.Runtime.Tree sender)
    {
        // Only CitizenIsCivilian and IsSpecialCivilian are handled. Any other context drops out of
        // the switch and is logged as unknown.
        switch ((BLBehaviorLib.ContextType)sender.ActiveContext)
        {
            case BLBehaviorLib.ContextType.CitizenIsCivilian:
                return (knownledge.civType == AICivilianType.Citizen) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
            case BLBehaviorLib.ContextType.IsSpecialCivilian:
                return (knownledge.civType == AICivilianType.Special) ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
        }

        Debug.LogError("Unknown IsCivilian context: " + ((BLBehaviorLib.ContextType)sender.ActiveContext));
        return Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickRevealPlayerAction(Behave.Runtime.Tree sender)
    {
        // Every enemy listed by the coordinator within 20 units of this agent's current position
        // is forced to target the player.
        List<GameObject> nearbyAllies  = aiCoordinator.GetEnemies().FindAll(enemy => MiscUtils.WithinDistance(transform.position, enemy.transform.position, 20f));

        GameObject player =  GameObject.FindGameObjectWithTag("Player");

        for (int i = 0; i < nearbyAllies.Count; i++)
        {
            nearbyAllies[i].GetComponent<AISensors>().ForceTarget(player, true);
        }

        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickEnterCombatBarkAction(Behave.Runtime.Tree sender)
    {
        barkController.Bark(CName.AIAttacking);
        return Behave.Runtime.BehaveResult.Success;
    }

    public override Behave.Runtime.BehaveResult TickStopActAction(Behave.Runtime.Tree sender)
    {
        // An act is stopped only outside a layer 0 transition, and the node returns Failure
        // whether or not anything was stopped.
        if (animationController.InActState() && !animationController.IsInTransition(0))
        {
            animationController.StopAct();
        }
        return Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickStunnedAction(Behave.Runtime.Tree sender)
    {
        // Keeps the node Running for as long as the health component reports stunned, and fails
        // otherwise.
        return (health.isStunned) ? Behave.Runtime.BehaveResult.Running : Behave.Runtime.BehaveResult.Failure;
    }

    public override Behave.Runtime.BehaveResult TickIsTargetNearLastKnownPositionAction(Behave.Runtime.Tree sender)
    {
        // Measures the nav path between the target's actual position and where this agent last
        // knew it to be. Under 5 units counts as near. knownledge.target must not be null here.
        float distance = MiscUtils.PathLength(knownledge.target.transform.position, knownledge.target.lastKnownPosition, AILocomotionController.navLayerMask);

        return distance < 5f ? Behave.Runtime.BehaveResult.Success : Behave.Runtime.BehaveResult.Failure;
    }

    /* Manual ticks
     */
    public override Behave.Runtime.BehaveResult TickManualInterruptAction(Behave.Runtime.Tree sender)
    {
        // Consumes the flag: one ManualInterrupt makes exactly one evaluation of this node fail,
        // and later evaluations succeed again. Several calls between ticks still produce only one
        // Failure.
        if (isInterrupted)
        {
            this.isInterrupted = false;
            return Behave.Runtime.BehaveResult.Failure;
        }

        return Behave.Runtime.BehaveResult.Success;
    }

    /// <summary>
    /// Only raises the flag. Nothing changes until the tree next evaluates
    /// TickManualInterruptAction.
    /// </summary>
    public void ManualInterrupt()
    {
        this.isInterrupted = true;
    }
}
