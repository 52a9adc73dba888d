using UnityEngine;

/// <summary>
/// Ugly NGUI class we use to set our own name. Basically passes TO NetworkManager
/// </summary>
public class SetLobbyName : MonoBehaviour {
	 void OnSubmit() 
	 {		
		// On submit the raw text is stored without removing '|'; only OnSelect strips it.
		LobbyNetworkLogic.instance.roomName = GetComponent<UIInput>().label.text;
		 ProdLog.Log("Room name is: " + LobbyNetworkLogic.instance.roomName);
	 }
	
    private void OnSelect(bool isSelected)
    {
        // Runs on both select and deselect, so the name is cleaned whenever focus changes.
        LobbyNetworkLogic.instance.roomName = GetComponent<UIInput>().label.text;
		// Removing this | character that disturbs the packet sent
        LobbyNetworkLogic.instance.roomName = LobbyNetworkLogic.instance.roomName.Replace("|", string.Empty);
		 ProdLog.Log("Room name is: " + LobbyNetworkLogic.instance.roomName);
    }
}
