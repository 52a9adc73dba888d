/*
 * Base behaviour for a panel whose camera view can be enlarged to fill the screen and later put
 * back. ToggleMaximiseView only flips isInMaximizedView and records the panel with
 * NetworkViewLogic. The layout change happens in Update, where ToggleMaximizedMode checks that
 * flag against the cameraSet latch, so the maximize or restore work runs once per change and not
 * every frame. Restoring uses viewport rects captured in Start. Subclasses supply anchor setup,
 * MaximizeView and ResetView, plus optional extra elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ControlView : MonoBehaviour
{
	/// <summary>
	/// Objects whose child cameras and UICamera input are switched off while maximized and back on
	/// at reset; GetMinimapCam adds the minimap camera object here at runtime.
	/// </summary>
	public List<GameObject> controlViewsToBeHiddenList;
	public GameObject debuggingControlView;
	public GameObject outlineControlView;

	public bool isInMaximizedView;

	public UIPanel panel;
	public BoxCollider controlView_collider;

	protected Rect actualCamRect;
	protected Rect outlineCamRect;

	protected List<SpriteAnchor> spriteAnchorList;
	protected int fontSize;
	protected float iconBarSize;

	protected MaximizeMissionControllerView mcView;

	protected List<int> fontSizeList;

	// Do not want to reference this straight-away because it happens that Maximized View is destroyed and recreated more than once
	protected GameObject minimapGO;

	protected string maximizedIcon = "ControlMaxWindow";
	protected string minimizedIcon = "ControlMinWindow";

	/// <summary>
	/// Latch paired with isInMaximizedView: true means the normal layout is in place and the
	/// maximize branch may run; false means the view is maximized and awaiting reset.
	/// </summary>
	protected bool cameraSet = true;

	/// <summary>
	/// Captures the original viewport rects before anything resizes them, so ResetCameraView can
	/// restore them; the mcView lookup needs an object tagged MissionControlInterface in the scene.
	/// </summary>
	protected virtual void Start()
	{
		mcView = GameObject.FindGameObjectWithTag("MissionControlInterface").GetComponent<MaximizeMissionControllerView>();

		actualCamRect = debuggingControlView.camera.rect;
		if (outlineControlView != null)
		{
			outlineCamRect = outlineControlView.camera.rect;
		}

		spriteAnchorList = new List<SpriteAnchor>();
		fontSizeList = new List<int>();

		SetResetAnchors ();
	}

	protected abstract void SetResetAnchors ();

	protected abstract void MaximizeView();
	protected abstract void ResetView();
    protected virtual void AdditionalViewElements() {}
    protected virtual void ResetAdditionalElements() {}

	public void ToggleMaximiseViewTacticalMap()
	{
		HackersControls.instance.TacticalMapMaximizeWindow();
	}

	public void ToggleMaximiseViewCamFeed()
	{
		HackersControls.instance.CameraMaximizeWindow();
	}

	public void ToggleMaximiseViewNetworkview()
	{
		HackersControls.instance.NetworkMaximizeWindow();
	}

	/// <summary>
	/// Flips the requested state only; the layout changes on the next Update. Ignored while the
	/// NetworkPC view is active. When turning off, the shared CurrentMaximeWindow is cleared only
	/// if it still points to this panel, so another panel's claim is kept.
	/// </summary>
	public void ToggleMaximiseView()
	{
		if (HackersControls.instance.activeMCView == MC_View.NetworkPC)
			return;
		
		isInMaximizedView = !isInMaximizedView;

		if (isInMaximizedView)
		{
			NetworkViewLogic.instance.CurrentMaximeWindow = this;
		}
		else if (!isInMaximizedView && NetworkViewLogic.instance.CurrentMaximeWindow == this)
		{
			NetworkViewLogic.instance.CurrentMaximeWindow = null;
		}
	}

	/// <summary>
	/// Runs every frame because the tagged minimap object can be destroyed and recreated; once
	/// minimapGO reads as null, the new instance is found and added to the hidden list at most
	/// once.
	/// </summary>
	protected virtual void GetMinimapCam()
	{
		if (GameObject.FindGameObjectWithTag("MissionControllerCamera") != null)
		{
			if (minimapGO == null)
			{
				controlViewsToBeHiddenList.Remove(minimapGO);
				minimapGO = GameObject.FindGameObjectWithTag("MissionControllerCamera");

				if (!controlViewsToBeHiddenList.Contains(minimapGO))
				{
					controlViewsToBeHiddenList.Add(minimapGO);
				}
			}
		}
	}

	protected virtual void Update()
	{
		GetMinimapCam();

		// Skipped while NetworkPC is active, so neither maximizing nor restoring happens in that
		// view.
		if (HackersControls.instance.activeMCView != MC_View.NetworkPC)
		ToggleMaximizedMode();
	}

	public void ToggleMaximizedMode()
	{
		if (isInMaximizedView && cameraSet)
		{
			// disable collider
			if (controlView_collider != null)
			{
				controlView_collider.enabled = false;
			}

			// disable unnecssary stuff
			for (int i = 0; i < controlViewsToBeHiddenList.Count; ++i)
			{
				SetCameras(controlViewsToBeHiddenList[i], false);
			}

			// enable debugging view
			debuggingControlView.SetActive(true);

			if (outlineControlView != null)
			{
				outlineControlView.SetActive(true);
			}

			MaximizeView();

			// The enlarged viewport starts to the right of the icon bar: for an icon bar width of
			// 0.1, the rect's x is 0.1.
			iconBarSize = mcView.iconBar.camera.rect.width;

			// put the debug camera darapan on the whole screen
			Rect myRect = new Rect(iconBarSize, 0f, 1f, 1f);

			debuggingControlView.camera.rect = myRect;
			if (outlineControlView != null)
			{
				outlineControlView.camera.rect = myRect;
			}

			AdditionalViewElements();

			cameraSet = false;
		}
		else if (!isInMaximizedView && !cameraSet)
		{
			ResetCameraView();
		}
	}

	public void ResetCameraView()
	{
		ResetView();

		debuggingControlView.camera.rect = actualCamRect;
		if (outlineControlView != null)
		{
			outlineControlView.camera.rect = outlineCamRect;
		}

		// Requires a ViewportFixed component on the debugging view, and on the outline view when
		// one is set; FixScreen runs after the rects are restored.
		debuggingControlView.GetComponent<ViewportFixed>().FixScreen();

		if (outlineControlView != null)
		{
			outlineControlView.GetComponent<ViewportFixed>().FixScreen();
		}

		ResetAdditionalElements();

		if (controlView_collider != null)
		{
			controlView_collider.enabled = true;
		}

		// enable necessary stuff
		for (int i = 0; i < controlViewsToBeHiddenList.Count; ++i)
		{
			SetCameras(controlViewsToBeHiddenList[i], true);
			if (controlViewsToBeHiddenList[i].GetComponent<ViewportFixed>() != null) {
				controlViewsToBeHiddenList[i].GetComponent<ViewportFixed>().FixScreen();
			}
		}

		// Forces the flag off so a direct call, made outside Update, leaves it consistent with
		// cameraSet.
		isInMaximizedView = false;
		FindNetworkViewHelper.ResetNetworkViewCollider();

		cameraSet = true;
	}
	
	/// <summary>
	/// Enables or disables every camera under go, and its UICamera if present, so the object is
	/// neither drawn nor takes UI input; the crosshair sprites under mcView's middleScreenCross
	/// follow the same state on each call.
	/// </summary>
	private void SetCameras(GameObject go, bool isActive)
	{
		Camera[] cameras = go.GetComponentsInChildren<Camera>();
		for (int j = 0; j < cameras.Length; ++j)
		{
			cameras[j].enabled = isActive;

			if (cameras[j].gameObject.GetComponent<UICamera>() != null)
			{
				cameras[j].gameObject.GetComponent<UICamera>().enabled = isActive;
			}
		}

		UISprite[] crossSprites = mcView.middleScreenCross.GetComponentsInChildren<UISprite>();
		for (int k = 0; k < crossSprites.Length; ++k)
		{
			crossSprites[k].enabled = isActive;
		}
	}
}
