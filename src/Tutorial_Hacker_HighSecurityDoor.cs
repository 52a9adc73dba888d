/*
 * Shows one prompt on start and finishes once the password nuker's brute-force attack has
 * completed. On each tick RunTimer reaches the nuker through the mission controller and waits
 * while its hackingToy is null. ChangeState supports only State.First.
 */
using System.Linq;
using UnityEngine;

public class Tutorial_Hacker_HighSecurityDoor : TutorialObjectiveLogicWithStates {

	public Tutorial_Hacker_HighSecurityDoor( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		ChangeState( State.First );
	}

	protected override void RunTimer() {
		base.RunTimer();

		// hackingToy is null until the toy exists, so the early return just skips this tick.
		var passwordNuker = GameInfoHelper.GetMyMissionController().GetComponentInChildren<OpenPasswordNuker>().hackingToy;
		if( passwordNuker == null ) {
			return;
		}

		// The true argument includes inactive children, and the first brute-force component is
		// taken; First throws if there is none.
		var openPasswordNuker = passwordNuker.GetComponentsInChildren<PasswordNukerBruteForceAttack>( true ).First();

		if( state == State.First && openPasswordNuker.hasFinishedBruteForceAttack ) {
			FinishAfterFadeOut();
		}
	}

	protected override void ChangeState( State newState ) {
		base.ChangeState( newState );

		switch( newState ) {
			case State.First:
				CreatePrompt( PopupButton.None, "PromptHackerHighSecurityDoor1", "Door", string.Empty, 
				              PopupBackgroundTutorial.BackgroundWidth.Normal, 
				              currentCounterNr, maxCounterNr );
				break;
			// Any other state only logs an error and shows no prompt.
			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}

}
