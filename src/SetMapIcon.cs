/*
 * Base for tactical map icons that pair a normal and an alternate marker and show one of them
 * through the nguiPanel. Awake picks the panel and resets to the normal marker, and Start fetches
 * each marker's sprite and collider and the map's selection script. Each frame for the MC after
 * the game starts, once the related network icon node is found, Update picks a marker from
 * IsAlternateState, and UpdateMarker reparents the panel under it and calls the SetMarkerColor
 * hook that subclasses fill in. Clicking focuses the node, then selects and pulses this icon 0.1 s
 * later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetMapIcon : Photon.MonoBehaviour {

	//control these states through the inspector
	public GameObject normalMarker;
	public GameObject alternateMarker;
	
	/// <summary>
	/// Whichever marker is shown; UpdateMarker, DisableInactiveScripts, PulseIcon and
	/// SetToInitialValues read it, so it must be set before they run.
	/// </summary>
	protected GameObject currentMarker;
	
	/// <summary>
	/// Multiplied component-wise onto the current scale as the pulse target, so (1,1,1) tweens to
	/// (1.25,1.25,1.25) and back.
	/// </summary>
	public Vector3 pulseScale = new Vector3(1.25f,1.25f,1.25f);
	

	public InteractableObject interactableObject;
	public GameObject nguiPanel;
	private UIPanel thisUIPanel;
	private Transform nguiPanelTransform;

	public GameObject		 selection;

	UICamera				 minimapCam;
	
	//for different color icons based on state  
	protected Color colorActive = new Color(.64f,.91f,.83f,1f);
	protected Color colorGreyIcons = new Color(.43f,.6f,.72f,1f);
	protected Color colorScanning = new Color(.93f,.85f,.36f,1f);
	protected Color colorAlarm = new Color(.88f,.24f,.18f,1f);
	
	Vector3 previousScale;
	float duration = 0.2f;
	
	protected float mLastClick = 0;
	protected bool doubleClick = false;
	
	/// <summary>
	/// Network icon matched by the interactable's tag; until it is found the base Update changes no
	/// marker.
	/// </summary>
	protected NetworkViewIconInfo node;
	
	/// <summary>
	/// Set at the first pulse to twice the marker's x scale and used as a length cap for the scale
	/// vector.
	/// </summary>
	public float maxMagnitude;

	public CameraFollow cameraFollowScript;
	protected UISprite normalMarkerSprite;
	protected UISprite alternateMarkerSprite;


	protected bool normalMarkerColliderDefaultState = false;
	protected Collider normalMarkerCollider;
	protected bool alternateMarkerColliderDefaultState = false;
	protected Collider alternateMarkerCollider;

	ControlMapIconScale[] scaleScripts;


	
	public delegate void PulseFinishedHandler();
	public event PulseFinishedHandler OnPulseFinished;
	
	bool maxMagnitudeSet = false;
	
	public bool IsSelected {
		// True only when the map's selection script exists, has a current selection, and that
		// selection is this icon's selection object.
		get { return selectionScript && selectionScript.currentSelection && selectionScript.currentSelection == selection; }
	}


	GameObject mapRoot;
	TacticalMapSelection selectionScript;

	protected virtual void Awake() {
		if (nguiPanel==null){
			nguiPanel=this.gameObject;
		}
		nguiPanelTransform = nguiPanel.transform;

		thisUIPanel = GetComponent<UIPanel>();

		// Run here so currentMarker points at the normal marker before the first Update.
		ResetMarkerState();
		
		if(GameInfo.gameRole == GameRole.MC) {
			cameraFollowScript = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();
		}

		scaleScripts = GetComponentsInChildren< ControlMapIconScale >(true);

	}

	protected virtual void Start() {
		// Start expects MapRoot to return an object carrying a TacticalMapSelection.
		mapRoot = TacticalMapHelper.MapRoot();
		selectionScript = mapRoot.GetComponent<TacticalMapSelection>();


		if (normalMarker){
			normalMarkerSprite = normalMarker.GetComponent<UISprite>();
			normalMarkerCollider = normalMarker.GetComponent<Collider>();
			if(normalMarkerCollider != null) {
				normalMarkerColliderDefaultState = normalMarkerCollider.enabled;
			}
		}

		if (alternateMarker){
			alternateMarkerSprite = alternateMarker.GetComponent<UISprite>();
			alternateMarkerCollider = alternateMarker.GetComponent<Collider>();
			if(alternateMarkerCollider != null) {
				alternateMarkerColliderDefaultState = alternateMarkerCollider.enabled;
			}			
		}
	}

	protected virtual void GetRelatedNetworkIcon() {
		// Looks up only while no node is cached and an interactable is set.
		if(node == null && interactableObject != null) {
			node = FindNetworkViewHelper.GetRelatedNetworkIcon(interactableObject.tag);
		}
	}
	
	public void SetMarkersLayer() {
		if(normalMarker.layer != gameObject.layer) {
			normalMarker.layer = gameObject.layer;
		}

		if(alternateMarker.layer != gameObject.layer) {
			alternateMarker.layer = gameObject.layer;
		}

		if(nguiPanel.layer != gameObject.layer) {
			nguiPanel.transform.SetLayer(gameObject.layer);
		}
	}

	protected virtual void Update() {
		
		if(MissionFlowManager.gameHasStarted &&
		   GameInfo.gameRole == GameRole.MC)
		{	
			if(cameraFollowScript == null) {
				cameraFollowScript = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();
			}

			if(node == null) {
				GetRelatedNetworkIcon();
			}	
			if(node != null) {	
				if(IsAlternateState()) {
					
					if(alternateMarker == normalMarker) {
						Debug.LogError("Alternate marker can't be the same as the normal marker! WILL BREAK!", this);
					}

					if(alternateMarkerSprite != null && !alternateMarkerSprite.enabled) {
						alternateMarkerSprite.enabled = true;
					}
					
					if(normalMarkerSprite != null && normalMarkerSprite.enabled) {
						normalMarkerSprite.enabled = false;
					}
					
					if(alternateMarker != null && currentMarker != alternateMarker) {
						currentMarker = alternateMarker;
					}
				}
				else {
					if(alternateMarkerSprite != null && alternateMarkerSprite.enabled) {
						alternateMarkerSprite.enabled = false;
					}

					if(normalMarkerSprite && !normalMarkerSprite.enabled) {
						normalMarkerSprite.enabled = true;
					}

					if(currentMarker != normalMarker) {
						currentMarker = normalMarker;
					}
				}
						
				UpdateMarker();
			}
		}
		
		// Runs every frame, whatever the role or node state, so colliders and the panel track the
		// current marker.
		DisableInactiveScripts();
		
	}

	/// <summary>
	/// Each collider is switched by ShouldColliderBeEnabled for the current marker's layer, and the
	/// UIPanel stays on only while the current marker is off MinimapInactiveLayer; the inequality
	/// checks avoid writing unchanged values.
	/// </summary>
	protected void DisableInactiveScripts(bool disableUIPanel = true) {
		if(normalMarkerCollider != null) {
			bool enableCollider = ShouldColliderBeEnabled(currentMarker, normalMarkerSprite, normalMarkerCollider);
			if(normalMarkerCollider.enabled != enableCollider) {
				normalMarkerCollider.enabled = enableCollider;
			}
		}
		
		if(alternateMarkerCollider != null) {
			bool enableCollider = ShouldColliderBeEnabled(currentMarker, alternateMarkerSprite, alternateMarkerCollider);
			if(alternateMarkerCollider.enabled != enableCollider) {
				alternateMarkerCollider.enabled = enableCollider;
			}
		}
		
		if(disableUIPanel) {
			bool inMask = currentMarker.layer != GameLayer.MinimapInactiveLayer;
			if(thisUIPanel != null && thisUIPanel.enabled != inMask) {
				thisUIPanel.enabled = inMask;
			}
		}
	}
	
	/// <summary>
	/// Returns false when col is set and the sprite is disabled, or the sprite is enabled but the
	/// target sits on MinimapInactiveLayer; otherwise true, including when col is null. When col is
	/// set, sprite must not be null.
	/// </summary>
	public static bool ShouldColliderBeEnabled(GameObject goToDetermineLayerFrom, UISprite sprite, Collider col) {
		bool targetIsInMinimap1 = false;
		if(goToDetermineLayerFrom != null) {
			targetIsInMinimap1 = goToDetermineLayerFrom.layer == GameLayer.MinimapInactiveLayer;
		}
		
		if(col != null) {
			if((sprite.enabled && targetIsInMinimap1) || !sprite.enabled) {
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Hides the alternate sprite and makes the normal marker current; if the normal marker has no
	/// UISprite, currentMarker keeps its old value.
	/// </summary>
	protected virtual void ResetMarkerState() {
		
		//the normal marker will always be enabled
		if(normalMarker) {
			normalMarkerSprite = normalMarker.GetComponent<UISprite>();
		}

		if(alternateMarker) {
			alternateMarkerSprite = alternateMarker.GetComponent<UISprite>();
		}

		if(alternateMarkerSprite != null) {
			alternateMarkerSprite.enabled = false;
		}
		
		if(normalMarkerSprite != null) {
			currentMarker = normalMarker;
		}
	}
	
	protected virtual bool IsAlternateState() {
		return false;
	}
	
	protected virtual bool IsCracked() {
		return node.isCracked();
	}
	
	
	void EnableMapScale(bool enabled)
	{
		// Looks the scripts up on each call and, unlike the cached field, skips inactive children.
		ControlMapIconScale[] scaleScripts = this.gameObject.GetComponentsInChildren<ControlMapIconScale>();
		
		for(int i = 0; i < scaleScripts.Length; i++)
		{
			scaleScripts[i].enabled = enabled;
		}
	}
	
	

	/// <summary>
	/// Keeps the panel as a child of the current marker at zero position and unit scale on the
	/// MinimapActive layer, then sets the selection scale and calls SetMarkerColor. Any exception,
	/// including one from a subclass's SetMarkerColor, is caught and logged so Update keeps
	/// running.
	/// </summary>
	protected virtual void UpdateMarker() {
		try {
			if(nguiPanelTransform.parent != currentMarker.transform) {
				nguiPanelTransform.parent = currentMarker.transform;
			}
			
			if(nguiPanelTransform.localPosition != Vector3.zero) {
				nguiPanelTransform.localPosition = Vector3.zero;
			}
			
			if(nguiPanelTransform.localScale != Vector3.one) {
				nguiPanelTransform.localScale = Vector3.one;
			}
			
			if(nguiPanel.layer != LayerMask.NameToLayer("MinimapActive")) {
				nguiPanel.transform.SetLayer(LayerMask.NameToLayer("MinimapActive"));
			}
			
			//selection scale
			Vector3 selectionScale = new Vector3(.6f,.6f);
			if(selection != null && selection.transform.localScale != selectionScale)
				selection.transform.localScale = selectionScale;
			
			SetMarkerColor();
		}
		catch(System.Exception e) {
			Debug.LogError("Error in UpdateMarker for: " + gameObject.name + ": " + e);
		}
	}
	
	/// <summary>
	/// Empty hook called at the end of UpdateMarker for subclasses to tint the marker.
	/// </summary>
	protected virtual void SetMarkerColor() {
		
	}
	
	/// <summary>
	/// Does nothing while a ping-pong pulse runs. On the first pulse after ReEnableScale, a marker
	/// at (1,1,1) sets maxMagnitude to 2; its length of about 1.73 is under the cap, so it tweens
	/// to 1.25 and back while the ControlMapIconScale scripts are off.
	/// </summary>
	public void PulseIcon() {
		if(isPingPong) { return; }
		if(!maxMagnitudeSet) {
			maxMagnitude = currentMarker.transform.localScale.x*2;
			maxMagnitudeSet = true;
		}
		currentMarker.transform.localScale = Vector3.ClampMagnitude( currentMarker.transform.localScale, maxMagnitude);
		previousScale = currentMarker.transform.localScale;
		EnableMapScale(false);
		TweenScale tw = TweenScale.Begin(currentMarker, duration, Vector3.Scale(currentMarker.transform.localScale, pulseScale));
		EventDelegate delegate1 = new EventDelegate(ReEnableScale);
		List<EventDelegate> del = new List<EventDelegate>();
		del.Add (delegate1);
		del.Add (new EventDelegate(ExecutePulseFinished));
		// Assigning the list replaces any onFinished handlers the tween already had.
		tw.onFinished = del;
		tw.style = UITweener.Style.PingPongOnce;
	}
	
	public void ExecutePulseFinished() {
		if(OnPulseFinished != null) {
			OnPulseFinished();
		}
	}

	public void PulseReset() {
		TweenScale.Begin(currentMarker, duration, Vector3.Scale(currentMarker.transform.localScale, previousScale));
	}
	public void ReEnableScale(){
		// Clearing the flag makes the next pulse recompute its cap from the scale at that time.
		maxMagnitudeSet = false;
		EnableMapScale(true);
	}
	
	public virtual void ClickEvent() {
		if(cameraFollowScript == null) {
			cameraFollowScript = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();
		}

		if(node != null) {
			node.ShowSelectionMarker();
			FindNetworkViewHelper.StabilizeCamera(true);
			node.CenterNetworkViewCamera();
			node.PulseIcon();
		}
		
		if(scaleScripts == null) {
			scaleScripts = GetComponentsInChildren< ControlMapIconScale >(true);
		}
		
		for(int i = 0; i < scaleScripts.Length; i++) {
			scaleScripts[i].IsPulsing = false;
		}

		// Invoke finds ClickMapIcon by name, so renaming that method breaks the delayed selection
		// without a compile error.
		Invoke("ClickMapIcon", 0.1f);
	}
	
	public virtual void ClickMapIcon() {
		EnableSelection();
		PulseIcon();
	}
	
	protected virtual void EnablePopup()
	{
		FindNetworkViewHelper.GetNetworkViewLogic().ClickedIcon = node;
	}
	
	/// <summary>
	/// Unlike UpdateMarker, this writes every value unconditionally, and selection must be set. It
	/// also switches the selection sprite and makes it the map's active selection.
	/// </summary>
	public virtual void EnableSelection() {
		nguiPanelTransform.parent = currentMarker.transform;
		nguiPanelTransform.localPosition = Vector3.zero;
		nguiPanelTransform.localScale = Vector3.one;
		
		nguiPanel.transform.SetLayer(LayerMask.NameToLayer("MinimapActive"));
		
		selection.GetComponent<UISprite>().spriteName = "SelectCursorComputer";
		
		//selection scale
		Vector3 selectionScale = new Vector3(.6f,.6f);
		selection.transform.localScale = selectionScale;
		
		GameObject mapRoot = TacticalMapHelper.MapRoot();
		if(mapRoot != null) {
			selectionScript = mapRoot.GetComponent<TacticalMapSelection>();
			selectionScript.SetActive(selection);
		}
	}
	
	
	protected virtual void ResetSelection() {
		mapRoot = TacticalMapHelper.MapRoot();
		selectionScript = mapRoot.GetComponent<TacticalMapSelection>();
		selectionScript.SetActive(selection);
	}
	
	
	protected bool GetMouseClick() {
		// NGUI reports the left mouse button as touch ID -1, so touches and other buttons give
		// false.
		return UICamera.currentTouchID == -1;
	}
	
	
	
	//fading out functions
	
	protected void FadeOutAndDestroyIcon(float fadeoutTime) {
		fadingOut = true;
		StartCoroutine("FadeOutAndDestroyCor", fadeoutTime);
		
	}
	
	/// <summary>
	/// Alpha is 1 minus elapsed/fadeoutTime, so with 2 s it is 0.75 after 0.5 s, and the whole
	/// GameObject is destroyed once the ratio reaches 1. A fadeoutTime of 0 gives NaN on the first
	/// frame, which fails the check, then infinity on the next, which destroys it.
	/// </summary>
	IEnumerator FadeOutAndDestroyCor(float fadeoutTime) {
		UISprite uiSprite = currentMarker.GetComponent<UISprite>();
		float time = 0f;
		while(true) {
			Color currentColor = uiSprite.color;
			float fadeout = time/fadeoutTime;
			if(fadeout >= 1) {
				Object.Destroy(gameObject);
				yield break;
			}
			else {
				uiSprite.color = new Color (currentColor.r, currentColor.g, currentColor.b, 1-fadeout);
			}

			time += Time.deltaTime;
			yield return null;
			MiscUtils.RegisterWhileLoop(this);
		}
	}


	//pulseIconPingPong
	protected bool isPingPong = false;
	/// <summary>
	/// Color the subclass Update alternates with colorActive while isPingPong is set.
	/// </summary>
	protected Color pingPongColor;
	protected bool fadingOut = false;

	/// <summary>
	/// Both markers and their ControlMapIconScale components must exist here, since neither is
	/// checked.
	/// </summary>
	protected void PulseIconPingPong(Color color) 
	{
		isPingPong = true;
		normalMarker.GetComponent<ControlMapIconScale>().IsPingPong = isPingPong;
		alternateMarker.GetComponent<ControlMapIconScale>().IsPingPong = isPingPong;
		pingPongColor = color;
	}
	
	protected void StopPulse()
	{
		isPingPong = false;
		
		if(normalMarker)
			normalMarker.GetComponent<ControlMapIconScale>().IsPingPong = isPingPong;
		if(alternateMarker)
			alternateMarker.GetComponent<ControlMapIconScale>().IsPingPong = isPingPong;
		// Resets the current marker to colorActive and unit scale so no pulse color or size
		// lingers.
		SetToInitialValues();
	}
	
	protected void SetToInitialValues()
	{
		UISprite sprite = currentMarker.GetComponent<UISprite>();
		sprite.color = colorActive;
		sprite.transform.localScale = Vector3.one;
	}

	public virtual void SetNewLayer(int layer) {}
}
