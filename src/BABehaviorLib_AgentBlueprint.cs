/*
 * Gives every behaviour-tree action handler a working default, so a concrete agent (a
 * MonoBehaviour subclass) overrides only the actions it supports. All per-action Tick handlers
 * funnel into one Tick, which makes that single method the fallback for every action left
 * unhandled. Overriding Tick therefore changes the result of all of them at once. Only four
 * actions have an Init handler here. No fields are stored, so the handlers share no state, and the
 * sender tree is the only context each one receives.
 */
using UnityEngine;
using Behave.Runtime;

/// <summary>
/// The agent side of the behaviour library: BLBehaviorLib's trees call these handlers on the AI
/// they run for. An action starts with its Init handler (Success goes on to Tick) and is then
/// ticked until it ends; a Tick handler that is not overridden goes to Tick, whose default fails.
/// </summary>
public abstract class BABehaviorLib_AgentBlueprint : MonoBehaviour, IAgent
{
	/// <summary>
	/// The shared fallback returns Failure whatever the sender is. With nothing overridden, every
	/// Tick*Action handler below fails as well. An agent that overrides Tick to return another
	/// result makes every action it does not handle report that result instead.
	/// </summary>
	public virtual BehaveResult Tick(Tree sender)
	{
		return BehaveResult.Failure;
	}

	/// <summary>
	/// Defaults to Success, so the move action goes on to TickMoveToAction even when the agent
	/// overrides only the Tick side. The other three Init handlers below share this default.
	/// </summary>
	public virtual BehaveResult InitMoveToAction(Tree sender)
	{
		return BehaveResult.Success;
	}

	public virtual BehaveResult InitPlayAnimationAction(Tree sender)
	{
		return BehaveResult.Success;
	}

	public virtual BehaveResult InitTurnToAction(Tree sender)
	{
		return BehaveResult.Success;
	}

	public virtual BehaveResult InitWaitForWaypointAction(Tree sender)
	{
		return BehaveResult.Success;
	}

	/// <summary>
	/// Every Tick*Action handler from here down has this same body: it forwards the same sender to
	/// Tick. Its result is therefore whatever Tick returns, unless the agent overrides this handler
	/// itself.
	/// </summary>
	public virtual BehaveResult TickCheckCombatMoveDistanceAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickClearOrderAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickClearTargetAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickDespawnAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickDrawGunAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickEnterCombatBarkAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickEnterCoverAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickFindCoverAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickFinishCuriousInvestigationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickFinishOrderAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickFinishSuspiciousInvestigationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickFleeAction(Tree sender)
	{
		return Tick(sender);
	}

	/// <summary>
	/// Handlers named as questions (Has…, Is…) follow the same path. An agent that does not
	/// override one answers it with Tick's result, which is Failure by default.
	/// </summary>
	public virtual BehaveResult TickHasCuriousInvestigationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickHasOrderAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickHasSeenTargetRecentlyAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickHasSuspiciousInvestigationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickHasWaypointAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIdleAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIgnoreWaypointRotationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickInCoverAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickInvestigationDoneAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsBribedAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsCivilianAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsConsciousAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsGunHolsteredAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsReinforcementAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetArmedAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetHostileAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetMovingAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetNearLastKnownPositionAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetThreateningAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsTargetVisibleAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickIsWaitingForConversationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickManualInterruptAction(Tree sender)
	{
		return Tick(sender);
	}

	/// <summary>
	/// Worked case: an agent that overrides only InitMoveToAction passes its own result at Init.
	/// When the action is then ticked, this call reaches the default Tick and yields Failure, so
	/// the move fails unless TickMoveToAction or Tick is overridden too.
	/// </summary>
	public virtual BehaveResult TickMoveToAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickOverwatchAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickPerformArrestAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickPlayActAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickPlayAnimationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickRelocateAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickRequestArrestAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickRequestLostTargetInvestigationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickReserveCoverAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickResetRelocateTimerAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickRevealPlayerAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickSeeAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickSomeIsApproachingLostTargetAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickStopActAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickStunnedAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickTargetAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickTargetInitialWaypointAction(Tree sender)
	{
		return Tick(sender);
	}

	/// <summary>
	/// Pairs with InitTurnToAction, as TickPlayAnimationAction and TickWaitForWaypointAction pair
	/// with their Init handlers. These four actions are the only ones with both an Init and a Tick
	/// handler here.
	/// </summary>
	public virtual BehaveResult TickTurnToAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickWaitForAnimationAction(Tree sender)
	{
		return Tick(sender);
	}

	public virtual BehaveResult TickWaitForWaypointAction(Tree sender)
	{
		return Tick(sender);
	}
}
