/// <summary>
/// Shows the swap prompt on start, then polls on each tick and fades the step out once the hacker's
/// active view is the camera feed.
/// </summary>
public class Tutorial_Hacker_SwapToCameraFeed : TutorialObjectiveLogic {

	public Tutorial_Hacker_SwapToCameraFeed( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerSwapToCameraFeed", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );

		AnnounceLogicStarted();
	}

	protected override void RunTimer() {
		base.RunTimer();

		// The view is polled rather than observed through an event, so only the view current at
		// each tick matters.
		if( HackersControls.instance.activeMCView == MC_View.CameraFeed ) {
			FinishAfterFadeOut();
		}
	}
}
