// Stand-in for Photon PUN: PhotonHost, the host's and tests' handle on the in-process server (not a PUN API): other clients' rooms and players, who run no code here.
using UnityEngine;

public static class PhotonHost
{
	// Another client makes a room and is in it; the lobby lists it if it is visible.
	public static Room CreateRoom(string roomName, RoomOptions roomOptions, string creatorName)
	{
		Room room = new Room(roomName, roomOptions ?? new RoomOptions());
		room.Add(new PhotonPlayer(creatorName));
		PhotonNetwork.s_Rooms.Add(room);
		PhotonHandler.Queue(delegate
		{
			if (PhotonNetwork.insideLobby)
				PhotonHandler.SendToAll("OnReceivedRoomListUpdate");
		});
		return room;
	}

	// Another client joins the local player's room: OnPhotonPlayerConnected when the server tells.
	public static PhotonPlayer JoinRoom(string playerName)
	{
		Room room = PhotonNetwork.room;
		if (room == null)
		{
			Debug.LogError("PhotonHost.JoinRoom: the local player is not in a room.");
			return null;
		}
		PhotonPlayer player = new PhotonPlayer(playerName);
		room.Add(player);
		PhotonHandler.Queue(delegate
		{
			PhotonHandler.SendToAll("OnPhotonPlayerConnected", player);
		});
		return player;
	}

	// That client leaves the local player's room: OnPhotonPlayerDisconnected when the server tells.
	public static void LeaveRoom(PhotonPlayer player)
	{
		Room room = PhotonNetwork.room;
		if (room == null || !room.m_Players.Contains(player) || player == PhotonNetwork.player)
		{
			Debug.LogError("PhotonHost.LeaveRoom: no such other player in the local player's room.");
			return;
		}
		room.Remove(player);
		PhotonHandler.Queue(delegate
		{
			PhotonHandler.SendToAll("OnPhotonPlayerDisconnected", player);
		});
	}
}
