using Steamworks;
using UnityEngine;

/// <summary>
/// Invites Steam friends into the Photon room: the room's name is published in the Steam lobby
/// MLobby, where a joining friend reads it, and the Steam overlay's invite dialog is opened.
/// </summary>
public class SteamInviteFriends : MonoBehaviour
{
	public CSteamID MLobby;

	public void RoomCreated()
	{
		SteamMatchmaking.SetLobbyData(MLobby, "roomName", PhotonNetwork.room.name);
		SteamFriends.ActivateGameOverlay("LobbyInvite");
	}
}
