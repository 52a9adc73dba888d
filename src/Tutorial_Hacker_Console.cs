/*
 * Hacker console tutorial. OnStart enters State.First and fades out every console UI blocker over
 * 2 seconds. The first prompt closes once timeActive reaches that time. On every tick the step
 * also finishes whenever a related pager is found in the scene, whatever the state. Pressing OK
 * finishes it too.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Hacker_Console : TutorialObjectiveLogicWithStates
{
    /// <summary>
    /// Same 2 seconds for the blocker fade and for closing the State.First prompt, so both end
    /// together.
    /// </summary>
    private float timeToAnnounceOnlineState = 2;

    public Tutorial_Hacker_Console(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        ChangeState(State.First);

        IEnumerable<UIBlocker> blockers = Mission00_Mexico.GetUIBlockers(UIBlocker.Position.Console);
        // The blocker sequence is copied to an array before the loop.
        foreach (UIBlocker blocker in blockers.ToArray())
        {
            blocker.FadeOutAndDisable(timeToAnnounceOnlineState);
        }
    }

    protected override void RunTimer()
    {
        base.RunTimer();

        if (state == State.First && timeActive >= timeToAnnounceOnlineState)
        {
            ClosePromptAfterFadeOut();
        }

        List<PagerIObject> relatedPagers;
        // Not gated by state, so a related pager ends the tutorial even during State.First.
        if (Tutorial_Hacker_Pager.IsThereARelatedPagerInScene(out relatedPagers))
        {
            FinishAfterFadeOut();
        }
    }


    [SuppressMessage("ReSharper", "ParameterHidesMember")]
    protected override void OkButtonPressedEvent()
    {
        base.OkButtonPressedEvent();
        FinishAfterFadeOut();
    }

	protected override void ChangeState(State newState)
	{
		base.ChangeState(newState);

		switch (newState)
		{
			case State.First:
				CreatePrompt(PopupButton.None, "PromptHackerConsole1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				CreatePrompt(PopupButton.One, "PromptHackerConsole2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;

			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
    }
}
