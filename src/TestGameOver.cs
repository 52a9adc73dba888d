using UnityEngine;

/// <summary>
/// Empty script.
/// </summary>
public class TestGameOver : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
