/*
 * Fills one room-list row from the RoomInfo that SetRoomTuples assigns: the lock icon is set once
 * at Start from the Password property, and player counts refresh every frame.
 */
using UnityEngine;

public class SetAvailableGameTuple : Photon.MonoBehaviour {
    
	public UILabel gameName;
	public RoomInfo room;
	public UILabel noOfPlayers;
	public UILabel maxNumberOfPlayer;
	public UILabel ping;
	public UISprite lockIcon;
	
	// Use this for initialization
	void Start () {
		if (room != null && room.customProperties["Password"] != null)
		{
			NGUITools.SetActive(lockIcon.gameObject, true);
		}
		else 
		{
			NGUITools.SetActive(lockIcon.gameObject, false);
		}
	}
	
	void SetupGameTuplesLabel()
	{	
		if (room != null)
		{
			noOfPlayers.text = room.playerCount.ToString();
			maxNumberOfPlayer.text = "/" + room.maxPlayers.ToString();
		}
	}
	
	void Update()
	{
		SetupGameTuplesLabel();
	}
}
