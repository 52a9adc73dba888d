// AlarmAudio.cs

using UnityEngine;

public class AlarmAudio : MonoBehaviour
{
	public SECTR_AudioCue	alarmSound;			//	Alarm sound cue.
	public SECTR_AudioCue	alarmDisabled;		//	Alarm disabled sound cue.
	public SECTR_AudioCue	alarmDestroyed;		//	Alarm destroyed sound cue.
	public LevelSound		levelSound;
	public AlarmInteractable alarmInteractable;
	public string alarmInteractableGUID;

	// Subscribes to the alarm's state changes...
	void Start() 
	{ 
		// Without an assigned interactable, no handler is registered and alarm changes play
		// nothing.
		if ( alarmInteractable != null )
		{
			alarmInteractable.AlarmStateChanged += HandleAlarmStateChanged; 
		}
	}
	/// <summary>
	/// Level sound resumes only when the alarm turns Off outside a dialog; any other state, or Off
	/// during a dialog, fades it out over 0.2 seconds. Destroyed and Disabled then also play their
	/// own cue.
	/// </summary>
	void HandleAlarmStateChanged( AlarmInteractable.AlarmStates alarmState )
	{
		if ( levelSound == null )
		{
			return;
		}

		if ( alarmState == AlarmInteractable.AlarmStates.Off && ConversationHandler.IsInDialog() == false)
		{
			levelSound.Activate();
		}
		else
		{
			levelSound.FadeOutFixed(0.2f);
		}

		if ( alarmState == AlarmInteractable.AlarmStates.Destroyed )
		{
			levelSound.audioZoneActor.PlayCueOnActor( alarmDestroyed, null );
		}
		else if( alarmState == AlarmInteractable.AlarmStates.Disabled )
		{
			levelSound.audioZoneActor.PlayCueOnActor( alarmDisabled, null );
		}
	}
}
