/*
 * Declares Start, Update and OnGUI, all empty.
 */
using UnityEngine;

public class PrintOwnership : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
	}
}
