using UnityEngine;

public class TestSecZoneVisualization : MonoBehaviour {

	public bool changeState;
	// Update is called once per frame
	void Update () {
		// Toggles IsDeactivated once per tick of the flag.
		if(changeState) {
			GetComponent<SecurityZoneVisualisation>().IsDeactivated = !GetComponent<SecurityZoneVisualisation>().IsDeactivated;
			changeState = false;
		}
	}
}
