/*
 * Points the edge marker at a newly added remote modem for three seconds, then clears the target,
 * which hides both sprites. The handler is added in Start and removed in OnDestroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NetworkViewEdgeMarkerVPN : NetworkViewEdgeMarker {
	
	// Use this for initialization
	void Start () {
		if(NetworkViewLayout.instance != null)
			NetworkViewLayout.instance.RemoteModemAdded += OnRemoteModemAdded;
	}
	
	void OnDestroy(){
		if(NetworkViewLayout.instance != null)
			NetworkViewLayout.instance.RemoteModemAdded -= OnRemoteModemAdded;
	}
		
	private void OnRemoteModemAdded(NetworkViewIconInfo node){
		target = node.transform;
		Invoke("ClearTarget", 3f);
	}
	
	private void ClearTarget(){
		target = null;
	}
}
