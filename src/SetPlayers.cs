using UnityEngine;

public class SetPlayers : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Looked up every frame, so the label must sit on this same object.
		UILabel displayText = GetComponent<UILabel>();
		// Shows the count of players connected to Photon, not the players in one room.
		displayText.text = PhotonNetwork.countOfPlayers.ToString(); 
	}
}
