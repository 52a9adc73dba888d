/*
 * Places an arrow sprite on the screen edge that points toward a target outside the network
 * camera's view, plus a static icon placed next to it and pulled toward the screen center.
 * Subclasses set target. Each LateUpdate hides both sprites when any reference is missing.
 * Otherwise it positions the arrow, offsets the icon and resizes both in inverse proportion to the
 * marker camera's viewport height.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class NetworkViewEdgeMarker : MonoBehaviour {
	
	public Camera cameraRenderingMarkers;
	public Camera networkViewCamera;
	public int edgeMarkerSpriteSize = 16;
	public int edgeMarkerStaticSpriteSize = 24;
	public Transform debug;
	protected Transform target;
	
	private UISprite edgeMarkerSprite;
	private UISprite edgeMarkerStaticSprite;
	public Transform edgeMarker;
	public Transform edgeMarkerStaticIcon;
	public UISprite topBar;
	private float topBarRatio;
	
	private Vector2 followMarkerOffsetFromEdgeMarker = new Vector2(53f, 60f);
	private Vector2 offset = new Vector2(0f, 0f);
	
	protected virtual void OnEnable () {
		edgeMarkerSprite = edgeMarker.GetComponent<UISprite>();
		edgeMarkerStaticSprite = edgeMarkerStaticIcon.GetComponent<UISprite>();
		if(networkViewCamera == null)
			networkViewCamera = NetworkViewLayout.instance.GetCurrentCamera();
	}
	
	void LateUpdate () {
		if(target == null || cameraRenderingMarkers == null || topBar == null || networkViewCamera == null){
			edgeMarkerStaticSprite.enabled = false;
			edgeMarkerSprite.enabled = false;
		}
		else{
			// This is the share of the marker viewport covered by the top bar. A 60 px bar, a 600
			// px camera and a rect height of 1 give 0.1, and arrows are kept below it.
			topBarRatio = ((float)topBar.height/(float)cameraRenderingMarkers.pixelHeight) * cameraRenderingMarkers.rect.height;
			PositionArrow(edgeMarker, edgeMarkerSprite, offset);
			
			Vector3 screenPos = cameraRenderingMarkers.WorldToViewportPoint(edgeMarkerSprite.transform.position);
			
			// The offset points toward the center. At the right edge (x = 1) the icon shifts left
			// by 0.5 × 53 / rect width.
			edgeMarkerStaticIcon.transform.localPosition = edgeMarkerSprite.transform.localPosition + new Vector3(-(screenPos.x - 0.5f) * (followMarkerOffsetFromEdgeMarker.x / cameraRenderingMarkers.rect.width), -(screenPos.y - 0.5f) * (followMarkerOffsetFromEdgeMarker.y / cameraRenderingMarkers.rect.height), 0);
			
			
			edgeMarkerStaticSprite.enabled = edgeMarkerSprite.enabled;
			if(edgeMarkerSprite.enabled){
				// With a rect height of 0.5, the 24 px icon becomes 48 px, which keeps its
				// on-screen size when the camera covers less of the screen.
				int staticIconSize = Mathf.RoundToInt((float)edgeMarkerStaticSpriteSize / cameraRenderingMarkers.rect.height);
				edgeMarkerStaticSprite.width = staticIconSize;
				edgeMarkerStaticSprite.height = staticIconSize;
				
				int dongleIconSize = Mathf.RoundToInt((float)edgeMarkerSpriteSize / cameraRenderingMarkers.rect.height);
				edgeMarkerSprite.width = dongleIconSize;
				edgeMarkerSprite.height = dongleIconSize;
			}
		}
	}
	
	
	private void PositionArrow(Transform marker, UISprite sprite, Vector2 offset){
		Vector3 viewportPos = networkViewCamera.WorldToViewportPoint(target.position);
		
		Vector3 dir = viewportPos;
		
		Vector4 r;
		r.x = 0.0f + offset.x;	//xMin
		r.y = 1.0f - offset.x;	//xMax
		r.z = 0.0f + offset.y;	//yMin
		r.w = 1.0f - offset.y;	//yMax
		
		// The arrow is hidden when the target is behind the near plane or inside the visible
		// rectangle.
		if(viewportPos.z < networkViewCamera.nearClipPlane || ((viewportPos.x >= r.x && viewportPos.x <= r.y) && (viewportPos.y >= r.z && viewportPos.y <= r.w))){
			//cull sprite when target is in the area rectangle
			if(sprite.enabled)	sprite.enabled = false;
		}
		else{
			
			if(!sprite.enabled)	sprite.enabled = true;
			
			//pin things to the rectangle corners
			dir.x -= r.y * 0.5f;
			dir.y -= r.w * 0.5f;
			dir.z = 0.0f;
			float angle = Mathf.Atan2(dir.x,dir.y);
			marker.localEulerAngles = new Vector3(0, 0, -angle * Mathf.Rad2Deg);
			
			float cosAngle = Mathf.Cos(angle);
			
			if(cosAngle > 0)
			{
				dir.x = Mathf.Clamp(viewportPos.x, r.x, r.y);	//Top
				dir.y = r.w - topBarRatio;	//Top
			}
			else
			{
				dir.x = Mathf.Clamp(viewportPos.x, r.x, r.y);	//Bottom
				dir.y = r.z;	//Bottom
			}
			
			
			// A target past the left or right edge overrides the top or bottom choice and pins the
			// arrow to that side. y is clamped below the bar.
			if (viewportPos.x > 1)
			{
				dir.x = r.y;	//Right
				dir.y = Mathf.Clamp(viewportPos.y,r.z,r.w - topBarRatio);
			}
			else if (viewportPos.x < 0)
			{
				dir.x = r.x;	//Left
				dir.y = Mathf.Clamp(viewportPos.y,r.z,r.w - topBarRatio);
			}
			// Putting z just in front of the marker camera's near plane makes ViewportToWorldPoint
			// return a position that camera can see.
			dir.z = cameraRenderingMarkers.nearClipPlane + 0.01f;
			
			marker.position = cameraRenderingMarkers.ViewportToWorldPoint(dir);
		}
	}
}
