using UnityEngine;

public class TestPopup : MonoBehaviour {

	public bool openPopup;
	// Update is called once per frame
	void Update () {
		if(openPopup) {
		    openPopup = false;
			// Inspector trigger for a one-button tinted popup.
			Popup.CreatePopup(PopupButton.One, "text",  PopupBlock.Tinted, "Yep", null, false, null, null, null  ,false, false);
		}
	}
}
