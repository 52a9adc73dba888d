/// <summary>
/// Shows the map prompt on start, then polls on each tick and fades the step out once the hacker's
/// active view is the tactical map.
/// </summary>
public class Tutorial_Hacker_SwapToTacticalMap : TutorialObjectiveLogic {

	public Tutorial_Hacker_SwapToTacticalMap( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerSwapToMap", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );

		AnnounceLogicStarted();
	}

	protected override void RunTimer() {
		base.RunTimer();

		// The view is polled rather than observed through an event, so only the view current at
		// each tick matters.
		if( HackersControls.instance.activeMCView == MC_View.TacticalMap ) {
			FinishAfterFadeOut();
		}
	}
}
