/*
 * Walks the player through the network view in five prompt states: an intro, moving to another
 * node, scrolling, zooming and re-centering on the player. Entering a state records its baseline
 * (node, scroll position or zoom size), and RunTimer closes that prompt once the baseline changes.
 * The last state ends on the CenteredViewOnPlayer event instead; the constructor subscribes to it,
 * and both the handler and Dispose unsubscribe.
 */
using UnityEngine;


public class Tutorial_Hacker_NetworkView : TutorialObjectiveLogicWithStates {

	/// <summary>
	/// This is compared with a squared distance, so the scroll view must move more than about 0.32
	/// units, the square root of 0.1.
	/// </summary>
	private const float magDistDiffToDetect = 0.1f;
	/// <summary>
	/// Serves both as the UI blockers' fade-out duration and as how long the intro prompt stays up.
	/// </summary>
	private float timeToAnnounceOnlineState = 2;

	private NetworkViewIconInfo originalNode;

	private Camera networkViewCamera;

	private float delayOnFinishingMovement = 2.0f;
	private float timeWhenMoved;
	private bool isOnMovementTimer;
	private float timeWhenFinishedMovement;

	private Vector3 originalScrollViewPos;
	private UIScrollView networkViewScrollView;
	
	private float originalZoomScale;
	

	/// <summary>
	/// The camera may not exist yet; RunTimer fetches it later if it is still null here.
	/// </summary>
	public Tutorial_Hacker_NetworkView( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		originalNode = HackersControls.instance.CurrentHackerNode;
		if( GameInfoHelper.GetNetworkViewCamera() != null ) {
			networkViewCamera = GameInfoHelper.GetNetworkViewCamera().camera;
		}

		HackersControls.instance.CenteredViewOnPlayer += CenteredViewOnPlayer;
	}

	public override void OnStart() {
		base.OnStart();

		ChangeState( State.First );

		// Disable the ui blocker from the network view, so it doesn't interfere with what's happening here
		var uiBlockers = Mission00_Mexico.GetUIBlockers( UIBlocker.Position.NetworkView );
		foreach( var uiBlocker in uiBlockers ) {
			uiBlocker.FadeOutAndDisable( timeToAnnounceOnlineState );
		}

		HackersControls.instance.CurrentHackerNode.CenterNetworkViewCamera();
	}

	protected override void RunTimer() {
		base.RunTimer();

		if( networkViewCamera == null ) {
			networkViewCamera = GameInfoHelper.GetNetworkViewCamera().camera;
		}

		// Example: with the value 2, the intro prompt closes from the first tick on which
		// timeActive reaches 2.0.
		if( state == State.First && timeActive >= timeToAnnounceOnlineState ) {
			ClosePromptAfterFadeOut();
		}

		// originalNode is reset when State.Second is entered, so only a move made during that
		// state counts; the prompt then closes 2 seconds after the move.
		if( !isOnMovementTimer && state == State.Second && HackersControls.instance.CurrentHackerNode != originalNode ) {
			isOnMovementTimer = true;
			timeWhenFinishedMovement = timeActive;
		}

		if( isOnMovementTimer && timeActive >= (timeWhenFinishedMovement + delayOnFinishingMovement) ) {
			ClosePromptAfterFadeOut();
			isOnMovementTimer = false;
		}

		// Check scrolling
		if( state == State.Third  ) {
			// Example: a move of 0.4 units gives a squared distance of 0.16, which is above 0.1
			// and closes the prompt; a move of 0.3 gives 0.09 and does not.
			if( ( networkViewScrollView.transform.position - originalScrollViewPos ).sqrMagnitude > magDistDiffToDetect ) {
				Debug.Log( networkViewScrollView.transform.position + " " + originalScrollViewPos + " " + ( networkViewScrollView.transform.position - originalScrollViewPos ).sqrMagnitude );
				ClosePromptAfterFadeOut();
			}
		}

		if( state == State.Fourth ) {
			// Any change from the size stored on entering State.Fourth counts, whether zooming in
			// or out.
			if( networkViewCamera.orthographicSize != originalZoomScale ) {
				ClosePromptAfterFadeOut();
			}
		}
	}

	/// <summary>
	/// Reacts only in State.Fifth; earlier centering events are ignored and the subscription stays
	/// in place.
	/// </summary>
	private void CenteredViewOnPlayer() {
		if( state == State.Fifth ) {
			HackersControls.instance.CenteredViewOnPlayer -= CenteredViewOnPlayer;
			
			FinishAfterFadeOut();
		}
	}

	public override void Dispose() {
		base.Dispose();
		// Removing a handler that is no longer subscribed has no effect, so this is harmless after
		// the handler has already unsubscribed.
		HackersControls.instance.CenteredViewOnPlayer -= CenteredViewOnPlayer;
	}
	protected override void ChangeState( State newState ) {
		base.ChangeState( newState );

		switch( newState ) {
			case State.First:
				CreatePrompt( PopupButton.None, "PromptHackerNetworkView1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				break;
			case State.Second:
				CreatePrompt( PopupButton.None, "PromptHackerNetworkView2", "HASymbiote-1", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				originalNode = HackersControls.instance.CurrentHackerNode;
				break;
			case State.Third:
				CreatePrompt( PopupButton.None, "PromptHackerNetworkView3", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				// The scroll view is found under the camera's object, and its position becomes the
				// baseline checked in RunTimer.
				networkViewScrollView = networkViewCamera.gameObject.GetComponentInChildren<UIScrollView>();
				originalScrollViewPos = networkViewScrollView.transform.position;
				break;
			case State.Fourth:
				CreatePrompt( PopupButton.None, "PromptHackerNetworkView4", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				originalZoomScale = networkViewCamera.orthographicSize;
				break;
			case State.Fifth:
				CreatePrompt( PopupButton.None, "PromptHackerNetworkView5", "HASymbiote-1", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr );
				break;
			default:
				Debug.LogError( "Moved to a state unsupported by this logic!" );
				break;
		}
	}

}
