/*
 * Holds a network line's two end objects, its connection state and a drawEnd value.
 */
using UnityEngine;

public class SetOriginEnd : MonoBehaviour {

	public enum LineState {
		Disconnected,
		Normal,
		Connected,
		Connecting,
		Cracked
	}

	public GameObject origin;
	public GameObject end;
	public LineState lineState;
	public int drawEnd = 0;

}
