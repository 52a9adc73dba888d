/*
 * Security-door variant of the switch-to-hacker step. The constructor turns view switching on, and
 * the first switch turns it back off before finishing. In single player it also stops the
 * objective screen from limiting itself to same-role objectives.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Tutorial_Agent_SwitchHackerSecDoor : Tutorial_SwitchToOther
{
    public Tutorial_Agent_SwitchHackerSecDoor(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        // Enabled in the constructor so switching is possible before OnStart shows the prompt.
        PlayerControls.instance.SwitchingViewEnabled = true;
    }

    public override void OnStart()
    {
        base.OnStart();
        CreatePrompt(PopupButton.None, "PromptAgentSwitchHackerSecDoor", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
    }

    [SuppressMessage("ReSharper", "JoinNullCheckWithUsage")]
    protected override void HackerSideSwitched(bool isHackerViewActive)
    {
        base.HackerSideSwitched(isHackerViewActive);

        // Locks switching again once this step's one switch has happened.
        PlayerControls.instance.SwitchingViewEnabled = false;

        if (GameInfo.IsSingle())
        {
            ObjectiveMessageScreen.instance.LimitToSameRoleObjectives = false;
        }
        Finish();
    }
}
