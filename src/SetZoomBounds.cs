/*
 * While the local role is MC and the network view is active, copies this object's zoom bounds and
 * scale into the NetworkViewZoom every frame.
 */
using UnityEngine;

public class SetZoomBounds : MonoBehaviour {

	public NetworkViewZoom zoom;
	public float zoomScale;
	public ZoomBounds zoomBounds;
	
	// Update is called once per frame
	void Update () {
		if(GameInfo.gameRole == GameRole.MC) {
			if(HackersControls.instance.activeMCView == MC_View.NetworkView) {
				zoom.maxzoom = zoomBounds.maxZoom;
				zoom.minzoom = zoomBounds.minZoom;
				zoom.zoomScale = zoomScale;
			}
		}
	}

	[System.Serializable]
	public class ZoomBounds {
		public float maxZoom;
		public float minZoom;
		/// <summary>
		/// The constructor takes the maximum before the minimum.
		/// </summary>
		public ZoomBounds(float maxZoomV, float minZoomV) {
			maxZoom = maxZoomV;
			minZoom = minZoomV;
		}
	};
}
