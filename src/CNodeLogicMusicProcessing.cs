/*
 * After the node's delay, and only in local playback, switches music processing to the node's
 * ProcessingID with a scaled interpolation speed.
 */
using UnityEngine;
using Audio.Music;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.ChangeMusicProcessing)]
public class CNodeLogicMusicProcessing : CNodeLogicTimerGeneric {
	public override float Delay {
		get {
			return Node.GetSecondsFromParameter(CName.Delay);
		}
	}

	protected override void Fire() {
		if(!PlaybackContext.IsLocal) return;

		var processingID = Node.GetParameter(CName.ProcessingID).IntegerValue;
		// The parameter is scaled by 0.001; for example, 500 becomes 0.5.
		var interpolationSpeed = Node.GetParameter(CName.InterpolationSpeed).FloatValue * 0.001f;

		MusicController.Instance.ChangeProcessing(processingID, interpolationSpeed);
	}
}
