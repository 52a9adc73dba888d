/*
 * Resizes this widget, or this label's font, each frame from the network view camera's
 * orthographic size, looking up the camera and zoom bounds lazily while the camera is still
 * missing.
 */
using UnityEngine;

public class ControlNetworkViewIconScale : MonoBehaviour {
	public GameObject networkViewCamera;
	public bool isLabel;
	public SetZoomBounds networkViewZoom;
	public float limitsScale = 1f;
	public float minZoom = 15f;
	public float maxZoom = 25f;
	
	void Init() {
		networkViewCamera = GameInfoHelper.GetNetworkViewCamera();
		networkViewZoom = FindNetworkViewHelper.GetNetworkviewLayout().GetComponent<SetZoomBounds>();
	}

	void LateUpdate () {
		if (networkViewCamera == null) {
			Init();
		}
		else if(!isLabel) {
			// Width and height get the same value, so the widget stays square; the float is
			// truncated to an int.
			gameObject.GetComponent<UIWidget>().width = (int) (GetZoomScale());
			gameObject.GetComponent<UIWidget>().height = (int) (GetZoomScale());
		}
		else {
			// Labels take the value as a font size instead of widget dimensions.
			gameObject.GetComponent<UILabel>().fontSize = (int) (GetZoomScale());
		}
	}

	private float GetZoomScale() {
		float value = MathUtils.ValueMapping(networkViewCamera.camera.orthographicSize, networkViewZoom.zoomBounds.minZoom, networkViewZoom.zoomBounds.maxZoom, limitsScale * minZoom, limitsScale * maxZoom);
		return value;
	}
}
