using UnityEngine;

public class TestWhileReport : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int i = 0;
		// Calls RegisterWhileLoop 10000 times, then stops.
		while(true) {
			i++;
			if(i > 10000 ) break;
			this.RegisterWhileLoop();
		}
	}
}
