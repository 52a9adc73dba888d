/*
 * On each click copies the address from the attached IPAttack, and for touch id -1 passes it to
 * DisconnectNode, which only logs an error message.
 */
using UnityEngine;

public class DisconnectNetworkNode : MonoBehaviour {

	public string ipAddress;

	void OnClick() {
		ipAddress = GetComponent<IPAttack>().address;
		if (UICamera.currentTouchID == -1) {
			DisconnectNode(ipAddress);
		}
	}

	public void DisconnectNode(string ipAddress) {
		Debug.LogError("Redraw the lines");
	}
}
