using UnityEngine;

/// <summary>
/// Ugly NGUI class we use to set room's password
/// </summary>
public class SetRoomPassword : MonoBehaviour {

	 void OnSubmit() 
	 {		
		 // On submit the password keeps any '|' characters; only OnSelect strips them.
		 LobbyNetworkLogic.instance.password = GetComponent<UIInput>().label.text;
	 }
	
    private void OnSelect(bool isSelected)
    {
        // Any text, even an empty one, is written straight to the lobby logic.
        LobbyNetworkLogic.instance.password = GetComponent<UIInput>().label.text;
		// Removing this | character that disturbs the packet sent
        LobbyNetworkLogic.instance.password = LobbyNetworkLogic.instance.password.Replace("|", string.Empty);
        Debug.Log("password was updated");
    }
}
