/*
 * A click sets pressed, and the next Update clears it.
 */
using UnityEngine;

public class ButtonSpawnAmmo : MonoBehaviour {

	public bool pressed = false;
	
	void OnClick () {

		pressed = true;
	}

	void Update () {
		pressed = false;
	}
}
