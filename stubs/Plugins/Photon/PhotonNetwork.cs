// Stand-in for Photon PUN: PhotonNetwork, the client of an in-process server with one local player (connection, lobby, rooms, network objects, level loading).
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();

	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

	// the server's rooms (an offline room is not among them) and the local player's place on the server
	internal static readonly List<Room> s_Rooms = new List<Room>();
	static bool s_OfflineMode;
	static bool s_Connected;
	static bool s_InLobby;
	static Room s_Room;
	static PhotonPlayer s_Player = new PhotonPlayer("");
	static bool s_MessageQueueRunning = true;
	// the objects made by Instantiate in the current room, with the ID of the player who made each
	static readonly List<KeyValuePair<GameObject, int>> s_Instantiated = new List<KeyValuePair<GameObject, int>>();
	static int s_LastViewID;

	// Failure codes sent with the failure callbacks, as { code, message }.
	const short k_RoomExists = 1, k_NoSuchRoom = 2, k_RoomClosed = 3, k_RoomFull = 4, k_NoMatchingRoom = 5;

	// Offline, the client is its own server: rooms are made at once and the client is always master client.
	public static bool offlineMode
	{
		get { return s_OfflineMode; }
		set
		{
			if (value == s_OfflineMode)
				return;
			if (value && s_Connected)
			{
				Debug.LogError("Can't start offline mode while connected to the server.");
				return;
			}
			if (!value)
			{
				PhotonHandler.DropPending();
				if (s_Room != null)
					LeaveCurrentRoom();
			}
			s_OfflineMode = value;
			PhotonHandler.Ensure();
		}
	}

	public static bool connected
	{
		get { return s_OfflineMode || s_Connected; }
	}

	public static bool insideLobby
	{
		get { return s_InLobby; }
	}

	public static bool inRoom
	{
		get { return s_Room != null; }
	}

	public static Room room
	{
		get { return s_Room; }
	}

	public static PhotonPlayer player
	{
		get { return s_Player; }
	}

	public static string playerName
	{
		get { return s_Player.name; }
		set
		{
			s_Player.name = value;
			PhotonHandler.Ensure();
		}
	}

	// the room's player with the lowest ID; offline outside a room, the local player
	public static PhotonPlayer masterClient
	{
		get
		{
			if (s_Room == null)
				return s_OfflineMode ? s_Player : null;
			PhotonPlayer master = null;
			foreach (PhotonPlayer p in s_Room.m_Players)
				if (master == null || p.ID < master.ID)
					master = p;
			return master;
		}
	}

	public static bool isMasterClient
	{
		get { return masterClient == s_Player; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return s_Room != null ? s_Room.m_Players.ToArray() : new PhotonPlayer[] { s_Player }; }
	}

	// every player on the server: those in rooms and the local one if it is outside a room
	public static int countOfPlayers
	{
		get
		{
			if (s_OfflineMode)
				return 1;
			int count = s_Connected && s_Room == null ? 1 : 0;
			foreach (Room r in s_Rooms)
				count += r.playerCount;
			return count;
		}
	}

	// While false, the server's messages wait (RPCs of others, callbacks); they come once it is true again.
	public static bool isMessageQueueRunning
	{
		get { return s_MessageQueueRunning; }
		set
		{
			s_MessageQueueRunning = value;
			PhotonHandler.Ensure();
		}
	}

	// Connects to the in-process server; on the master server the client joins the lobby at once.
	public static void ConnectUsingSettings(string gameVersion)
	{
		if (s_OfflineMode)
		{
			Debug.LogWarning("ConnectUsingSettings() does nothing in offline mode.");
			return;
		}
		if (s_Connected)
		{
			Debug.LogWarning("ConnectUsingSettings(): already connected.");
			return;
		}
		PhotonHandler.Queue(delegate
		{
			s_Connected = true;
			PhotonHandler.SendToAll("OnConnectedToPhoton");
			JoinLobby();
		});
	}

	static void JoinLobby()
	{
		PhotonHandler.SendToAll("OnConnectedToMaster");
		s_InLobby = true;
		PhotonHandler.SendToAll("OnJoinedLobby");
		PhotonHandler.SendToAll("OnReceivedRoomListUpdate");
	}

	// Leaves the room (if in one) and the server; offline mode ends too. The server's answers not yet come are dropped.
	public static void Disconnect()
	{
		PhotonHandler.DropPending();
		if (!s_OfflineMode && !s_Connected)
			return;
		bool wasInRoom = s_Room != null;
		if (wasInRoom)
			LeaveCurrentRoom();
		s_OfflineMode = false;
		s_Connected = false;
		s_InLobby = false;
		PhotonHandler.Queue(delegate
		{
			if (wasInRoom)
				PhotonHandler.SendToAll("OnLeftRoom");
			PhotonHandler.SendToAll("OnDisconnectedFromPhoton");
		});
	}

	// the visible rooms, as the lobby lists them (only the properties named for the lobby)
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (s_InLobby)
			foreach (Room r in s_Rooms)
				if (r.visible)
					list.Add(r.ListEntry());
		return list.ToArray();
	}

	public static void CreateRoom(string roomName)
	{
		CreateRoom(roomName, new RoomOptions(), TypedLobby.Default);
	}

	// A null name gets a unique one. Offline the room is there at once; online it is made when the server answers.
	public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanEnterRoom("CreateRoom"))
			return;
		Room newRoom = new Room(roomName ?? System.Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions());
		bool offline = s_OfflineMode;
		if (offline)
			EnterRoom(newRoom);
		PhotonHandler.Queue(delegate
		{
			if (!offline)
			{
				if (FindRoom(newRoom.name) != null)
				{
					PhotonHandler.SendToAll("OnPhotonCreateRoomFailed", new object[] { k_RoomExists, "A room named '" + newRoom.name + "' already exists." });
					return;
				}
				s_Rooms.Add(newRoom);
				EnterRoom(newRoom);
			}
			PhotonHandler.SendToAll("OnCreatedRoom");
			PhotonHandler.SendToAll("OnJoinedRoom");
		});
	}

	// True when the request went to the server; the answer is OnJoinedRoom or OnPhotonJoinRoomFailed. Hidden rooms
	// join by name too; offline, the client's own server has no rooms to join.
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom"))
			return false;
		bool offline = s_OfflineMode;
		PhotonHandler.Queue(delegate
		{
			Room found = offline ? null : FindRoom(roomName);
			object[] failure = null;
			if (found == null)
				failure = new object[] { k_NoSuchRoom, "There is no room named '" + roomName + "'." };
			else if (!found.m_Open)
				failure = new object[] { k_RoomClosed, "The room '" + roomName + "' is closed." };
			else if (found.full)
				failure = new object[] { k_RoomFull, "The room '" + roomName + "' is full." };
			if (failure != null)
			{
				PhotonHandler.SendToAll("OnPhotonJoinRoomFailed", failure);
				return;
			}
			EnterRoom(found);
			PhotonHandler.SendToAll("OnJoinedRoom");
		});
		return true;
	}

	// Joins a visible, open room that is not full, whose lobby properties hold every expected value
	// and whose size is expectedMaxPlayers (0: any size); else OnPhotonRandomJoinFailed.
	public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, int expectedMaxPlayers)
	{
		if (!CanEnterRoom("JoinRandomRoom"))
			return false;
		bool offline = s_OfflineMode;
		PhotonHandler.Queue(delegate
		{
			Room found = offline ? null : s_Rooms.Find(r => r.visible && r.m_Open && !r.full && r.Matches(expectedCustomRoomProperties, expectedMaxPlayers));
			if (found == null)
			{
				PhotonHandler.SendToAll("OnPhotonRandomJoinFailed", new object[] { k_NoMatchingRoom, "No open room matches." });
				return;
			}
			EnterRoom(found);
			PhotonHandler.SendToAll("OnJoinedRoom");
		});
		return true;
	}

	// The client leaves at once; online it is back in the lobby when the server answers.
	public static void LeaveRoom()
	{
		if (s_Room == null)
		{
			Debug.LogWarning("LeaveRoom(): not in a room.");
			return;
		}
		LeaveCurrentRoom();
		bool online = !s_OfflineMode;
		PhotonHandler.Queue(delegate
		{
			PhotonHandler.SendToAll("OnLeftRoom");
			if (online && s_Connected)
				JoinLobby();
		});
	}

	static bool CanEnterRoom(string operation)
	{
		if (s_Room != null || (!s_OfflineMode && !s_Connected))
		{
			Debug.LogError(operation + " failed: the client is " + (s_Room != null ? "already in a room." : "not connected."));
			return false;
		}
		return true;
	}

	static Room FindRoom(string roomName)
	{
		return s_Rooms.Find(r => r.name == roomName);
	}

	static void EnterRoom(Room target)
	{
		s_InLobby = false;
		target.Add(s_Player);
		s_Room = target;
	}

	// The room's network objects go with it; an empty room is gone from the server.
	static void LeaveCurrentRoom()
	{
		Room left = s_Room;
		s_Room = null;
		left.Remove(s_Player);
		s_Player.ID = -1;
		if (left.playerCount == 0)
			s_Rooms.Remove(left);
		foreach (KeyValuePair<GameObject, int> made in s_Instantiated)
			if (made.Key != null)
				Object.Destroy(made.Key);
		s_Instantiated.Clear();
	}

	internal static PhotonPlayer FindPlayer(int id)
	{
		if (s_Room == null)
			return s_Player.ID == id ? s_Player : null;
		return s_Room.m_Players.Find(p => p.ID == id);
	}

	internal static int AllocateViewID()
	{
		do
			s_LastViewID++;
		while (PhotonView.s_Views.ContainsKey(s_LastViewID));
		return s_LastViewID;
	}

	// Clones the prefab loaded from Resources; its PhotonViews get new view ids and the local player as owner
	// (set on the prefab for the copy, so the clone's Awake sees them, then put back).
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (s_Room == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate of '" + prefabName + "' failed: the client is not in a room.");
			return null;
		}
		GameObject prefab = (GameObject)Resources.Load(prefabName, typeof(GameObject));
		if (prefab == null)
			return null;
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0)
		{
			Debug.LogError("PhotonNetwork.Instantiate of '" + prefabName + "' failed: the prefab has no PhotonView.");
			return null;
		}
		int[] oldIDs = new int[views.Length];
		int[] oldOwners = new int[views.Length];
		for (int i = 0; i < views.Length; i++)
		{
			oldIDs[i] = views[i].m_ViewID;
			oldOwners[i] = views[i].ownerId;
			views[i].m_ViewID = AllocateViewID();
			views[i].ownerId = s_Player.ID;
		}
		GameObject go;
		try
		{
			go = (GameObject)Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			for (int i = 0; i < views.Length; i++)
			{
				views[i].m_ViewID = oldIDs[i];
				views[i].ownerId = oldOwners[i];
			}
		}
		s_Instantiated.Add(new KeyValuePair<GameObject, int>(go, s_Player.ID));
		return go;
	}

	// Destroys a network object: the owner may, and the master client may.
	public static void Destroy(GameObject targetGo)
	{
		PhotonView view = targetGo != null ? targetGo.GetComponent<PhotonView>() : null;
		if (view == null)
		{
			Debug.LogError("PhotonNetwork.Destroy failed: " + (targetGo == null ? "the object is null." : "'" + targetGo.name + "' has no PhotonView."));
			return;
		}
		if (!view.isMine && !isMasterClient)
		{
			Debug.LogError("PhotonNetwork.Destroy of '" + targetGo.name + "' failed: the client is neither its owner nor the master client.");
			return;
		}
		s_Instantiated.RemoveAll(made => made.Key == targetGo);
		Object.Destroy(targetGo);
	}

	public static void Destroy(PhotonView targetView)
	{
		Destroy(targetView != null ? targetView.gameObject : null);
	}

	// Destroys every object the player made with Instantiate: one's own, or anyone's for the master client.
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		if (targetPlayer == null || (targetPlayer != s_Player && !isMasterClient))
		{
			Debug.LogError("DestroyPlayerObjects failed: " + (targetPlayer == null ? "no player given." : "only the master client may destroy another player's objects."));
			return;
		}
		foreach (KeyValuePair<GameObject, int> made in s_Instantiated.ToArray())
		{
			if (made.Value != targetPlayer.ID)
				continue;
			s_Instantiated.Remove(made);
			if (made.Key != null)
				Object.Destroy(made.Key);
		}
	}

	public static void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}

	// The server and the client start over (PlayerLoop.Reset destroys the hidden object that runs them).
	internal static void ResetState()
	{
		s_Rooms.Clear();
		s_OfflineMode = false;
		s_Connected = false;
		s_InLobby = false;
		s_Room = null;
		s_Player = new PhotonPlayer("");
		s_MessageQueueRunning = true;
		s_Instantiated.Clear();
		PhotonView.s_Views.Clear();
		s_LastViewID = 0;
	}
}

// Stand-in for Photon PUN: the server settings ConnectUsingSettings uses (the server here is in-process).
public class ServerSettings
{
	public string ServerAddress = "in-process";
}

// Stand-in for Photon PUN: the client's connection to the server.
public class NetworkingPeer
{
	// Delivers the server's messages that have come and wait (as the frame loop does).
	public void Service()
	{
		PhotonHandler.Dispatch();
	}
}
