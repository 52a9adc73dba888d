using UnityEngine;

/// <summary>
/// Only resets the test flag.
/// </summary>
public class TestOptionsDifficulty : MonoBehaviour {

	public bool test;
	// Update is called once per frame
	void Update () {
		if(test) {
			test = false;
		}
	}
}
