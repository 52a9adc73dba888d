/*
 * Zooms the network view's orthographic camera by zoomScale per frame while a zoom key is held,
 * the mouse is inside the camera's pixel rect and the view has focus. The size is clamped to the
 * range maxzoom to minzoom, and both bounds double while the tactical map is maximised. Maximise
 * and minimise events double or halve the current size. The CameraPostRender on the
 * NetworkViewCamera object is enabled while zooming and disabled when neither key is held.
 */
using UnityEngine;

public class NetworkViewZoom : MonoBehaviour {

	public delegate void ZoomHandler();
	public event ZoomHandler ZoomEvent;

	private bool isHovering;

	public bool IsHovering {
		get {
			return isHovering;
		}
		set {
			isHovering = value;
		}
	}

	public GameObject popupMenu;

	public Camera camera;
	bool colliderRefreshed;
	GameObject networkviewCam;

	/// <summary>
	/// maxzoom is the lower bound and minzoom the upper bound of orthographicSize, because a
	/// smaller size shows less of the map.
	/// </summary>
	public float maxzoom = 0.15f;
	public float minzoom = 0.35f;
	public float zoomScale = 0.05f;

	private int ortographicMaximizeFactor = 2;
	private NetworkviewMaximizeInfo networkviewMaximizeInfo;
	private float _orthographicSize;

	void Awake(){
		popupMenu = GameObject.FindGameObjectWithTag("PopUpMenuNetwork");
		this.transform.localPosition = new Vector3(this.transform.localPosition.x,this.transform.localPosition.y,minzoom);
		networkviewCam = GameObject.FindGameObjectWithTag("NetworkViewCamera");
	}

	void Start() {
		networkviewMaximizeInfo = NetworkviewMaximizeInfo.instance;
		networkviewMaximizeInfo.MaximiseTacticalMapEvent +=
			new NetworkviewMaximizeInfo.MaximiseTacticalMap(OnMaximise);

		networkviewMaximizeInfo.MinimiseTacticalMapEvent +=
			new NetworkviewMaximizeInfo.MinimiseTacticalMap(OnMinimise);
	}

	bool _isMaximized;
	void OnMaximise() {
		_isMaximized = true;
		// The clamp here uses the scaled bounds, matching ClampCameraOrthoSize while maximised.
		camera.orthographicSize = Mathf.Clamp(camera.orthographicSize * ortographicMaximizeFactor, maxzoom * ortographicMaximizeFactor, minzoom * ortographicMaximizeFactor);
	}

	void OnMinimise() {
		_isMaximized = false;
		// Halving undoes the maximise step, e.g. a size of 0.30 becomes 0.60 on maximise and 0.30
		// again here.
		camera.orthographicSize = Mathf.Clamp(camera.orthographicSize / ortographicMaximizeFactor, maxzoom, minzoom);
	}

	void Update(){
		// Outside the camera rect or without focus nothing runs, so the post-render component
		// keeps whatever state it last had; ZoomIn is checked only when ZoomOut is not held.
		if (camera.pixelRect.Contains(Input.mousePosition) && CanZoom()) {
            if (LAInput.GetKey(Controls.Hacker.ZoomOut)) {
				if(networkviewCam.GetComponent<CameraPostRender>()!= null){
					networkviewCam.GetComponent<CameraPostRender>().enabled = true;
				}
				// ZoomEvent fires before clamping, so subscribers can see an unclamped size, e.g.
				// 0.35 + 0.05 = 0.40 before it is cut back to 0.35.
				camera.orthographicSize = camera.orthographicSize + zoomScale;

				if(ZoomEvent != null) {
					ZoomEvent();
				}

				ClampCameraOrthoSize();
            } else if (LAInput.GetKey(Controls.Hacker.ZoomIn)) {
	            camera.orthographicSize = camera.orthographicSize - zoomScale;

				if(ZoomEvent != null) {
					ZoomEvent();
				}
								
				if (networkviewCam.GetComponent<CameraPostRender>() != null){
					networkviewCam.GetComponent<CameraPostRender>().enabled = true;
				}
				ClampCameraOrthoSize();
            }
            else {
				if(networkviewCam.GetComponent<CameraPostRender>()!= null){
					networkviewCam.GetComponent<CameraPostRender>().enabled = false;
				}
			}


	
        }
	}

	// Check wether or not the current zoom behaviour should be active.
	// We need this function because zoom will not be used if it's not in focus.
	bool CanZoom() {
		return NetworkViewLogic.instance.CurrentMaximeWindow == null || NetworkViewLogic.instance.CurrentMaximeWindow == networkviewMaximizeInfo;
	}

	void ClampCameraOrthoSize() {
		if(_isMaximized) {
			camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, maxzoom * ortographicMaximizeFactor, minzoom * ortographicMaximizeFactor);
		} else {
			camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, maxzoom, minzoom);
		}
	}


	/// <summary>
	/// Hover messages only update the flag exposed by IsHovering; the zoom logic does not read it.
	/// </summary>
	void OnHover(bool isOver) {
		isHovering = isOver;
	}
}
