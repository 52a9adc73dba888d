/*
 * Shows a security camera on the map, switching to the alternate marker when the camera object is
 * destroyed or missing. Otherwise SetMarkerColor picks the sprite name and color from the camera's
 * state, and UpdateMarker turns the icon to follow the camera's yaw after the base reparenting and
 * coloring. Marker swapping here runs every frame in every role, not only for the MC after the
 * game starts as in the base Update. Clicking connects the network view to the camera identified
 * by the interactable's tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetCameraIcon : SetMapIcon {
	
	public GameObject lightbeam;

	List<InteractableObject> ioList;
	SecurityCamInteractable cam;
	Color color;

	GameObject[] brokenCameraList;
	
	protected override bool IsAlternateState() {
		bool alternateState = false;
		if(interactableObject !=null) {
			alternateState = interactableObject.hasBeenDestroyed;
		}
		else {
			// A missing interactable counts as destroyed, so the alternate marker is shown.
			alternateState = true;
		}
		return alternateState;
	}
	protected override void SetMarkerColor() {
		if (cam==null){
			cam              = (SecurityCamInteractable)interactableObject;
		}
		if (normalMarkerSprite!=null){
			// A state not listed here leaves the sprite and color as they were.
			switch (cam.cameraState){
				case SecurityCamInteractable.SecurityCamStates.Disabled: 
					normalMarkerSprite.color = Color.white;
					normalMarkerSprite.spriteName = "IconCameraHacked";
					break;
				case SecurityCamInteractable.SecurityCamStates.Alarm:
					normalMarkerSprite.color = colorAlarm;
					normalMarkerSprite.spriteName = "IconCamera";
					break;
				case SecurityCamInteractable.SecurityCamStates.Active:
					normalMarkerSprite.color = colorActive;
					normalMarkerSprite.spriteName = "IconCamera";
					break;
				case SecurityCamInteractable.SecurityCamStates.Scanning:
					normalMarkerSprite.color = colorScanning;
					normalMarkerSprite.spriteName = "IconCamera";
					break;
			}
		}
	}

	public override void ClickEvent() {
		base.ClickEvent();

		NetworkViewLogic.instance.ConnectToCamera(interactableObject.tag);
	}
	
	protected override void Update () {
		if(MissionFlowManager.gameHasStarted) {
			if(GameInfo.gameRole == GameRole.MC && !(GameInfo.IsAlnevan)) {
				if(cameraFollowScript == null) {
					cameraFollowScript = GameObject.FindGameObjectWithTag("MinimapCamera").GetComponent<CameraFollow>();
				}
			}
		}
	
		if(IsAlternateState()) {
			if(alternateMarker == normalMarker) {
				// The error is only logged; the swap below still runs.
				Debug.LogError("Alternate marker can't be the same as the normal marker! WILL BREAK!", this);
			}
			if(alternateMarker != null && !alternateMarkerSprite.enabled) {
				alternateMarkerSprite.enabled = true;
			}
			if(normalMarkerSprite.enabled) {
				normalMarkerSprite.enabled = false;
			}
			if(alternateMarker != null && currentMarker != alternateMarker) {
				currentMarker = alternateMarker;
			}
		}
		else {
			if(alternateMarker != null && alternateMarkerSprite.enabled) {
				alternateMarkerSprite.enabled = false;
			}
			if(!normalMarkerSprite.enabled) {
				normalMarkerSprite.enabled = true;
			}
			if(currentMarker != normalMarker) {
				currentMarker = normalMarker;
			}
		}
		
		UpdateMarker();
		
		DisableInactiveScripts();
	}

	/// <summary>
	/// Its first call only caches the objects tagged SecurityCamInfo; later calls tint the current
	/// marker's material red if any of them lists this GameObject in its markers field.
	/// </summary>
	void GetBrokenCameraList(){
			if (brokenCameraList==null){
				brokenCameraList = GameObject.FindGameObjectsWithTag("SecurityCamInfo");
			}
			else{
				for (int i=0;i<brokenCameraList.Length;i++){
					if (this.gameObject == brokenCameraList[i].GetComponent<SecurityCameraInfo>().markers){
						currentMarker.renderer.material.color = Color.red.linear;
					}
				}
			}
		
	}
	protected override void ResetMarkerState() {
		base.ResetMarkerState();
	}
	protected override void UpdateMarker() {
		base.UpdateMarker();

		if (interactableObject){
			// Only the camera's local Y euler angle is copied, so the
			// icon turns with the camera while X and Z keep the icon's own angles.
			this.transform.localRotation = Quaternion.Euler(this.transform.localEulerAngles.x,
			                                              interactableObject.transform.localEulerAngles.y,
			                                              this.transform.localEulerAngles.z);
		}
		else{
				// Without an interactable there is no rotation to copy, so this only logs the
				// object and level name.
				Debug.LogError ("ERROR: interactableObject variable not set for camera icon: " + gameObject.name + " at " + Application.loadedLevelName);
			}
	}
}
