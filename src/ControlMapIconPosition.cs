/*
 * Each frame on the mission-control side, once the tactical map exists, slides this icon along its
 * local X axis to follow the minimap camera's orthographic zoom. Only X changes, and Y and Z are
 * kept. Start fetches the camera, and LateUpdate fetches it again until it is found.
 */
using UnityEngine;

public class ControlMapIconPosition : MonoBehaviour {
	
	private GameObject minimapCamera;
	public GameObject relatedObjectiveGO;
	public float inverseZoomScale = 7.5f;
	public float limitsScale=1f;
	public float minPosition=0.5f, maxPosition = 5.0f;
	private float minZoom=0.5f, maxZoom=5.0f;
	
	// Use this for initialization
	void Start () 
	{
		minimapCamera = GameInfoHelper.GetMinimapCamera();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(MissionFlowManager.gameHasStarted && GameInfo.gameRole == GameRole.MC)
		{
			if (TacticalMapHelper.MapRoot() != null) 
			{

				if(minimapCamera == null){
					minimapCamera = GameInfoHelper.GetMinimapCamera();
				}
				else{
					gameObject.transform.localPosition = new Vector3(
						GetZoomScale(),
						gameObject.transform.localPosition.y,
						gameObject.transform.localPosition.z);
				}			
			}
		}
	}
	
	/// <summary>
	/// Divides the camera's orthographic size by inverseZoomScale and clamps it to minZoom..maxZoom
	/// scaled by limitsScale. MathUtils.ValueMapping then maps that range onto
	/// minPosition..maxPosition. Example: size 15 with the default 7.5 gives 2, which is inside
	/// 0.5..5.
	/// </summary>
	float GetZoomScale() 
	{
		float min = limitsScale*minZoom;
		float max = limitsScale*maxZoom;
		float zoom = Mathf.Clamp(minimapCamera.camera.orthographicSize / inverseZoomScale, limitsScale*minZoom, limitsScale*maxZoom);
		
		return MathUtils.ValueMapping(zoom, min, max, minPosition, maxPosition);
	}
}
