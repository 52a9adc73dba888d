/*
 * Exposes the inspector-assigned NetworkViewZoom through GetZoom.
 */
using UnityEngine;

public class GetNetworkViewZoom : MonoBehaviour {

	public NetworkViewZoom zoom;

	public NetworkViewZoom GetZoom() {
		return zoom;
	}

}
