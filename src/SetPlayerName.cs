using UnityEngine;

/// <summary>
/// Ugly NGUI class we use to set our own name. Basically passes TO NetworkManager
/// </summary>
public class SetPlayerName : MonoBehaviour {
	 void OnSubmit() 
	 {		
		// On submit the name is stored with any '|' still in it.
		LobbyNetworkLogic.instance.playerName = GetComponent<UIInput>().label.text;
	 }
	
    private void OnSelect(bool isSelected)
    {
        // Runs on focus gain and loss alike; "x|y" is stored as "xy".
        LobbyNetworkLogic.instance.playerName = GetComponent<UIInput>().label.text;
		// Removing this | character that disturbs the packet sent
        LobbyNetworkLogic.instance.playerName = LobbyNetworkLogic.instance.playerName.Replace("|", string.Empty);
    }
}
