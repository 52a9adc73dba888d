using UnityEngine;

/// <summary>
/// The empty Start does nothing; the warning is toggled by SetRoomTuples instead.
/// </summary>
public class ShowEmptyLobbyWarning : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
	
	}
}
