/// <summary>
/// Shows a switch prompt on start and finishes the step, without a fade, on the first side switch
/// reported through HackerSideSwitched.
/// </summary>
public class Tutorial_Hacker_SwitchAgentAfterPager : Tutorial_SwitchToOther {

	public Tutorial_Hacker_SwitchAgentAfterPager( Objective.Owner owner, string objectiveIdPar ) : base(owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerSwitchAgentAfterPager", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );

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
