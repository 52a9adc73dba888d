using UnityEngine;

public class AlarmTrigger : InteractableObjectTrigger {

	/// <summary>
	/// Only the local player's own avatar causes the prompt.
	/// </summary>
	public override void OnTriggerEnter(Collider col) {
		// Spy has to be the one that's in range
		if (col.tag == "Player" && GameInfoHelper.GetMyAvatar() == col.transform.gameObject) {
			AlarmInteractable alarmInteractable = transform.parent.GetComponentInChildren<AlarmInteractable>();
			// Skips alarms that are no longer operative, so no prompt appears for an alarm that is
			// off.
			if (alarmInteractable != null && alarmInteractable.IsAlarmOperative()) { // Alarm is still on
				alarmInteractable.isPlayerInRange = true;
                alarmInteractable.SendPromptMessage();
            }
		}
	}

	public override void OnTriggerExit(Collider col) {
		// Spy has to be the one that's out of range
		if (col.tag == "Player" && GameInfoHelper.GetMyAvatar() == col.transform.gameObject) {
			AlarmInteractable alarmInteractable = transform.parent.GetComponentInChildren<AlarmInteractable>();
			// Exit also clears the selection highlight along with the prompt.
			if (alarmInteractable != null && alarmInteractable.IsAlarmOperative()) { // Alarm is still on
				alarmInteractable.isPlayerInRange = false;
				alarmInteractable.MarkSelected(false);
                alarmInteractable.RemovePromptMessage();
			}
		}
	}
}
