using UnityEngine;

[ExecuteInEditMode]
public class NetworkViewEdgeMarkerAdmin : NetworkViewEdgeMarker {

	
	protected override void OnEnable(){
		base.OnEnable();
		// In play mode the marker tracks the admin eye. In the editor it tracks the debug
		// transform.
		target = (Application.isPlaying) ? ControlAdminEye.instance.transform : debug;
	}
}
