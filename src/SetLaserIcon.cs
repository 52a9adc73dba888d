/*
 * Shows a laser grid with both markers kept active and enabled, choosing which one is visible by
 * sprite alpha rather than by enabling sprites. The alternate marker is opaque while the lasers
 * are disabled and blinks while the laser object reports blinking. Clicking disconnects the lasers
 * unless they are already disabled, and UpdateMarker here only sets the panel layer and color
 * without reparenting.
 */
using UnityEngine;

public class SetLaserIcon : SetMapIcon {
	
	LaserIObject laserIObject;

	protected override void Start() {
		base.Start();
		// Cast once here, so interactableObject must be a LaserIObject by Start.
		laserIObject = (LaserIObject)interactableObject;
		alternateMarkerSprite.enabled = normalMarkerSprite.enabled = true;
	}
	
	protected override bool IsAlternateState() {
		return laserIObject.IsLasersDisabled;
	}
	
	public override void ClickEvent ()
	{
		// Returning early skips the base selection and pulse for lasers already off.
		if(laserIObject.IsLasersDisabled) {
			return;
		}
		
		base.ClickEvent ();
		laserIObject.DisconnectedByHacker();
	}
	
	bool resetColors = false;
	
	protected override void Update() {
		if(MissionFlowManager.gameHasStarted &&
		   GameInfo.gameRole == GameRole.MC)
		{
			if(!alternateMarker.activeSelf)
			{
				NGUITools.SetActive(alternateMarker, true);
			}
			if(!normalMarker.activeSelf)
			{
				NGUITools.SetActive(normalMarker, true);
			}
			if(laserIObject.IsBlinking()) {
				// resetColors is set on every non-blinking frame, so the first blinking frame
				// restores both sprites to opaque white once.
				if(resetColors) {
					alternateMarkerSprite.color = Color.white;
					normalMarkerSprite.color = Color.white;
					resetColors = false;
				}
				// Alpha goes 0 to 1 and back every 0.25 s; at Time.time 0.1 it is 0.8, at 0.2 it
				// is 0.4.
				float a = Mathf.PingPong(Time.time * 8, 1f);
				alternateMarkerSprite.color = new Color(1f, 1f, 1f, a);
			}
			else 
			{
				resetColors = true;
				if(IsAlternateState()) {
					
					alternateMarkerSprite.color = Color.white;
					if(normalMarkerSprite.color.a > 0f)
					{
						normalMarkerSprite.color = new Color(1f, 1f, 1f, 0f);
					}
				}
				else 
				{
					if(alternateMarkerSprite.color.a > 0f)
					{
						alternateMarkerSprite.color = new Color(1f, 1f, 1f, 0f);
					}
					normalMarkerSprite.color = Color.white;
				}
			}
			UpdateMarker();
		}
		DisableInactiveScripts();
		
	}

	protected override void UpdateMarker ()
	{
		if(nguiPanel.layer != LayerMask.NameToLayer("MinimapActive")) {
			nguiPanel.transform.SetLayer(LayerMask.NameToLayer("MinimapActive"));
		}

		SetMarkerColor();

	}

	public override void EnableSelection() {
		nguiPanel.transform.SetLayer(LayerMask.NameToLayer("MinimapActive"));

		GameObject mapRoot = TacticalMapHelper.MapRoot();
		if(mapRoot != null) {
			TacticalMapSelection ts = mapRoot.GetComponent<TacticalMapSelection>();
			ts.SetActive(selection);
		}
	}

}
