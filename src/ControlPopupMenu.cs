/*
 * Shows or hides the first child on each click with touch id -2.
 */
using UnityEngine;

public class ControlPopupMenu : MonoBehaviour {

	bool isActivate;

	void OnClick() {
		if (UICamera.currentTouchID == -2) {
			isActivate = !isActivate;
			gameObject.transform.GetChild(0).gameObject.SetActive(isActivate);
		}
	}
}
