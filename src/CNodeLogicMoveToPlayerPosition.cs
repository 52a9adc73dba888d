/*
 * Moves the "Player" participant through its AgentLocomotionController to the scene trigger's
 * player-position object. When the Wait parameter is set, the node holds until that movement ends.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.MoveToPlayerPosition)]
public class CNodeLogicMoveToPlayerPosition : CNodeLogic {
	AgentLocomotionController _agentLocomotionController;
	private bool _isDone;
	private bool _navmeshMoveComplete;

	bool Wait {
		get {
			return Node.GetParameter(CName.Wait).BoolValue;
		}
	}

	public override void Start (float elapsedTime) {
		// The node starts as done, so the early exits for a missing target or a missing player
		// never block playback.
		_isDone = true;

		GameObject targetGameObject = null;
		var sceneTrigger = PlaybackContext.Conversation.SceneTrigger;
		if (sceneTrigger != null) {
			targetGameObject = sceneTrigger.PlayerPositionGameObject;
		}
		if (targetGameObject == null) {
			Debug.LogError (PlaybackContext.NodeStructure.Name + " cannot move to player position, as no player position object is defined.");
			return;
		}
		
		var player = ConversationBindNames.Instance.GetParticipantFromBindName ("Player");
		if (player == null) {
			return;
		}
		
		_agentLocomotionController = player.GameObject.GetComponent<AgentLocomotionController> ();
		_agentLocomotionController.DialogNavmeshMoveTo (targetGameObject.transform.position, targetGameObject.transform.rotation);

		// With Wait false the node is done at once; with Wait true, Update marks it done once the
		// dialog move stops.
		_isDone = !Wait;
	}

	public override void Update (float deltaTime) {
		if (!_agentLocomotionController.IsDialogNavmeshMoving) {
			_isDone = true;
		}
	}

	public override bool IsDone {
		get {
			return _isDone;
		}
	}
}
