/*
 * Keeps the network-view panel tracking the hacker icon or a given centering point, and smoothly
 * zooms the network-view camera. Start subscribes OnMove to the icon's move event. OnMove
 * refreshes the icon's position in panel space, and LateUpdate eases the panel toward the negated
 * position. CenterIn and ZoomTo each store a goal and raise a flag that Invoke clears after 0.6 s
 * or 0.5 s, so each effect runs only in that window.
 */
using UnityEngine;

public class CameraNetworkView : MonoBehaviour {
	
    [HideInInspector]
    public Transform target;
    [HideInInspector]
    public Transform panel;
    [HideInInspector]
    public Vector3 cp;

    [HideInInspector]
    public Vector3 localPos;
    private float velocityFloat;
    public float dampTime = 0.15f;
    private Vector3 velocity = Vector3.zero;
    [HideInInspector]
    public ShowHackerIcon hackerIcon;
    [HideInInspector]
    public bool enableCamera;
    [HideInInspector]
    public bool isCameraStable;
    bool centerIn;

    bool zoom;
    float orthoZoom;

    void Awake()
    {
        panel = gameObject.GetComponentInChildren<UIPanel>().transform;
        hackerIcon = GameObject.FindGameObjectWithTag("HackerIcon").GetComponent<ShowHackerIcon>();

    }
    void Start()
    {

        target = hackerIcon.transform;
        Transform t = panel.transform;
        hackerIcon.MoveHackerEvent += new ShowHackerIcon.MoveHackerHandler(this.OnMove);
        cp = t.InverseTransformPoint(target.position);
    }

    public void OnMove()
    {

        try
        {
            Transform t = panel.transform;
            // cp depends on the panel's current transform, so it is recomputed on each move rather
            // than kept from Start.
            cp = t.InverseTransformPoint(target.position);

            Vector3 tg = camera.WorldToViewportPoint(target.position);
            if (isCameraStable)
            {
                // Any null along this selection chain throws, and the catch below only logs it.
                NetworkViewIconInfo iconInfo = NetworkViewLayout.instance.GetComponent<NetworkViewSelection>().currentSelection.transform.parent.GetComponent<NetworkViewIconInfo>();
                iconInfo.CenterNetworkViewCamera();
                StabilizeCamera(true);

            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (MissionFlowManager.gameHasStarted && target && enableCamera && (!isCameraStable))
        {
            // The follow and centering blocks share velocity, so speed carries over when one hands
            // off to the other.
            panel.localPosition = Vector3.SmoothDamp(panel.localPosition, -1 * cp, ref velocity, dampTime);
            // The damp goal also carries a z value, so depth is pinned again after each step.
            CSTransform.LocalSetZ(panel, -45110f);
        }
        if(centerIn || (isCameraStable && enableCamera))
        {
            panel.localPosition = Vector3.SmoothDamp(panel.localPosition, -1 * localPos, ref velocity, dampTime);
            CSTransform.LocalSetZ(panel, -45110f);
        }

        if(zoom)
        {
            Camera c = GameObject.FindGameObjectWithTag("NetworkViewCamera").camera;
            SetZoomBounds bounds = GameObject.FindGameObjectWithTag("NetworkviewLogic").GetComponent<SetZoomBounds>();
            GetComponent<CameraPostRender>().enabled = true;
            c.orthographicSize = Mathf.SmoothDamp(c.orthographicSize, orthoZoom, ref velocityFloat, dampTime);
            // maxZoom is the lower clamp limit and minZoom the upper, so maxZoom is the smallest
            // orthographic size allowed.
            c.orthographicSize = Mathf.Clamp(c.orthographicSize, bounds.zoomBounds.maxZoom, bounds.zoomBounds.minZoom);
        }


    }

    public void StabilizeCamera(bool isStable)
    {
        isCameraStable = isStable;
    }

    public void CenterIn(Vector3 localPosition)
    {
        centerIn = true;
        localPos = localPosition;
        enableCamera = false;
        Invoke("DisableCenterIn", 0.6f);
    }

    void DisableCenterIn()
    {
        centerIn = false;
    }

    void DisableZoom()
    {
        zoom = false;
        GetComponent<CameraPostRender>().enabled = false;
    }

    public void ZoomTo(float orthoSize)
    {
        zoom = true;
        orthoZoom = orthoSize;
        // Each call schedules its own DisableZoom, so an earlier call can end a later zoom before
        // its 0.5 s are up.
        Invoke("DisableZoom", 0.5f);
    }

}
