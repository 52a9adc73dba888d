/*
 * Edit-mode component whose Update logs a message every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSectorFloor : MonoBehaviour {

	public SetSectorFloor() {

	}

	private void Update() {

		Debug.Log("SetSectorFloor ");
	}
}
