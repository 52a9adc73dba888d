using UnityEngine;

public class TableRepositionNow : MonoBehaviour {
	// Use this for initialization
    void Start () {
        // Needs a UITable on this object, and lays it out once at start.
        GetComponent<UITable>().repositionNow = true;
    }

	// Update is called once per frame
	void Update () {
	   
	}
}
