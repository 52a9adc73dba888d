/*
 * Drives an alarm's map icon from the alarm's state, forcing the normal marker to show for the MC
 * or in single play and tinting or pulsing it. SetMarkerColor runs through the base UpdateMarker
 * each frame, and the alarmEnabled and isflashing flags make each state's actions run once on
 * entering it instead of every frame. While a ping-pong pulse is active, Update also scales the
 * marker and swaps its color.
 */
using UnityEngine;

public class SetAlarmIcon : SetMapIcon {

	bool alarmEnabled = false;
	AlarmInteractable alarm;

	bool isflashing = false;

	protected override void Start () {
		base.Start();
		normalMarkerSprite.color = colorActive;
	}

	protected override void SetMarkerColor() {
		if (alarm==null){
			alarm              = (AlarmInteractable)interactableObject;
		}

		switch (alarm.alarmstate){
		case(AlarmInteractable.AlarmStates.On):
			if (!alarmEnabled){
				normalMarkerSprite.color= colorActive;
				alarmEnabled=true;
				isflashing=false;
				// Starts a pulse that Update turns into alternating colorActive and colorAlarm.
				PulseIconPingPong(colorAlarm);
			}
			break;
		case(AlarmInteractable.AlarmStates.Off):
			// Checking isflashing too lets Off also stop a pulse started by the Flashing state.
			if (alarmEnabled||isflashing){
				isflashing = alarmEnabled=false;
				StopPulse();
				normalMarkerSprite.color = colorActive;
			}
			break;
		case(AlarmInteractable.AlarmStates.Disabled):
			if (alarmEnabled){
				isflashing = alarmEnabled=false;
				StopPulse();
				normalMarkerSprite.color = colorGreyIcons;
			}
			break;
		case(AlarmInteractable.AlarmStates.Destroyed):
			if (alarmEnabled){
				isflashing = alarmEnabled=false;
				StopPulse();
			}
			break;
		case(AlarmInteractable.AlarmStates.Flashing):
			if (!isflashing){
				isflashing=true;
				normalMarkerSprite.color=colorActive;
				PulseIconPingPong(colorGreyIcons);
			}
			break;
		}
	}

	public override void ClickEvent() {
		base.ClickEvent();
	}

	protected override bool IsAlternateState () {
		return false;
	}

	protected override void Update() {
		if(MissionFlowManager.gameHasStarted) {
			
			if(GameInfo.gameRole == GameRole.MC || GameInfo.IsSingle()) {
				if(cameraFollowScript == null) {
					cameraFollowScript = CameraFollow.Instance;
				}
				
				if (alternateMarkerSprite != null && alternateMarkerSprite.enabled){
					alternateMarkerSprite.enabled = false;
				}
				if (normalMarkerSprite && !normalMarkerSprite.enabled) {
					normalMarkerSprite.enabled = true;
				}
				if (currentMarker!=normalMarker){
					currentMarker = normalMarker;
				}
				
				UpdateMarker();
				
				if(isPingPong)
				{
					var minScale = 0.3f;
					var speed = 10.0f;
					// Scale runs from 0 to 0.3, so the marker grows between 1.0 and 1.3; at
					// Time.time 0.1, sin(1) is about 0.84 and scale is about 0.25, which exceeds
					// 0.15 and picks pingPongColor.
					var scale = Mathf.Abs(Mathf.Sin(Time.time * speed)) * minScale;
					currentMarker.transform.localScale = new Vector3(1.0f + scale, 1.0f + scale, 1.0f + scale);
					
					normalMarkerSprite.color = scale > minScale/2 ? pingPongColor : colorActive;
				}
			}
		}
	}
}
