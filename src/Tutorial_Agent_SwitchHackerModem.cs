/*
 * Tutorial step that asks the agent to switch to the hacker view at the modem. The first side
 * switch finishes it at once, without a fade-out. The switch direction flag is not inspected.
 */
using Lean.Pool;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Agent_SwitchHackerModem : Tutorial_SwitchToOther
{
    public Tutorial_Agent_SwitchHackerModem(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
    }

    public override void OnStart()
    {
        base.OnStart();
        CreatePrompt(PopupButton.None, "PromptAgentSwitchHackerModem", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
    }

    protected override void HackerSideSwitched(bool isHackerViewActive)
    {
        base.HackerSideSwitched(isHackerViewActive);
        // Finish is called directly, so the step ends without waiting for the prompt to fade.
        Finish();
    }
}
