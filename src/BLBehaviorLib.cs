using Behave.Runtime;

/// <summary>
/// The AI behaviour library: the Guard and Civilian trees over the handlers of
/// BABehaviorLib_AgentBlueprint. Each tree runs ManualInterrupt beside a priority selector over
/// the branches, highest first, so an interrupt fails the whole tree on its next tick; each branch
/// is a sequence of actions in its context (Tree.ActiveContext), which tells a shared handler such
/// as MoveTo, TurnTo, See or HasOrder what it is about.
/// </summary>
public static class BLBehaviorLib
{
	public enum TreeType
	{
		Guard,
		Civilian
	}

	public enum ContextType
	{
		ApproachArrestOrder,
		ApproachLostTargetOrder,
		CheckSuspicion,
		CitizenIsCivilian,
		Combat,
		CombatCover,
		CoverState,
		FollowCriminal,
		FollowOrder,
		Holster,
		InteractWithKeypadAnimation,
		InvestigateByOrder,
		InvestigateDeadBodyByOrder,
		IsSpecialCivilian,
		LookAroundAnimation,
		LookForwardAnimation,
		Move,
		MoveToNearestDespawner,
		OverwatchOrder,
		PerformArrestOrder,
		RotateTo,
		RunToOrder,
		RunToPosition,
		SeeFriendlyArrest,
		SeeFriendlyHostile,
		SeeHostile,
		SeeHostileNoBark,
		TargetArrest,
		TargetFriendly,
		TargetHostile,
		TurnOffAlarmOrder,
		TurnTowardsPlayer
	}

	public enum ActionType
	{
		CheckCombatMoveDistance,
		ClearOrder,
		ClearTarget,
		Despawn,
		DrawGun,
		EnterCombatBark,
		EnterCover,
		FindCover,
		FinishCuriousInvestigation,
		FinishOrder,
		FinishSuspiciousInvestigation,
		Flee,
		HasCuriousInvestigation,
		HasOrder,
		HasSeenTargetRecently,
		HasSuspiciousInvestigation,
		HasWaypoint,
		Idle,
		IgnoreWaypointRotation,
		InCover,
		InvestigationDone,
		IsBribed,
		IsCivilian,
		IsConscious,
		IsGunHolstered,
		IsReinforcement,
		IsTargetArmed,
		IsTargetHostile,
		IsTargetMoving,
		IsTargetNearLastKnownPosition,
		IsTargetThreatening,
		IsTargetVisible,
		IsWaitingForConversation,
		ManualInterrupt,
		MoveTo,
		Overwatch,
		PerformArrest,
		PlayAct,
		PlayAnimation,
		Relocate,
		RequestArrest,
		RequestLostTargetInvestigation,
		ReserveCover,
		ResetRelocateTimer,
		RevealPlayer,
		See,
		SomeIsApproachingLostTarget,
		StopAct,
		Stunned,
		Target,
		TargetInitialWaypoint,
		TurnTo,
		WaitForAnimation,
		WaitForWaypoint
	}

	/// <summary>
	/// A new tree of the given type whose actions run on the agent, a BABehaviorLib_AgentBlueprint.
	/// </summary>
	public static Tree InstantiateTree(TreeType type, IAgent agent)
	{
		BABehaviorLib_AgentBlueprint a = (BABehaviorLib_AgentBlueprint)agent;
		Node root = (type == TreeType.Guard) ? GuardTree(a) : CivilianTree(a);
		return new Tree(agent, new Parallel(Act(ActionType.ManualInterrupt, a.TickManualInterruptAction), root));
	}

	static Node GuardTree(BABehaviorLib_AgentBlueprint a)
	{
		return new Selector(
			// Held while stunned.
			Act(ActionType.Stunned, a.TickStunnedAction),
			// A hostile target: draw the gun first.
			In(ContextType.Holster, new Sequence(
				Act(ActionType.IsTargetHostile, a.TickIsTargetHostileAction),
				Act(ActionType.IsGunHolstered, a.TickIsGunHolsteredAction),
				Act(ActionType.DrawGun, a.TickDrawGunAction),
				Act(ActionType.WaitForAnimation, a.TickWaitForAnimationAction))),
			// Fight from cover while the target is still seen.
			In(ContextType.CombatCover, new Sequence(
				Act(ActionType.IsTargetHostile, a.TickIsTargetHostileAction),
				Act(ActionType.InCover, a.TickInCoverAction),
				Act(ActionType.HasSeenTargetRecently, a.TickHasSeenTargetRecentlyAction))),
			// An armed target: take cover near the combat position.
			In(ContextType.CoverState, new Sequence(
				Act(ActionType.IsTargetHostile, a.TickIsTargetHostileAction),
				Act(ActionType.IsTargetArmed, a.TickIsTargetArmedAction),
				Act(ActionType.FindCover, a.TickFindCoverAction),
				Act(ActionType.ReserveCover, a.TickReserveCoverAction),
				Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
				Act(ActionType.EnterCover, a.TickEnterCoverAction))),
			// Fight: hold within 2 units of the combat position, strafe to it within 10, run to it
			// from farther.
			In(ContextType.Combat, new Sequence(
				Act(ActionType.IsTargetHostile, a.TickIsTargetHostileAction),
				Act(ActionType.HasSeenTargetRecently, a.TickHasSeenTargetRecentlyAction),
				new Selector(
					Act(ActionType.CheckCombatMoveDistance, a.TickCheckCombatMoveDistanceAction, null, 2f),
					new Sequence(
						Act(ActionType.CheckCombatMoveDistance, a.TickCheckCombatMoveDistanceAction, null, 10f),
						Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction, "Strafe")),
					Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction, "Run", 1f)))),
			// The hostile target has not been seen for a while: search for it.
			new Sequence(
				Act(ActionType.IsTargetHostile, a.TickIsTargetHostileAction),
				Act(ActionType.RequestLostTargetInvestigation, a.TickRequestLostTargetInvestigationAction),
				Act(ActionType.ClearTarget, a.TickClearTargetAction)),
			// A hostile in sight: stop any act, target it, call it out to the guards around.
			In(ContextType.SeeHostile, new Sequence(
				Act(ActionType.See, a.TickSeeAction),
				new Selector(
					Act(ActionType.StopAct, a.TickStopActAction),
					In(ContextType.TargetHostile, Act(ActionType.Target, a.TickTargetAction))),
				Act(ActionType.EnterCombatBark, a.TickEnterCombatBarkAction),
				Act(ActionType.RevealPlayer, a.TickRevealPlayerAction))),
			// A friend fights someone in sight: take on his target.
			In(ContextType.SeeFriendlyHostile, new Sequence(
				Act(ActionType.See, a.TickSeeAction),
				In(ContextType.TargetFriendly, Act(ActionType.Target, a.TickTargetAction)))),
			// Orders, one branch per kind; FinishOrder hands over to the follow-up order.
			In(ContextType.FollowOrder, new Sequence(
				Act(ActionType.HasOrder, a.TickHasOrderAction),
				new Selector(
					In(ContextType.ApproachArrestOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					In(ContextType.PerformArrestOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.PerformArrest, a.TickPerformArrestAction),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction),
						Act(ActionType.ClearOrder, a.TickClearOrderAction))),
					In(ContextType.ApproachLostTargetOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
						In(ContextType.LookAroundAnimation, Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction)),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					In(ContextType.OverwatchOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.Overwatch, a.TickOverwatchAction),
						In(ContextType.LookForwardAnimation, Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction)),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					In(ContextType.InvestigateDeadBodyByOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
						Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					In(ContextType.TurnOffAlarmOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						In(ContextType.InteractWithKeypadAnimation, Act(ActionType.TurnTo, a.InitTurnToAction, a.TickTurnToAction)),
						In(ContextType.InteractWithKeypadAnimation, Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction)),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					In(ContextType.RunToOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						In(ContextType.RunToPosition, Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction)),
						Act(ActionType.FinishOrder, a.TickFinishOrderAction))),
					// The search goes on, cell after cell, until the coordinator ends the
					// investigation.
					In(ContextType.InvestigateByOrder, new Sequence(
						Act(ActionType.HasOrder, a.TickHasOrderAction),
						Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
						In(ContextType.LookAroundAnimation, Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction)),
						Act(ActionType.InvestigationDone, a.TickInvestigationDoneAction)))))),
			// Someone to arrest in sight: target him and ask for the arrest.
			In(ContextType.TargetArrest, new Sequence(
				Act(ActionType.Target, a.TickTargetAction),
				Act(ActionType.RequestArrest, a.TickRequestArrestAction))),
			// A friend arrests someone in sight: back him up from a combat position.
			In(ContextType.SeeFriendlyArrest, new Sequence(
				Act(ActionType.See, a.TickSeeAction),
				In(ContextType.TargetFriendly, Act(ActionType.Target, a.TickTargetAction)),
				In(ContextType.CombatCover, Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction)))),
			// A threatening target is kept while seen lately, then dropped.
			new Sequence(
				Act(ActionType.IsTargetThreatening, a.TickIsTargetThreateningAction),
				new Selector(
					Act(ActionType.HasSeenTargetRecently, a.TickHasSeenTargetRecentlyAction),
					Act(ActionType.ClearTarget, a.TickClearTargetAction))),
			// A trespasser or lockpicker seen lately: face him and follow.
			In(ContextType.FollowCriminal, new Sequence(
				Act(ActionType.See, a.TickSeeAction),
				Act(ActionType.TurnTo, a.InitTurnToAction, a.TickTurnToAction),
				Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction))),
			// Something curious: wait for the turn towards it.
			In(ContextType.RotateTo, new Sequence(
				Act(ActionType.HasCuriousInvestigation, a.TickHasCuriousInvestigationAction),
				Act(ActionType.WaitForAnimation, a.TickWaitForAnimationAction),
				Act(ActionType.FinishCuriousInvestigation, a.TickFinishCuriousInvestigationAction))),
			// Something suspicious: walk there and look around.
			In(ContextType.CheckSuspicion, new Sequence(
				Act(ActionType.HasSuspiciousInvestigation, a.TickHasSuspiciousInvestigationAction),
				Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
				In(ContextType.LookAroundAnimation, Act(ActionType.PlayAnimation, a.InitPlayAnimationAction, a.TickPlayAnimationAction)),
				Act(ActionType.FinishSuspiciousInvestigation, a.TickFinishSuspiciousInvestigationAction))),
			// Reinforcements with nothing left to do leave the level.
			In(ContextType.MoveToNearestDespawner, new Sequence(
				Act(ActionType.IsReinforcement, a.TickIsReinforcementAction),
				Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
				Act(ActionType.Despawn, a.TickDespawnAction))),
			Waiting(a),
			Patrol(a),
			Act(ActionType.Idle, a.TickIdleAction));
	}

	static Node CivilianTree(BABehaviorLib_AgentBlueprint a)
	{
		return new Selector(
			Act(ActionType.Stunned, a.TickStunnedAction),
			// Fleeing: run to the despawner the flee order points at and leave the level.
			In(ContextType.RunToOrder, new Sequence(
				Act(ActionType.HasOrder, a.TickHasOrderAction),
				In(ContextType.RunToPosition, Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction)),
				Act(ActionType.ClearOrder, a.TickClearOrderAction),
				Act(ActionType.Despawn, a.TickDespawnAction))),
			// Special civilians face the player they notice.
			In(ContextType.IsSpecialCivilian, new Sequence(
				Act(ActionType.IsCivilian, a.TickIsCivilianAction),
				In(ContextType.TurnTowardsPlayer, Act(ActionType.See, a.TickSeeAction)),
				In(ContextType.TurnTowardsPlayer, Act(ActionType.TurnTo, a.InitTurnToAction, a.TickTurnToAction)))),
			// Citizens flee from a hostile in sight.
			In(ContextType.CitizenIsCivilian, new Sequence(
				Act(ActionType.IsCivilian, a.TickIsCivilianAction),
				In(ContextType.SeeHostile, Act(ActionType.See, a.TickSeeAction)),
				Act(ActionType.Flee, a.TickFleeAction))),
			Waiting(a),
			Patrol(a),
			Act(ActionType.Idle, a.TickIdleAction));
	}

	/// <summary>
	/// Waiting for a conversation: stand, and face the player once he is noticed.
	/// </summary>
	static Node Waiting(BABehaviorLib_AgentBlueprint a)
	{
		return new Selector(
			In(ContextType.TurnTowardsPlayer, new Sequence(
				Act(ActionType.IsWaitingForConversation, a.TickIsWaitingForConversationAction),
				Act(ActionType.See, a.TickSeeAction),
				Act(ActionType.TurnTo, a.InitTurnToAction, a.TickTurnToAction))),
			new Sequence(
				Act(ActionType.IsWaitingForConversation, a.TickIsWaitingForConversationAction),
				Act(ActionType.Idle, a.TickIdleAction)));
	}

	/// <summary>
	/// Patrol: walk to the target waypoint (the route's first one again once the route has ended),
	/// turn as it says, wait there and go on to the next.
	/// </summary>
	static Node Patrol(BABehaviorLib_AgentBlueprint a)
	{
		return In(ContextType.Move, new Sequence(
			new Selector(
				Act(ActionType.HasWaypoint, a.TickHasWaypointAction),
				Act(ActionType.TargetInitialWaypoint, a.TickTargetInitialWaypointAction)),
			Act(ActionType.MoveTo, a.InitMoveToAction, a.TickMoveToAction),
			new Selector(
				Act(ActionType.IgnoreWaypointRotation, a.TickIgnoreWaypointRotationAction),
				Act(ActionType.TurnTo, a.InitTurnToAction, a.TickTurnToAction)),
			Act(ActionType.WaitForWaypoint, a.InitWaitForWaypointAction, a.TickWaitForWaypointAction)));
	}

	static ActionNode Act(ActionType id, ActionHandler tick)
	{
		return new ActionNode((int)id, null, 0f, null, tick, null);
	}

	static ActionNode Act(ActionType id, ActionHandler tick, string stringParameter, float floatParameter)
	{
		return new ActionNode((int)id, stringParameter, floatParameter, null, tick, null);
	}

	static ActionNode Act(ActionType id, ActionHandler init, ActionHandler tick, string stringParameter = null, float floatParameter = 0f)
	{
		return new ActionNode((int)id, stringParameter, floatParameter, init, tick, null);
	}

	static Node In(ContextType context, Node node)
	{
		node.Context = (int)context;
		return node;
	}
}
