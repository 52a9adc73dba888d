/*
 * Closing step of the hacker tutorial. It shows a buttonless prompt and finishes after the
 * fade-out once timeActive reaches timeToClose.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Tutorial_Hacker_FinishedTutorial : TutorialObjectiveLogic
{
    /// <summary>
    /// Seconds, compared against timeActive in RunTimer.
    /// </summary>
    float timeToClose = 5f;

    public Tutorial_Hacker_FinishedTutorial(Objective.Owner owner, string objectiveIdPar)
        : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        CreatePrompt(PopupButton.None, "PromptHackerFinishedTutorial", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);

        AnnounceLogicStarted();
    }

    protected override void RunTimer()
    {
        base.RunTimer();

        // Checked on every tick, so the step ends on the first tick where timeActive reaches 5.
        if (timeActive >= timeToClose)
        {
            FinishAfterFadeOut();
        }
    }
}
