/*
 * Shows a door on the map, using the alternate marker while the door is unlocked and the normal
 * one while locked. Setting isMarkerDisabled before Start hides both sprites, their colliders and
 * the UIPanel, and stops all per-frame updates. Click and selection overrides are empty, so a door
 * icon does nothing when clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetDoorIcon : SetMapIcon, IFloorMarkerAssignable {

	DoorManager doorManager;
	
	int unlockedStateCount;
	int openStateCount;
	List<InteractableObject> ioList;
	
	DoorSecurity doorSec;
	
	protected override void Start() {
		base.Start();
		if(isMarkerDisabled)
		{
			DisableMarker();
		}
	}

	public bool isMarkerDisabled = false;

	protected override bool IsAlternateState () {
		if(doorManager == null) {
			doorManager = (DoorManager)interactableObject;
		}
		// The cast is cached; interactableObject must be a DoorManager.
		return !doorManager.Locked;
	}
	
	protected override void Update () {
		
		if(MissionFlowManager.gameHasStarted && !isMarkerDisabled) {
				if(IsAlternateState()) {
					// Only the normal sprite is toggled; the alternate sprite's enabled flag is
					// left unchanged.
					if(normalMarkerSprite.enabled) {
						normalMarkerSprite.enabled = false;
					}
					if(currentMarker != alternateMarker) {
						currentMarker = alternateMarker;
					}
				}
				else {
					if(!normalMarkerSprite.enabled) {
						normalMarkerSprite.enabled = true;
					}
					if(currentMarker != normalMarker) {
						currentMarker = normalMarker;
					}
				}
				
				UpdateMarker();

		}
		
		if(!isMarkerDisabled)
		{
			// Skipping this keeps a disabled marker's UIPanel off, since DisableInactiveScripts
			// would otherwise re-enable it by layer.
			DisableInactiveScripts();
		}
		

	}

	public override void EnableSelection ()
	{
	}

	public override void ClickEvent ()
	{
	}

	protected override void ResetSelection ()
	{
	}

	//for button usage
	public GameObject[] AllMarkers {
		// A new two-element array is built on each read.
		get{return new GameObject[]{normalMarker, alternateMarker};}
	}
	
	//for container level markers
	public void DisableMarker(){
		UIPanel uiPanel=this.GetComponent<UIPanel>();
		
		
		if(uiPanel!=null) {
			Debug.Log("disabling ui panel");
			uiPanel.enabled=false;
		}
		
		if(alternateMarkerSprite)
		{
			alternateMarkerSprite.enabled = false;
			alternateMarkerSprite.collider.enabled = false;
		}
		if(normalMarkerSprite)
		{
			normalMarkerSprite.enabled = false;
			normalMarkerSprite.collider.enabled = false;
		}
	}
}
