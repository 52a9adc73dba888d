/*
 * After the node's delay, sets the minimum state of the AI awareness music track. This happens
 * only in local playback with an instantiated MusicController that has that track.
 */
using UnityEngine;
using Audio.Music;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.SetMinimumMusicIntensity)]
public class CNodeLogicMusic : CNodeLogicTimerGeneric {
	public override float Delay {
		get {
			return Node.GetSecondsFromParameter(CName.Delay);
		}
	}

	protected override void Fire() {
		if(!PlaybackContext.IsLocal) return;
		if(!MusicController.IsInstantiated) return;

		var track = MusicController.Instance.GetMusicTrackController<AIAwarenessMTC>();
		if(track == null) return;

		// Low, Medium and High map to the Anonymous, Alerted and Combat floors; any other
		// intensity value changes nothing.
		var intensity = Node.GetParameter(CName.MusicIntensity).EnumValue;
		switch(intensity) {
			case CName.Low:
				track.SetMinimumMusicState(AIAwarenessMTC.MusicState.Anonymous);
				break;
			case CName.Medium:
				track.SetMinimumMusicState(AIAwarenessMTC.MusicState.Alerted);
				break;
			case CName.High:
				track.SetMinimumMusicState(AIAwarenessMTC.MusicState.Combat);
				break;
		}
	}
}
