/// <summary>
/// Shows the first switch prompt and turns on view switching in OnStart, then finishes the step
/// without a fade on the first side switch reported through HackerSideSwitched.
/// </summary>
public class Tutorial_Hacker_SwitchAgentInitial : Tutorial_SwitchToOther {

	public Tutorial_Hacker_SwitchAgentInitial( Objective.Owner owner, string objectiveIdPar ) : base(owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerSwitchAgentInitial", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );

		// Enable switching
		PlayerControls.instance.SwitchingViewEnabled = true;

		AnnounceLogicStarted();
	}

	/// <summary>
	/// Either direction of switch finishes the step; isHackerViewActive is only passed on to the
	/// base.
	/// </summary>
	protected override void HackerSideSwitched( bool isHackerViewActive ) {
		base.HackerSideSwitched( isHackerViewActive );

		Finish();
	}

}
