/*
 * A click sets and logs pressed, and each Update clears it.
 */
using UnityEngine;

public class ButtonSpawnMedKit : MonoBehaviour {
	
	public bool pressed = false;
	
	void OnClick () {

		pressed = true;
		Debug.Log("The medikit button : " + pressed);
	}
	
	void Update () {		
		pressed = false;
	}
}
