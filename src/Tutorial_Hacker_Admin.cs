/*
 * Hacker admin tutorial. OnStart re-enables the admin, disables the admin AI coordinator component
 * and enters State.First. That shows a one-button prompt, places the admin at its start node and
 * centres the network view there. OK in State.First closes the prompt, and OK in State.Second
 * finishes the step.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Tutorial_Hacker_Admin : TutorialObjectiveLogicWithStates
{
    public Tutorial_Hacker_Admin(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        InfoLevel.instance.DisableAdmin = false;

        // Disabling the coordinator component keeps its updates from running during this step.
        AdminAICoordinator.instance.enabled = false;
        ChangeState(State.First);
    }

    protected override void OkButtonPressedEvent()
    {
        base.OkButtonPressedEvent();
        if (state == State.First)
        {
            ClosePromptAfterFadeOut();
        }

        if (state == State.Second)
        {
            FinishAfterFadeOut();
        }
    }


    protected override void ChangeState(State newState)
    {
        base.ChangeState(newState);

        switch (newState)
        {
            case State.First:
                CreatePrompt(PopupButton.One, "PromptHackerAdmin1", "AdminInitial", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);

				AdminMovementManager.instance.PlaceAdminToStartNode();

                // The start node can be null after placement, so the camera is centred only when
                // one exists.
                if (AdminMovementManager.instance.CurrentNode != null)
                {
                    AdminMovementManager.instance.CurrentNode.CenterNetworkViewCamera();
                }
                break;
            case State.Second:
                CreatePrompt(PopupButton.One, "PromptHackerAdmin2", "AdminInitial", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
                break;
            default:
                Debug.LogError("Moved to a state unsupported by this logic!");
                break;
        }
    }
}
