/*
 * Enables or disables a bound character's NavMeshAgent and CharacterController together; the node
 * type decides which.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.EnableCharacterController)]
[CNodeLogicBinding(NodeType = CName.DisableCharacterController)]
public class CNodeLogicCharacterController : CNodeLogic {
	public override void Start(float elapsedTime) {
		var bindName = Node.GetParameter(CName.Character).EnumStringValue;
		var participant = ConversationBindNames.Instance.GetParticipantFromBindName(bindName);

		// The bind name must resolve to a participant whose transform carries both components,
		// because the results are used directly.
		var agent = participant.Transform.GetComponent<NavMeshAgent> ();
		var controller = participant.Transform.GetComponent<CharacterController> ();

		if (Node.TypeName == CName.EnableCharacterController) {
			agent.enabled = true;
			controller.enabled = true;
		} else if (Node.TypeName == CName.DisableCharacterController) {
			agent.enabled = false;
			controller.enabled = false;
		}
	}
}
