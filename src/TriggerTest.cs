/*
 * Logs, at error level, the name of each collider entering or leaving this object's trigger.
 */
using UnityEngine;

public class TriggerTest : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		Debug.LogError("TRIGGER ENTER: " + col.gameObject.name);
	}

	private void OnTriggerExit(Collider col)
	{
		Debug.LogError("TRIGGER EXIT: " + col.gameObject.name);
	}
}
