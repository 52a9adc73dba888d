/*
 * BeginForcePosition pins a bound character at its current position through PlaybackContext; the
 * other bound type releases it.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding (NodeType = CName.EndForcePosition)]
[CNodeLogicBinding (NodeType = CName.BeginForcePosition)]
public class CNodeLogicForcePosition : CNodeLogic {
	public override void Start(float elapsedTime) {
		var bindName = Node.GetParameter (CName.Character).EnumStringValue;
		var participant = ConversationBindNames.Instance.GetParticipantFromBindName (bindName);
		if (participant == null) {
			Debug.LogError ("Could not find participant with bind name: " + bindName);
			return;
		}
		// Every other bound type, which here means EndForcePosition, releases the pin.
		if (Node.TypeName == CName.BeginForcePosition) {
			PlaybackContext.ForceCharacterPosition (participant.Transform, participant.Transform.position);
		} else {
			PlaybackContext.EndForcePosition (participant.Transform);
		}
	}
}
