using UnityEngine;

public class GetNumberOfWindows : MonoBehaviour {
	
	GameObject[] windows;
	
	// Use this for initialization
	void Start () {
		// Only windows tagged Window that exist at Start are captured; later ones are not.
		windows = GameObject.FindGameObjectsWithTag("Window");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
