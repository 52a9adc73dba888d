/*
 * Logs trigger enter and exit, plus a stay message each physics step while a collider remains
 * inside.
 */
using UnityEngine;

public class TriggerTest2 : MonoBehaviour
{
	private void OnTriggerStay(Collider col)
	{
		Debug.Log("Stay " + col);
	}

	private void OnTriggerEnter(Collider col)
	{
		Debug.Log("Enter " + col);
	}

	private void OnTriggerExit(Collider col)
	{
		Debug.Log("Exit " + col);
	}
}
