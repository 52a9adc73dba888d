/*
 * Pager variant of the switch-to-hacker step. It shows its own prompt on start and finishes on the
 * first side switch, whichever direction that switch goes.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Agent_SwitchHackerPager : Tutorial_SwitchToOther
{
    public Tutorial_Agent_SwitchHackerPager(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        CreatePrompt(PopupButton.None, "PromptAgentSwitchHackerPager", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
    }

    protected override void HackerSideSwitched(bool isHackerViewActive)
    {
        base.HackerSideSwitched(isHackerViewActive);
        // Called after the base handler has processed the switch, so the base reaction still runs
        // before the step ends.
        Finish();
    }
}
