/*
 * Toggles the floor-selection popup and resets this label to textToDisplay whenever the popup
 * closes; PopupCommand always toggles, while OnClick toggles only for touch id -1 or when an
 * attached UIKeyBinding is bound to Q.
 */
using UnityEngine;

public class ControlFloorPopupMenu : MonoBehaviour {
	public bool isActivate;

	public GameObject popupMenu;

	public string textToDisplay = "Select floor";


	public void PopupCommand() {
		isActivate = !isActivate;
		if(!isActivate) {
			gameObject.GetComponent<UILabel>().text = textToDisplay;
		}
		NGUITools.SetActive(popupMenu.gameObject, isActivate);
	}

	bool IsKeycodeEnabled() {
		return (GetComponent<UIKeyBinding>() != null) && GetComponent<UIKeyBinding>().keyCode == KeyCode.Q;
	}
	void OnClick() {
		if(UICamera.currentTouchID == -1 || IsKeycodeEnabled()) {
			isActivate = !isActivate;
			if(!isActivate) {
				gameObject.GetComponent<UILabel>().text = textToDisplay;
			}
			NGUITools.SetActive(popupMenu.gameObject, isActivate);
		}
	}
}
