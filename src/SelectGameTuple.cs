using UnityEngine;

public class SelectGameTuple : MonoBehaviour {

	public JoinRoom joinRoomButton;
	
	void OnClick () {
		// Finds the JoinRoom each click; if none exists, the next line throws.
		joinRoomButton = FindObjectOfType(typeof(JoinRoom)) as JoinRoom;
		//Check if there is one and isActive unilluminate it
		if (joinRoomButton.currentButton != null)
		{	
			Color buttonColor= joinRoomButton.currentButton.activeSprite.color;
			// Switching off the previously chosen toggle keeps only one game row highlighted.
			joinRoomButton.currentButton.value = false;
		}
		
		//Shines this one
		joinRoomButton.currentButton = GetComponent<UIToggle>();
		// The chosen room is taken from this row's SetAvailableGameTuple, so both components must
		// be on the same object.
		joinRoomButton.room = GetComponent<SetAvailableGameTuple>().room ;
	}
	
}
