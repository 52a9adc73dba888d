/*
 * After the node's delay, and only in local playback with an instantiated MusicController,
 * StartMusic sets CurrentMTCID to the node's MusicID and StopMusic sets it to null.
 */
using UnityEngine;
using Audio.Music;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.StopMusic)]
[CNodeLogicBinding(NodeType = CName.StartMusic)]
public class CNodeLogicStartStopMusic : CNodeLogicTimerGeneric {
	protected override void Fire() {
		if(!PlaybackContext.IsLocal) return;
		if(!MusicController.IsInstantiated) return;

		if(Node.TypeName == CName.StartMusic) {
			MusicController.Instance.CurrentMTCID = Node.GetParameter(CName.MusicID).StringValue;
		} else {
			MusicController.Instance.CurrentMTCID = null;
		}
	}

	public override float Delay {
		get {
			return Node.GetSecondsFromParameter(CName.Delay);
		}
	}
}
