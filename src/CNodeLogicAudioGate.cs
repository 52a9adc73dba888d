/*
 * Binds OpenAudioGate and CloseAudioGate nodes to the timer-based logic, taking the delay in
 * seconds from the node's Delay parameter.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;
using Assets.Resources.Scripts.Internal.Playback.Nodes;

[CNodeLogicBinding(NodeType = CName.OpenAudioGate)]
[CNodeLogicBinding(NodeType = CName.CloseAudioGate)]
public class CNodeLogicAudioGate : CNodeLogicTimerGeneric {
	public override float Delay {
		get {
			return Node.GetSecondsFromParameter(CName.Delay);
		}
	}

	protected override void Fire() {
	}
}
