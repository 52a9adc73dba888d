/*
 * Fills the IP label and password field for a node. The password is shown only once the node is
 * hacked; otherwise the field is emptied.
 */
using UnityEngine;

public class SetIpAddress : MonoBehaviour {
	
	public UILabel IpLabel;
	public UILabel passwordInput;
	
	public void SetAddress(string ipAddress, NetworkViewIconInfo node) {
		IpLabel.text = ipAddress;
		
		if(node.isHacked() == false) {
			passwordInput.text = string.Empty;// the passwords are hiden right now
		} else {
			passwordInput.text = node.GetPassword();
		}
	}
}
