/*
 * Moves this icon vertically each frame to follow the network view camera's zoom, looking up the
 * camera and the layout's SetZoomBounds lazily on frames where the camera is still missing.
 */
using UnityEngine;

public class ControlNetworkViewIconPosition : MonoBehaviour {
	
	public GameObject networkViewCamera;
	SetZoomBounds networkViewZoom;
	public float inverseZoomScale = 27.5f;
	public float limitsScale = 1f;
	public float minY = 15f;
	public float maxY = 25f;

	void Init() {
		networkViewCamera = GameInfoHelper.GetNetworkViewCamera();
		networkViewZoom = FindNetworkViewHelper.GetNetworkviewLayout().GetComponent<SetZoomBounds>();
	}


	void LateUpdate () {
		// Until Init finds the camera no position is set, and Init runs again every frame while it
		// stays null.
		if (networkViewCamera == null) {
			Init();
		}
		else {
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, -GetZoomScale(), gameObject.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Passes the camera's orthographic size, the layout's zoom bounds and minY/maxY scaled by
	/// limitsScale to MathUtils.ValueMapping; LateUpdate negates the result for the local y.
	/// </summary>
	private float GetZoomScale() {
		float value = MathUtils.ValueMapping(networkViewCamera.camera.orthographicSize, networkViewZoom.zoomBounds.minZoom, networkViewZoom.zoomBounds.maxZoom, limitsScale * minY, limitsScale * maxY);
		return value;
	}

}
