/*
 * Takedown tutorial. OnStart subscribes to the footprint manager's takedown event, and Dispose
 * unsubscribes. The first trigger entered shows the prompt once. Any AI takedown, lethal or not,
 * finishes the step after the fade-out, even if the prompt was never shown.
 */
using Lean.Pool;
using UnityEngine;

public class Tutorial_Agent_Takedown : TutorialObjectiveLogic
{
    /// <summary>
    /// Makes sure the prompt is created only once, however many triggers are entered.
    /// </summary>
    private bool hasEnteredTrigger;

    public Tutorial_Agent_Takedown(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        AnnounceLogicStarted();
        FootprintManager.instance.AITakeDownEvent += InstanceOnAiTakeDownEvent;
    }

    public override void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        base.Check_HasEnteredTrigger(objectiveTrigger);

        if (!hasEnteredTrigger)
        {
            CreatePrompt(PopupButton.None, "PromptAgentTakedown", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
            hasEnteredTrigger = true;
        }
    }

    /// <summary>
    /// isLethal is ignored, so both kinds of takedown complete the step.
    /// </summary>
    private void InstanceOnAiTakeDownEvent(GameObject sender, bool isLethal)
    {
        FinishAfterFadeOut();
    }

    public override void Dispose()
    {
        base.Dispose();
        FootprintManager.instance.AITakeDownEvent -= InstanceOnAiTakeDownEvent;
    }
}
