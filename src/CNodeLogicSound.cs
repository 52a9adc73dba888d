/*
 * After the node's delay, plays or stops the named sound through MusicController; nothing happens
 * when the controller is not instantiated or the sound name is empty.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.PlaySound)]
[CNodeLogicBinding(NodeType = CName.StopSound)]
public class CNodeLogicSound : CNodeLogicTimerGeneric {
	public override float Delay {
		get {
			return Node.GetSecondsFromParameter(CName.Delay);
		}
	}

	protected override void Fire() {
		if(!Audio.Music.MusicController.IsInstantiated) return;

		var soundName = Node.GetParameter(CName.Sound).StringValue;
		if(string.IsNullOrEmpty(soundName)) return;

		switch(Node.TypeName) {
			case CName.PlaySound:
				// The second argument is true only when this logic has no Parent.
				Audio.Music.MusicController.Instance.PlaySound(soundName, Parent == null);
				break;
			case CName.StopSound:
				Audio.Music.MusicController.Instance.StopSound(soundName, Parent == null);
			break;
		}
	}
}
