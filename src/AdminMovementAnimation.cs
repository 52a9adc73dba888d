/*
 * Animates the admin icon along the connectors between two nodes, one step per StateMachine call,
 * and returns true only on the call that reaches the target. Initialize takes the speed from the
 * coordinator's difficulty table and current state, and builds the connector path.
 * WaitForAnimation spends one call idle. RunAdminAnimation walks the path, then the target, and
 * resets to Initialize on arrival or on catching the hacker.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdminMovementAnimation {

	public enum State {
		Initialize,
		WaitForAnimation,
		RunAdminAnimation
	}

	State currentState;

	NetworkViewIconInfo _to;
	NetworkViewIconInfo _from;
	List<NetworkViewIconInfo> _connectorsInBetween;
	float _speed;
	float _waitTime = 1;

	GameObject adminIcon;	
	AdminAICoordinator _adminCoordinator;

	public AdminMovementAnimation(AdminAICoordinator adminCoordinator) {
		_adminCoordinator = adminCoordinator;
		// The Admin-tagged object must exist when this is constructed, because it is looked up
		// only once.
		adminIcon = GameObject.FindGameObjectWithTag("Admin");
	}

	public bool StateMachine(NetworkViewIconInfo _moveToNode, NetworkViewIconInfo _currentNode) {
		switch (currentState) {
			case State.Initialize:
				DifficultyLevel currentDifficulty = GameOptions.instance.DifficultyOptions.AdminSpeed.Value;
				AdminAICoordinator.AdminDifficultySettings settings = _adminCoordinator.DifficultySettings[currentDifficulty];
				_speed = _adminCoordinator.CurrentState == AdminAICoordinator.State.Normal ? settings.normalState.speed : settings.suspiciousState.speed;

				_to = _moveToNode;
				_from = _currentNode;
				_connectorsInBetween = new List<NetworkViewIconInfo>(FindNetworkViewHelper.GetConnectorsInBetween(_from, _to));
				// The walk consumes entries from the front, so the list is reversed when its last
				// entry is not the destination.
				if (_connectorsInBetween.Count > 0 && _connectorsInBetween[_connectorsInBetween.Count - 1] != _to)
					_connectorsInBetween.Reverse();
				currentState = State.WaitForAnimation;
				break;
			case State.WaitForAnimation:
				currentState = State.RunAdminAnimation;
				break;
			case State.RunAdminAnimation:
				// The last remaining entry is never used as a waypoint; once only one is left, the
				// icon heads straight for _to. At speed 0.30 and 60 fps, each step covers 0.005
				// units.
				if (_connectorsInBetween.Count > 1) {
					NetworkViewIconInfo currentNode = _connectorsInBetween[0];
					adminIcon.transform.position = Vector3.MoveTowards(adminIcon.transform.position, currentNode.transform.position, _speed * Time.deltaTime);
					float distance = Vector3.Distance(adminIcon.transform.localPosition, currentNode.transform.localPosition);
					if (distance < 0.01f) {
						// Meeting the hacker on a connector reboots the system and returns false,
						// so the caller never sees an arrival for this move.
						if (currentNode == HackersControls.instance.CurrentHackerNode && !AdminAICoordinator.instance.AdminMovement.IsAdminDisabled) {
							currentState = State.Initialize;
							AdminAICoordinator.instance.AdminMovement.RebootSystem();

							return false;
						}

						_connectorsInBetween.RemoveAt(0);
					}
				} else {
					adminIcon.transform.position = Vector3.MoveTowards(adminIcon.transform.position, _to.transform.position, _speed * Time.deltaTime);
					float distance = Vector3.Distance(adminIcon.transform.localPosition, _to.transform.localPosition);
					if (distance < 0.01f) {
						currentState = State.Initialize;
						return true;
					}
				}
				break;
		}
		return false;
	}
}
