/*
 * Debug keys set the frame-rate target. Key 0 sets 30 fps and key 9 sets 10 fps; key 7 sets -1,
 * which restores Unity's platform default.
 */
using UnityEngine;

public class LockFramerate : MonoBehaviour {
	
	// Update is called once per frame
	private void Update () {
		if (Input.GetKeyDown(KeyCode.Alpha0)) {
			Application.targetFrameRate = 30;
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha9)) {
			Application.targetFrameRate = 10;
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha7)) {
			Application.targetFrameRate = -1;
		}	
	}
}
