/*
 * Teaches selecting a specific network node. OnStart enters State.First, finds the icon whose
 * nodeName is Door_Trailer_1, pulses it and centres the network view on it. Re-pulsing on each
 * OnPulseFinished keeps the icon pulsing until RunTimer sees it selected. Selection closes the
 * prompt and stops the pulse. OK in State.Second finishes.
 */
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Hacker_ClickOnDoorNode : TutorialObjectiveLogicWithStates
{
    protected NetworkViewIconInfo nodeIcon;

    private NetworkViewSelection networkViewSelection;

    public Tutorial_Hacker_ClickOnDoorNode(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        // Kept so RunTimer can compare its current node with the target icon on each tick.
        networkViewSelection = NetworkViewLayout.instance.GetComponent<NetworkViewSelection>();
    }


    public override void OnStart()
    {
        base.OnStart();
        ChangeState(State.First);

        // LINQ First throws when no icon has this name, so the level must contain that node.
        nodeIcon = NetworkViewLayout.instance.GetNetworkViewButtonsList().First(icon => icon.nodeName == "Door_Trailer_1");
        nodeIcon.OnPulseFinished += NodeIconOnOnPulseFinished;
        nodeIcon.PulseIcon();
        nodeIcon.CenterNetworkViewCamera();
    }

    public override void Dispose()
    {
        base.Dispose();
        // nodeIcon stays null if OnStart never assigned it, so cleanup is skipped in that case.
        if (nodeIcon == null) return;
        nodeIcon.PulseReset();
        nodeIcon.OnPulseFinished -= NodeIconOnOnPulseFinished;
    }

    /// <summary>
    /// Restarting on every finished pulse makes the pulse loop until the handler is removed.
    /// </summary>
    private void NodeIconOnOnPulseFinished()
    {
        nodeIcon.PulseIcon();
    }

    protected override void RunTimer()
    {
        base.RunTimer();

        // Polled per tick. Removing the handler here stops the pulse loop, and the repeat removal
        // in Dispose is harmless for a handler already removed.
        if (state == State.First && networkViewSelection.currentNode == nodeIcon)
        {
            ClosePromptAfterFadeOut();

            nodeIcon.PulseReset();
            nodeIcon.OnPulseFinished -= NodeIconOnOnPulseFinished;
        }
    }

    protected override void OkButtonPressedEvent()
    {
        base.OkButtonPressedEvent();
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
				CreatePrompt(PopupButton.None, "PromptHackerClickOnDoorNode1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				// The one-button prompt is what lets OkButtonPressedEvent end the step.
				CreatePrompt(PopupButton.One, "PromptHackerClickOnDoorNode2", "Door", "IconSecurityDoorLocked", PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;

			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
