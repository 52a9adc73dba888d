/*
 * Switches the network view panel and the suspicious meter between a normal layout and a maximized
 * layout by rewriting the absolute offsets of their NGUI anchors. SetResetAnchors copies the
 * current offsets into spriteAnchorList and the label font size into fontSize. MaximizeView then
 * writes fixed offsets, and ResetView writes the saved values back, so SetResetAnchors must have
 * filled the list before ResetView reads it. AdditionalViewElements and ResetAdditionalElements
 * separately widen and restore the viewport of the suspicious meter's first camera, and each asks
 * the tagged network view camera to redraw its lines.
 */
using UnityEngine;

public class NetworkviewMaximizeInfo : ControlView
{
	/// <summary>
	/// Set in Awake, so it points to whichever instance woke last.
	/// </summary>
	public static NetworkviewMaximizeInfo instance;

	public delegate void MaximiseTacticalMap();
	public event MaximiseTacticalMap MaximiseTacticalMapEvent;

	public delegate void MinimiseTacticalMap();
	public event MinimiseTacticalMap MinimiseTacticalMapEvent;

	/// <summary>
	/// Viewport rect of the suspicious meter's first camera as it was at Start;
	/// ResetAdditionalElements writes it back.
	/// </summary>
	private Rect suspiciousCamRect = new Rect();

	public Camera tooltipCamera;

	/// <summary>
	/// Looked up once in Start by the "NetworkViewCamera" tag and reused by every redraw call
	/// below.
	/// </summary>
	private GameObject networkviewCamera;

	void Awake()
	{
		instance = this;
	}

	protected override void Start() 
	{
		base.Start();
		// The rect is captured after base.Start() so any setup done there is included in the saved
		// value.
		suspiciousCamRect = mcView.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList[0].rect;
		this.networkviewCamera = GameObject.FindGameObjectWithTag("NetworkViewCamera");
	}

	protected override void AdditionalViewElements()
	{
		// Only the height is kept: x becomes iconBarSize, y becomes 0 and width becomes 1 in
		// viewport units.
		float height = mcView.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList[0].rect.height;
		mcView.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList[0].rect = new Rect(iconBarSize, 0, 1, height);

		// The redraw is skipped when the tagged object has no CameraPostRender component.
		if (networkviewCamera.GetComponent<CameraPostRender>() != null)
		{
			networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();
		}
	}

	protected override void ResetAdditionalElements()
	{
		mcView.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList[0].rect = suspiciousCamRect;
		// After the saved rect is restored, FixScreen on the same camera's ViewportFixed component
		// is called to adjust the viewport again.
		mcView.suspiciousMeter.GetComponent<EditOnMaximize>().cameraList[0].gameObject.GetComponent<ViewportFixed>().FixScreen();

		if (networkviewCamera.GetComponent<CameraPostRender>() != null)
		{
			networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();
		}
	}

	protected override void SetResetAnchors()
	{
		// Clearing first means repeated calls rebuild slots 0 to 5 from scratch instead of
		// appending duplicates.
		spriteAnchorList.Clear();

		// The tooltip camera's far clip plane is reset to 1000 here; MaximizeView lowers it to 10,
		// which hides anything farther than 10 units from that camera.
		tooltipCamera.farClipPlane = 1000;

		//Set networkview anchors
		EditOnMaximize networkViewEditOnMaximize = mcView.networkView.GetComponent<EditOnMaximize>();

		UISprite networkFieldSprite = networkViewEditOnMaximize.anchors[0].GetComponent<UISprite>();

		// Slot 0 is anchors[0], slot 1 is anchors[1] and slot 2 is anchors[2]; ResetView reads
		// them back by the same indices.
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[0].left = networkFieldSprite.leftAnchor.absolute;
		spriteAnchorList[0].right = networkFieldSprite.rightAnchor.absolute;
		spriteAnchorList[0].top = networkFieldSprite.topAnchor.absolute;
		spriteAnchorList[0].down = networkFieldSprite.bottomAnchor.absolute;

		UISprite gridSprite = networkViewEditOnMaximize.anchors[1].GetComponent<UISprite>();

		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[1].left = gridSprite.leftAnchor.absolute;
		spriteAnchorList[1].right = gridSprite.rightAnchor.absolute;
		spriteAnchorList[1].top = gridSprite.topAnchor.absolute;
		spriteAnchorList[1].down = gridSprite.bottomAnchor.absolute;

		UISprite buttonBackgroundSprite = networkViewEditOnMaximize.anchors[2].GetComponent<UISprite>();

		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[2].left = buttonBackgroundSprite.leftAnchor.absolute;
		spriteAnchorList[2].right = buttonBackgroundSprite.rightAnchor.absolute;
		spriteAnchorList[2].top = buttonBackgroundSprite.topAnchor.absolute;
		spriteAnchorList[2].down = buttonBackgroundSprite.bottomAnchor.absolute;

		UILabel namePlayerLabel = networkViewEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		// The label's font size goes into the inherited fontSize field rather than the list,
		// because MaximizeView changes it to 17.
		fontSize = namePlayerLabel.fontSize;

		spriteAnchorList.Add(new SpriteAnchor());
		// Only the left offset is saved for the label, matching the single offset that
		// MaximizeView changes.
		spriteAnchorList[3].left = namePlayerLabel.leftAnchor.absolute;

		//Save suspiciou anchors
		EditOnMaximize suspiciousEditOnMaximize = mcView.suspiciousMeter.GetComponent<EditOnMaximize>();
		
		// Slot 4 belongs to the suspicious meter's anchors[0], so list slots stop matching anchor
		// indices from here on.
		spriteAnchorList.Add(new SpriteAnchor());

		UISprite suspiciousFieldSprite = suspiciousEditOnMaximize.anchors[0].GetComponent<UISprite>();
		spriteAnchorList[4].left = suspiciousFieldSprite.leftAnchor.absolute;
		spriteAnchorList[4].right = suspiciousFieldSprite.rightAnchor.absolute;
		spriteAnchorList[4].top = suspiciousFieldSprite.topAnchor.absolute;
		spriteAnchorList[4].down = suspiciousFieldSprite.bottomAnchor.absolute;

		UISprite minimizeButtonSprite = networkViewEditOnMaximize.anchors[4].GetComponent<UISprite>();

		// The network view's anchors[4], the minimize button, is stored in slot 5 because slot 4
		// is already taken.
		spriteAnchorList.Add(new SpriteAnchor());
		spriteAnchorList[5].left = minimizeButtonSprite.leftAnchor.absolute;
		spriteAnchorList[5].right = minimizeButtonSprite.rightAnchor.absolute;
		spriteAnchorList[5].top = minimizeButtonSprite.topAnchor.absolute;
		spriteAnchorList[5].down = minimizeButtonSprite.bottomAnchor.absolute;
	}

	protected override void MaximizeView()
	{
		//Set maximize anchors

		if (MaximiseTacticalMapEvent != null)
		{
			// Subscribers are notified before any anchor changes in this class, unlike
			// TacticalMapMaximizeInfo, which raises its event last.
			MaximiseTacticalMapEvent();
		}

		tooltipCamera.farClipPlane = 10;

		EditOnMaximize networkViewEditOnMaximize = mcView.networkView.GetComponent<EditOnMaximize>();

		UISprite networkFieldSprite = networkViewEditOnMaximize.anchors[0].GetComponent<UISprite>();

		// Fixed offsets replace the saved ones; they stay in effect until ResetView copies
		// spriteAnchorList back.
		networkFieldSprite.leftAnchor.absolute = 0;			
		networkFieldSprite.rightAnchor.absolute = -3;			
		networkFieldSprite.bottomAnchor.absolute = -30;		
		networkFieldSprite.topAnchor.absolute = 0;	

		UISprite gridSprite = networkViewEditOnMaximize.anchors[1].GetComponent<UISprite>();

		gridSprite.leftAnchor.absolute = 33;		
		gridSprite.rightAnchor.absolute = -33;			
		gridSprite.bottomAnchor.absolute = -30;		
		gridSprite.topAnchor.absolute = 0;	

		UISprite buttonBackgroundSprite = networkViewEditOnMaximize.anchors[2].GetComponent<UISprite>();
		
		buttonBackgroundSprite.leftAnchor.absolute = 33;		
		buttonBackgroundSprite.rightAnchor.absolute = -33;			
		buttonBackgroundSprite.bottomAnchor.absolute = 0;		
		buttonBackgroundSprite.topAnchor.absolute = 0;

		UILabel namePlayerLabel = networkViewEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		// Label text is set to size 17 and moved to 10 on the left; ResetView restores fontSize
		// and slot 3.
		namePlayerLabel.fontSize = 17;
		namePlayerLabel.leftAnchor.absolute = 10;

		//Set suspiciou anchors
		EditOnMaximize suspiciousEditOnMaximize = mcView.suspiciousMeter.GetComponent<EditOnMaximize>();
		
		UISprite suspiciousFieldSprite = suspiciousEditOnMaximize.anchors[0].GetComponent<UISprite>();
		// All four offsets are zero, so the suspicious field sits exactly on its anchor targets.
		suspiciousFieldSprite.leftAnchor.absolute = 0;			
		suspiciousFieldSprite.rightAnchor.absolute = 0;			
		suspiciousFieldSprite.bottomAnchor.absolute = 0;		
		suspiciousFieldSprite.topAnchor.absolute = 0;	

		UISprite minimizeButtonSprite = networkViewEditOnMaximize.anchors[4].GetComponent<UISprite>();

		// Left and right differ by 20, and bottom and top differ by 20, giving the button a 20 by
		// 20 area.
		minimizeButtonSprite.leftAnchor.absolute = -30;			
		minimizeButtonSprite.rightAnchor.absolute = -10;			
		minimizeButtonSprite.bottomAnchor.absolute = -28;		
		minimizeButtonSprite.topAnchor.absolute = -8;

		// While maximized, the button shows the minimizedIcon set: "Down" for pressed and "Up" for
		// every other state.
		minimizeButtonSprite.spriteName = minimizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().pressedSprite = minimizedIcon+"Down";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().hoverSprite = minimizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().normalSprite = minimizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().disabledSprite = minimizedIcon+"Up";

		// Runs after all layout changes so the network view collider is reset against the new
		// sizes.
		FindNetworkViewHelper.ResetNetworkViewCollider();
	}
	
	protected override void ResetView()
	{
		//Reset networkview anchors
		if (MinimiseTacticalMapEvent != null)
		{
			MinimiseTacticalMapEvent();
		}

		EditOnMaximize networkViewEditOnMaximize = mcView.networkView.GetComponent<EditOnMaximize>();

		// The line redraw here runs before the saved anchors are written back.
		if (networkviewCamera.GetComponent<CameraPostRender>() != null)
		{
			networkviewCamera.GetComponent<CameraPostRender>().RedrawNetworkLines();
		}

		UISprite networkFieldSprite = networkViewEditOnMaximize.anchors[0].GetComponent<UISprite>();

		// Each anchor gets the value SetResetAnchors saved at the same slot; an empty list would
		// fail at index 0.
		networkFieldSprite.leftAnchor.absolute = spriteAnchorList[0].left;			
		networkFieldSprite.rightAnchor.absolute = spriteAnchorList[0].right;			
		networkFieldSprite.topAnchor.absolute = spriteAnchorList[0].top;			
		networkFieldSprite.bottomAnchor.absolute = spriteAnchorList[0].down;	

		UISprite gridSprite = networkViewEditOnMaximize.anchors[1].GetComponent<UISprite>();

		gridSprite.leftAnchor.absolute = spriteAnchorList[1].left;	
		gridSprite.rightAnchor.absolute = spriteAnchorList[1].right;			
		gridSprite.topAnchor.absolute = spriteAnchorList[1].top;			
		gridSprite.bottomAnchor.absolute = spriteAnchorList[1].down;

		UISprite buttonBackgroundSprite = networkViewEditOnMaximize.anchors[2].GetComponent<UISprite>();
		
		buttonBackgroundSprite.leftAnchor.absolute = spriteAnchorList[2].left;		
		buttonBackgroundSprite.rightAnchor.absolute = spriteAnchorList[2].right;			
		buttonBackgroundSprite.topAnchor.absolute = spriteAnchorList[2].top;			
		buttonBackgroundSprite.bottomAnchor.absolute = spriteAnchorList[2].down;

		UILabel namePlayerLabel = networkViewEditOnMaximize.anchors[3].GetComponent<UILabel>();		
		// The label regains the font size saved in SetResetAnchors, replacing the 17 set by
		// MaximizeView.
		namePlayerLabel.fontSize = fontSize;
		namePlayerLabel.leftAnchor.absolute = spriteAnchorList[3].left;


		//Reset suspiciou anchors
		EditOnMaximize suspiciousEditOnMaximize = mcView.suspiciousMeter.GetComponent<EditOnMaximize>();
		
		UISprite suspiciousFieldSprite = suspiciousEditOnMaximize.anchors[0].GetComponent<UISprite>();

		// The suspicious field reads slot 4 and the minimize button reads slot 5, mirroring the
		// order in SetResetAnchors.
		suspiciousFieldSprite.leftAnchor.absolute = spriteAnchorList[4].left;			
		suspiciousFieldSprite.rightAnchor.absolute = spriteAnchorList[4].right;			
		suspiciousFieldSprite.topAnchor.absolute = spriteAnchorList[4].top;			
		suspiciousFieldSprite.bottomAnchor.absolute = spriteAnchorList[4].down;

		UISprite minimizeButtonSprite = networkViewEditOnMaximize.anchors[4].GetComponent<UISprite>();

		minimizeButtonSprite.leftAnchor.absolute = spriteAnchorList[5].left;			
		minimizeButtonSprite.rightAnchor.absolute = spriteAnchorList[5].right;			
		minimizeButtonSprite.topAnchor.absolute = spriteAnchorList[5].top;			
		minimizeButtonSprite.bottomAnchor.absolute = spriteAnchorList[5].down;


		// The button goes back to the maximizedIcon set, using the same "Up" and "Down" suffix
		// pattern as MaximizeView.
		minimizeButtonSprite.spriteName = maximizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().pressedSprite = maximizedIcon+"Down";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().hoverSprite = maximizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().normalSprite = maximizedIcon+"Up";
		networkViewEditOnMaximize.anchors[4].GetComponent<UIButton>().disabledSprite = maximizedIcon+"Up";
	}
}
