/*
 * Fades the screen to or from black over the node's FadeTime in seconds and reports when it has
 * finished. Without WaitUntilDone the node is done at once. With it, the node asks for
 * synchronisation on start and is done once the accumulated time reaches the duration.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.FadeOut)]
[CNodeLogicBinding(NodeType = CName.FadeIn)]
public class CNodeLogicFade : CNodeLogic {
	private float _elapsedTime;
	private float _duration;
	private bool _isDone;
	private bool _synchronizeOnStart;

	public override void Start(float elapsedTime) {
		_elapsedTime = elapsedTime;
		_duration = Node.GetSecondsFromParameter(CName.FadeTime);
		if(!Node.GetParameter(CName.WaitUntilDone).BoolValue) {
			_isDone = true;
		} else {
			_synchronizeOnStart = true;
		}

		// In non-local playback the fade is shown only for the MC role when the structure allows
		// the cinematic for the hacker and the context is displayed; in local playback it is
		// always shown.
		if ( PlaybackContext.IsLocal == false ) 
		{
			if ( GameInfo.gameRole == GameRole.MC && PlaybackContext.NodeStructure.Meta.ShowCinematicForHacker && PlaybackContext.IsDisplayed ) {
				var direction = Node.TypeName == CName.FadeIn ? FadeScreen.Direction.FromColor : FadeScreen.Direction.ToColor;
                ScreenEffects.FadeScreen.Fade(direction, _duration, Color.black);
            }
		}
        else 
		{
			var direction = Node.TypeName == CName.FadeIn ? FadeScreen.Direction.FromColor : FadeScreen.Direction.ToColor;
			ScreenEffects.FadeScreen.Fade(direction, _duration, Color.black);
		}
		
		// FadedOut is set whether or not the fade was shown on this machine.
		PlaybackContext.FadedOut = Node.TypeName == CName.FadeOut;
    }
	public override bool SynchronizeOnStart {
		get {
			return _synchronizeOnStart;
		}
	}
	public override bool IsDone {
		get {
			return _isDone;
		}
	}

	/// <summary>
	/// Time starts from the elapsedTime given to Start, so a late start counts time already passed;
	/// for example, with a duration of 2 and 0.5 already elapsed, the node is done after 1.5 more
	/// seconds.
	/// </summary>
	public override void Update(float deltaTime) {
		_elapsedTime += deltaTime;

		if(_elapsedTime >= _duration) {
			_isDone = true;
		}
	}
}
