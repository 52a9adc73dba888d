/*
 * Teaches maximizing and minimizing windows. Construction turns maximizing on, and OnStart shows
 * every highlight element under the mission controller along with a one-button prompt. Pressing OK
 * turns on the admin AI and fades the step out, and Finish hides the same highlight elements
 * again.
 */
using UnityEngine;

public class Tutorial_Hacker_MinMax : TutorialObjectiveLogic {

	private HighlightElement[] buttonHighlightElements;
	
	public Tutorial_Hacker_MinMax( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		HackersControls.instance.MaximizingEnabled = true;
	}

	public override void OnStart() {
		base.OnStart();

		// The true argument includes inactive elements, which is what lets them be switched on
		// here.
		buttonHighlightElements = DebugMissionController.instance.GetComponentsInChildren<HighlightElement>( true );
		for( int i = 0; i < buttonHighlightElements.Length; i++ ) {
			buttonHighlightElements[i].gameObject.SetActive( true );
		}

		CreatePrompt( PopupButton.One, "PromptHackerMinMax", "ControlMaxWindowUp", string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              this.currentCounterNr, this.maxCounterNr );

		AnnounceLogicStarted();
	}

	protected override void OkButtonPressedEvent() {
		base.OkButtonPressedEvent();

		// Enable admin ai
		AdminAICoordinator.instance.enabled = true;

		FinishAfterFadeOut();
	}

	/// <summary>
	/// Relies on OnStart having filled buttonHighlightElements and hides exactly the elements shown
	/// there.
	/// </summary>
	public override void Finish() {
		base.Finish();

		for( int i = 0; i < buttonHighlightElements.Length; i++ ) {
			buttonHighlightElements[i].gameObject.SetActive( false );
		}
	}
}
