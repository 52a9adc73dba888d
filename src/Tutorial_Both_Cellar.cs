/*
 * Cellar step used by both roles. It announces itself on start and finishes immediately, without a
 * fade-out, when any objective trigger routed to it is entered.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Both_Cellar : TutorialObjectiveLogic
{
    public Tutorial_Both_Cellar(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        AnnounceLogicStarted();
    }

    public override void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        base.Check_HasEnteredTrigger(objectiveTrigger);
        Finish();
    }
}
