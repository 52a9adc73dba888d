using UnityEngine;

/// <summary>
/// Holds the padding and y values that TweenGetValue reads at start.
/// </summary>
public class TweenValue : MonoBehaviour {
    public int PaddingY;
    public float transformY;
	// Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
