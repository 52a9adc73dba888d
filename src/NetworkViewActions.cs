/*
 * Builds the action popup for a network node by hiding all of buttonsRoot's children and, on the
 * tactical map, showing the first GetActionsPopupCount of them.
 */
using UnityEngine;

public class NetworkViewActions : MonoBehaviour {
	public GameObject buttonsRoot;

	public void CreateMenu(NetworkViewIconInfo node, bool isTacticalMap) {
		int buttonsNumber = node.GetActionsPopupCount();
		GameObject buttonsRootChild = buttonsRoot.transform.GetChild(0).gameObject;
		// Nothing changes unless the first button is active at the moment of the call.
		if(buttonsRootChild.activeSelf) {
			MiscUtils.DisableChildren(buttonsRoot.transform);
			if(isTacticalMap) {
				for(int i = 0; i < buttonsNumber; i++) {
					// GetChild throws if the popup count exceeds the number of children.
					GameObject go = buttonsRoot.transform.GetChild(i).gameObject;
					go.SetActive(true);
				}
			}
		}
}
}
