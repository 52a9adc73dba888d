/*
 * Handles OnClick with an empty body, so a click does nothing.
 */
using UnityEngine;

public class DebugCrack : MonoBehaviour {

	void OnClick() {
	}
}
