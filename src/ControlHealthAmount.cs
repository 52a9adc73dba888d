using UnityEngine;

public class ControlHealthAmount : MonoBehaviour {
	
	public int amount;
	
	// Update is called once per frame
	void Update () {
		// Rewrites the label from amount every frame; needs a UILabel on this object.
		gameObject.GetComponent<UILabel>().text = amount.ToString();
	}
}
