using UnityEngine;

public class GetComponentInChildrenTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Logs every frame.
		Debug.LogWarning("Component found is: " + GetComponentInChildren<SetMarkerFloor>());
	}
}
