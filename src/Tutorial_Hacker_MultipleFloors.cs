/// <summary>
/// Finishes 1.5 seconds after the player is first seen on a floor other than the one recorded at
/// start. The first floor change stamps timeActive, and returning to the original floor afterwards
/// does not cancel the timer.
/// </summary>
public class Tutorial_Hacker_MultipleFloors : TutorialObjectiveLogic {

	private int originalFloor;

	private bool isOnFinishTimer;
	private float taskFinishTime;

	private float delayOnFinish = 1.5f;

	public Tutorial_Hacker_MultipleFloors( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		originalFloor = Singleton<FloorSelector>.Instance.CurrentFloor;

		CreatePrompt( PopupButton.None, "PromptHackerMultipleFloors", string.Empty, string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              currentCounterNr, maxCounterNr );

		AnnounceLogicStarted();
	}

	protected override void RunTimer() {
		base.RunTimer();

		if( ! isOnFinishTimer && originalFloor != Singleton<FloorSelector>.Instance.CurrentFloor ) {
			taskFinishTime = timeActive;
			isOnFinishTimer = true;
		}

		// Example: a change seen at timeActive 4.0 sets taskFinishTime to 4.0, so the fade-out
		// starts on the first tick at or after 5.5.
		if( isOnFinishTimer && timeActive >= taskFinishTime + delayOnFinish ) {
			FinishAfterFadeOut();
		}
	}
}
