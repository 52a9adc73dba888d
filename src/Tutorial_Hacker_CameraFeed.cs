/*
 * One-button prompt about the camera feed. Hacker view switching is blocked from construction
 * until the prompt has closed. Pressing OK fades the prompt out, and PromptClosed then re-allows
 * switching and finishes the step.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Hacker_CameraFeed : TutorialObjectiveLogic
{
    public Tutorial_Hacker_CameraFeed(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        HackersControls.instance.notAllowedToSwitchView = true;
    }

    public override void OnStart()
    {
        base.OnStart();

        CreatePrompt(PopupButton.One, "PromptHackerCameraFeed", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
		
        AnnounceLogicStarted();
    }


    protected override void OkButtonPressedEvent()
    {
        base.OkButtonPressedEvent();

        ClosePromptAfterFadeOut();
    }

    public override void PromptClosed()
    {
        base.PromptClosed();

        // Switching is unblocked before Finish, so the next step starts with switching allowed.
        HackersControls.instance.notAllowedToSwitchView = false;

        Finish();
    }
}
