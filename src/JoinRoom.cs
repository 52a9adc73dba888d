/*
 * Joins the assigned Photon room in the MC role when clicked, but only if the room still has a
 * free slot.
 */
using UnityEngine;

public class JoinRoom : Photon.MonoBehaviour 
{
	// this is updated outside
	[HideInInspector]
	public UIToggle currentButton;
	
	// the networks rooms, already existing
	public RoomInfo room;
	
	void OnClick() 
	{
        // Only rooms with fewer than two players are joined; a full room just logs an error.
        if (room != null && room.playerCount < 2)
        {
			GameInfo.gameRole = GameRole.MC;
            LoadingScreenManager.LoadingBarValue(0.5f);
            
			
			PhotonNetwork.playerName = LobbyNetworkLogic.instance.playerName;
			// Random.Range with int arguments excludes the maximum, so fallback names run from
			// Player1 to Player9998.
			if(PhotonNetwork.playerName == string.Empty) 
				PhotonNetwork.playerName = "Player" + Random.Range(1,9999);
			
			PhotonNetwork.JoinRoom(room.name);
		}
		if(room != null && room.playerCount == 2)
		{
			Debug.LogError("Num player == 2");
		}
	}
}
