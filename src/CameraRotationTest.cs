/*
 * While an agent camera exists, forces the rotation of its current camera mode to rot every frame.
 */
using UnityEngine;

public class CameraRotationTest : MonoBehaviour {
	public Vector2 rot;
	
	void Update () {
		if(GameInfoHelper.GetAgentCamera() != null) {
			GameInfoHelper.GetAgentCamera().GetComponent<AgentCameraController>().currentCameraMode.rotation = rot;
		}
	}
}
