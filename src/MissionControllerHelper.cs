/*
 * Tag-based lookups for the hacker controller, the context-menu popup, its NetworkViewLogic and
 * the suspicious meter. The first three log an error and return null when the tagged object is
 * missing.
 */
using UnityEngine;

public class MissionControllerHelper : MonoBehaviour {
	

	public static HackerController GetHackerCtrl() {
		
		if (GameObject.FindGameObjectWithTag("Hacker") != null) {
			return GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackerController>();
		} else {
			Debug.LogError("Problem with the hacker. We cannot find the hacker tag.");
			return null;	
		}
	}
	
	public static GameObject GetPopup() {
		
		if (GameObject.FindGameObjectWithTag("ContextMenu") != null) {
			return GameObject.FindGameObjectWithTag("ContextMenu");
		} else {
			Debug.LogError("Problem with the popup. We cannot find the context menu tag.");
			return null;	
		}
	}

	public static NetworkViewLogic GetNetworkLogic() {
		
		// When the popup exists, GetPopup is called twice here and each call searches for the tag
		// twice.
		if (GetPopup() != null) {
			return GetPopup().GetComponent<NetworkViewLogic>();
		} else {
			Debug.LogError("Problem with the Pop and network view logic. We cannot find the context menu tag or the network view logic is not there.");
			return null;	
		}
	}
	
	public static GameObject GetSuspiciousMeter() {
		
		// Reads the suspiciousMeter field from MaximizeMissionControllerView on the object tagged
		// MissionControlInterface.
		return GameObject.FindGameObjectWithTag("MissionControlInterface").GetComponent<MaximizeMissionControllerView>().suspiciousMeter;
	}
}
