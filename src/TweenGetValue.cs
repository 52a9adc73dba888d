using UnityEngine;

public class TweenGetValue : MonoBehaviour {

    public TweenValue tweenValue;
	// Use this for initialization
    void Start () {
        // Copies padding and height from the linked TweenValue once, at start.
        GetComponent<UITable>().padding.y = tweenValue.PaddingY;
        GetComponent<Transform>().LocalSetY(tweenValue.transformY);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
