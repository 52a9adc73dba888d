/*
 * Deactivates its GameObject at start when the local game role is MC.
 */
using UnityEngine;

public class DisableInMC : MonoBehaviour {

	void Start() {
		if(GameInfo.gameRole == GameRole.MC) {
			gameObject.SetActive(false);
		}
	}
}
