/*
 * Keeps a UIInput reference; the OnClick handler does nothing.
 */
using UnityEngine;

public class GetNetworkNode : MonoBehaviour {

	public UIInput input;

	void OnClick() {

	}
}
