/*
 * Checks the text of the currently submitting UIInput with IPAddress.TryParse. If parsing fails,
 * it replaces the text with a prompt.
 */
using UnityEngine;
using System.Net;

public class ParseIP : MonoBehaviour {

	public ParseIP() {

	}

	public void SubmitParse() {
		
		Debug.LogError("Submitted ip ");
		
		IPAddress ip;
		string insertIP = UIInput.current.value;
		
		
		if (!IPAddress.TryParse(insertIP, out ip)) {
			UIInput.current.value = "Try to insert ip address.";
		}
	}

	void OnClick() {

	}
}
