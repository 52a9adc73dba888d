/*
 * Debug toggle that lets an on-screen GUI checkbox enlarge one camera view to the whole screen.
 * Update checks isInDebugginMode against the cameraSet latch, so the switch runs once per change.
 * Switching on deactivates the listed objects, disables the collider and swaps the zoom bounds;
 * unchecking reverses each step.
 */
using UnityEngine;

public class DebugControlView : MonoBehaviour 
{
	public GameObject[] controlViewsToBeHidden;
	public GameObject debuggingControlView;

	public bool isInDebugginMode;
	
	public UIPanel panel;
	public BoxCollider controlView_collider;
	
	Rect actualCamRect;

	SetZoomBounds.ZoomBounds debugZoomBounds;
	SetZoomBounds.ZoomBounds normalZoomBounds;

	bool cameraSet = true;
	
	public void Start()
	{
		actualCamRect = debuggingControlView.camera.rect;
		// The zoom bounds present at Start are kept as the debug bounds; the normal bounds are
		// fixed at 0.2 to 0.7.
		debugZoomBounds = GetComponent<SetZoomBounds>().zoomBounds;
		normalZoomBounds = new SetZoomBounds.ZoomBounds(0.2f, 0.7f);
	}
	
	public void Update()
	{
		ToggleDebugMode();
	}

	void ToggleDebugMode()
	{
		if (isInDebugginMode && cameraSet)
		{
			// disable collider
			controlView_collider.enabled = false;

			// disable unnecssary stuff
			for (int i = 0; i < controlViewsToBeHidden.Length; ++i)
			{
				controlViewsToBeHidden[i].SetActive(false);
			}

			// enable debugging view
			debuggingControlView.SetActive(true);

			GetComponent<SetZoomBounds>().zoomBounds = debugZoomBounds;
			// put the debug camera darapan on the whole screen
			debuggingControlView.camera.rect = new Rect(0f, 0f, 1f, 1f);

			cameraSet = false;
		}
		else if (!isInDebugginMode && !cameraSet)
		{
			GetComponent<SetZoomBounds>().zoomBounds = normalZoomBounds;
			ResetCameraView();
			controlView_collider.enabled = true;

			cameraSet = true;
		}
	}

	/// <summary>
	/// Restores the saved viewport and reactivates the hidden objects, rerunning FixScreen on any
	/// that carry ViewportFixed; the collider and zoom bounds are handled by the caller.
	/// </summary>
	public void ResetCameraView()
	{
		debuggingControlView.camera.rect = actualCamRect;

		// enable necessary stuff
		for (int i = 0; i < controlViewsToBeHidden.Length; ++i)
		{
			controlViewsToBeHidden[i].SetActive(true);
			if (controlViewsToBeHidden[i].GetComponent<ViewportFixed>() != null)
			{
				controlViewsToBeHidden[i].GetComponent<ViewportFixed>().FixScreen();
			}
		}
	}
	
	void OnGUI()
	{
		isInDebugginMode = GUILayout.Toggle(isInDebugginMode, "Maximize network view");
	}
}
