/*
 * Alarm node icon in the network view. At start it reads the linked AlarmInteractable's state into
 * its sound and on/off states. It can pulse its button sprite in colour and scale until StopPulse
 * is called. EnableHackOpportunity opens a timed crack, and when that crack finishes the alarm is
 * turned on, either by RPC or by a direct call.
 */
using UnityEngine;
using System.Collections.Generic;
using Realtime.Messages;


public class NetworkViewIconInfoAlarm : NetworkViewIconInfoDevice
{
	private Color startColor;
	private Color endColor;
	private Vector3 labelScale;
	private Vector3 backgroundScale;

	/// <summary>
	/// Seconds for each leg of the ping-pong scale and colour tweens.
	/// </summary>
	private float durationAlarm = 0.2f;

	/// <summary>
	/// Seconds passed to CrackNode when the hack opportunity opens.
	/// </summary>
	private const float deactivationWindowDuration = 3f;

	/// <summary>
	/// Inspector values of the two states, copied before Start replaces them with the
	/// interactable's state.
	/// </summary>
	private AlarmOnOffState _initialAlarmOnOffState;
	private AlarmSoundStates _initialAlarmSoundState;

	public AlarmSoundStates currentAlarmSoundState;
	public AlarmOnOffState currentAlarmOnOffState;

	private Dictionary<string, string> localizedData;

	protected override void Start ()
	{
		_initialAlarmSoundState = currentAlarmSoundState;
		_initialAlarmOnOffState = currentAlarmOnOffState;

		relatedInteractableObject = GetRelatedInteractableObject ();

		if (relatedInteractableObject != null)
		{
			// The sound state takes enum value 0 when the alarm is On and 1 otherwise. The next
			// line gives on/off value 1 only for Disabled.
			currentAlarmSoundState = (AlarmSoundStates)((relatedInteractableObject as AlarmInteractable).alarmstate == AlarmInteractable.AlarmStates.On ? 0 : 1);
			currentAlarmOnOffState = (AlarmOnOffState)((relatedInteractableObject as AlarmInteractable).alarmstate == AlarmInteractable.AlarmStates.Disabled ? 1 : 0);
		}

		localizedData = LocalizationGUI.instance.Localized_Data;
	}

	protected override void SetPopupOptions ()
	{
		popupOptions = new string[]{ "SoundState", "OnOffState" };
	}

	private void SetToInitialValues ()
	{
		buttonSprite.color = Color.white;
		buttonSprite.transform.localScale = backgroundScale;
	}

	public void PulseIconPingPong ()
	{
		startColor = ColorHelper.HackedNode;
		endColor = Color.red;
		// Captured so that SetToInitialValues can restore the sprite's scale once StopPulse's
		// tween ends.
		backgroundScale = buttonSprite.transform.localScale;
		labelScale = buttonLabel.transform.localScale;

		// ClampMagnitude shrinks the vector only if its length exceeds twice its x. A uniform
		// scale of (1,1,1) has length about 1.73, which is under 2, so it stays unchanged.
		buttonLabel.transform.localScale = Vector3.ClampMagnitude (buttonLabel.transform.localScale, buttonLabel.transform.localScale.x * 2);
		buttonSprite.transform.localScale = Vector3.ClampMagnitude (buttonSprite.transform.localScale, buttonSprite.transform.localScale.x * 2);

		var scaleTween = TweenScale.Begin (buttonSprite.gameObject, durationAlarm, Vector3.Scale (buttonSprite.transform.localScale, pulseScale));
		var colorTween = TweenColor.Begin (buttonSprite.gameObject, durationAlarm, Color.red);
		scaleTween.style = UITweener.Style.PingPong;
		colorTween.style = UITweener.Style.PingPong;
	}

	public void StopPulse ()
	{
		// Reuses the tween components that PulseIconPingPong's Begin calls put on the sprite, so
		// the pulse must have started first or GetComponent returns null.
		buttonSprite.GetComponent<TweenColor> ().from = Color.white;
		buttonSprite.GetComponent<TweenColor> ().to = endColor;
		buttonSprite.GetComponent<TweenScale> ().style = UITweener.Style.Once;
		buttonSprite.GetComponent<TweenColor> ().style = UITweener.Style.Once;
		// Replaces any earlier finish callbacks, so the last one-way colour pass ends by restoring
		// white and the scale captured when the pulse started.
		EventDelegate resetDelegate = new EventDelegate (SetToInitialValues);
		List<EventDelegate> onEnd = new List<EventDelegate> ();
		onEnd.Add (resetDelegate);
		buttonSprite.GetComponent<TweenColor> ().onFinished = onEnd;
	}

	public override void UpdateHackedPopUpMenu ()
	{
		
	}

	public override void OnDoubleClick ()
	{
		base.OnDoubleClick ();

		if (HackerIconOnNode ())
			ExecuteAction ();
	}

	public bool ExecuteAction (string actionToExecute = "")
	{
		return false;
	}

	private void GetRelatedInteractableObjectState ()
	{
		relatedInteractableObject = GetRelatedInteractableObject ();
		if (relatedInteractableObject != null)
		{
			AlarmInteractable alarmState = relatedInteractableObject.GetComponent<AlarmInteractable> ();
			if (alarmState != null)
			{
				// On and Off set only the sound state, and Disabled and Destroyed set only the
				// on/off state. Any other value changes neither.
				switch (alarmState.alarmstate) {
					case AlarmInteractable.AlarmStates.On:
						currentAlarmSoundState = AlarmSoundStates.TurnOn;
						break;
					case AlarmInteractable.AlarmStates.Off:
						currentAlarmSoundState = AlarmSoundStates.TurnOff;
						break;
					case AlarmInteractable.AlarmStates.Disabled:
						currentAlarmOnOffState = AlarmOnOffState.Disabled;
						break;
					case AlarmInteractable.AlarmStates.Destroyed:
						currentAlarmOnOffState = AlarmOnOffState.Disabled;
						break;
				}
			} else
			{
				Debug.LogError ("ERROR: Alarm state is null");
			}
		}
	}

	public override void ResetStatus ()
	{
		base.ResetStatus ();
	}

	public void EnableHackOpportunity ()
	{
		CrackNode (deactivationWindowDuration, true);
	}

	protected override void OnFinishCrackNode ()
	{
		Debug.Log ("Turn On Alarm");
		// The direct cast throws if the related object is not an AlarmInteractable.
		AlarmInteractable alarm = (AlarmInteractable)GetRelatedInteractableObject ();
		// The multiplayer MC role asks the master client to run the action. Single player, or a
		// one-player room where this client is master, runs it locally. Any other case does
		// nothing.
		if (GameInfo.IsMulti () && GameInfo.gameRole == GameRole.MC)
			alarm.photonView.RPC ("Action", PhotonTargets.MasterClient, -1000); // activates action ON
		else if (GameInfo.IsSingle () || (PhotonNetwork.room.playerCount == 1 && PhotonNetwork.isMasterClient))
			alarm.Action (-1000);
	}
}
