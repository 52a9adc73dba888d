/*
 * Teaches taking over the camera tagged CAMERA02 and rotating it by hand. The logic starts when
 * the camera's SpyTagHelper raises TagRequested, or when the objective looked up by a fixed guid
 * is completed. It then shows the first prompt, pans to the camera and listens for manual
 * rotations. Hacking this camera closes the first prompt, and a manual rotation in State.Second
 * finishes the step two seconds later.
 */
using UnityEngine;

public class Tutorial_Hacker_StaticCamera : TutorialObjectiveLogicWithStates {

	private const string CAMERA_TAG = "CAMERA02";
	private const float delayAfterManualUpdate = 2.0f;

	private readonly SecurityCamInteractable securityCam;
	private readonly SpyTagHelper spytagHelper;
	private bool cameraRotationManuallyUpdated;
	private float timeOfManualRotationUpdate;
	private bool canStart;

	public Tutorial_Hacker_StaticCamera( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		securityCam = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>( CAMERA_TAG );

		spytagHelper = securityCam.GetComponent<SpyTagHelper>();
		// StartTheLogic removes this handler itself, so a tag request is handled only once.
		spytagHelper.TagRequested += StartTheLogic;

		Debug.Log("Tutorial_Hacker_StaticCamera constructor");
	}

	public override void Dispose() {
		Debug.Log("Tutorial_Hacker_StaticCamera Dispose()");

		base.Dispose();
		spytagHelper.TagRequested -= StartTheLogic;

		if( securityCam != null ) {
			securityCam.RotationManuallyUpdated -= RotationManuallyUpdated;
		}
	}

	private void StartTheLogic( SpyTagHelper sender ) {
		Debug.Log("Tutorial_Hacker_StaticCamera StartTheLogic");
		spytagHelper.TagRequested -= StartTheLogic;

		ChangeState( State.First );
		Singleton<CameraFollow>.Instance.Pan( securityCam.transform.position, 0f, true );
		securityCam.RotationManuallyUpdated += RotationManuallyUpdated;
	}

	protected override void RunTimer() {
		base.RunTimer();


		// Hack
		if( !hasStarted && MissionObjectiveManager.instance.GetObjectiveByGuid("dea997c1-af48-41a9-b65a-35dc9533c3a5").status == Objective.Status.Completed ) {
			StartTheLogic( securityCam.GetComponent<SpyTagHelper>() );
		}

		// The first test requires some hacked camera to exist before it is compared with this one.
		if( hasStarted && state == State.First && NetworkViewLogic.instance.HackedCamera && NetworkViewLogic.instance.HackedCamera == securityCam ) {
			ClosePromptAfterFadeOut();
		}

		// If that objective is still active and this camera is already hacked, the step skips the
		// first prompt and goes straight to State.Second.
		if( ! hasStarted && MissionObjectiveManager.instance.GetObjectiveByGuid("dea997c1-af48-41a9-b65a-35dc9533c3a5").status == Objective.Status.Active && NetworkViewLogic.instance.HackedCamera == securityCam ) {
			AnnounceLogicStarted();
			ChangeState( State.Second );
			securityCam.RotationManuallyUpdated += RotationManuallyUpdated;
		}

		// Example: a rotation recorded at timeActive 10 finishes the step on the first tick after
		// 12.
		if( state == State.Second && cameraRotationManuallyUpdated && timeActive > timeOfManualRotationUpdate + delayAfterManualUpdate ) {
			FinishAfterFadeOut();
		}
	}

	/// <summary>
	/// Only the first rotation in State.Second sets the timestamp; rotations in other states and
	/// later rotations leave it unchanged.
	/// </summary>
	private void RotationManuallyUpdated() {
		if( ! cameraRotationManuallyUpdated && state == State.Second ) {
			cameraRotationManuallyUpdated = true;
			timeOfManualRotationUpdate = timeActive;
		}
	}

	protected override void ChangeState( State newState ) {
		base.ChangeState( newState );

		switch( newState ) {
			case State.First:
				CreatePrompt( PopupButton.None, "PromptHackerStaticCamera1", "IconCamera", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				break;
			case State.Second:
				CreatePrompt( PopupButton.None, "PromptHackerStaticCamera2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				break;
			default:
				Debug.LogError( "Moved to a state unsupported by this logic!" );
				break;
		}
	}
}
