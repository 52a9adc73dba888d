/*
 * Tutorial step that shows the sneaking prompt when it starts and ends as soon as the player
 * enters any objective trigger. Trigger tags are not checked here, so whichever trigger routes to
 * this logic completes it after the prompt fades out.
 */
using Lean.Pool;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Agent_Sneak : TutorialObjectiveLogic
{
    public Tutorial_Agent_Sneak(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        // The prompt has no buttons, so only the trigger below can end this step.
        CreatePrompt(PopupButton.None, "PromptAgentSneak", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
        AnnounceLogicStarted();
    }

    public override void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        base.Check_HasEnteredTrigger(objectiveTrigger);

        FinishAfterFadeOut();
    }
}
