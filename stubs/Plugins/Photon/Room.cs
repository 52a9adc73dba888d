// Stand-in for Photon PUN: rooms on the in-process server (RoomInfo as the lobby lists them, Room, RoomOptions, TypedLobby).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
	internal string m_Name;
	internal int m_MaxPlayers;
	internal int m_PlayerCount;
	internal Hashtable m_Properties = new Hashtable();

	internal RoomInfo(string roomName, int maxPlayers)
	{
		m_Name = roomName;
		m_MaxPlayers = maxPlayers;
	}

	public string name
	{
		get { return m_Name; }
	}

	public int playerCount
	{
		get { return m_PlayerCount; }
	}

	// 0: no limit
	public int maxPlayers
	{
		get { return m_MaxPlayers; }
	}

	public Hashtable customProperties
	{
		get { return m_Properties; }
	}
}

// The room a client is in: the server's own room, with all its properties and players.
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();
	internal bool m_Open;
	internal string[] m_LobbyKeys;
	int m_NextActorID = 1;

	public bool visible { get; set; }

	internal Room(string roomName, RoomOptions options) : base(roomName, options.maxPlayers)
	{
		visible = options.isVisible;
		m_Open = options.isOpen;
		m_LobbyKeys = options.customRoomPropertiesForLobby ?? new string[0];
		if (options.customRoomProperties != null)
			foreach (KeyValuePair<object, object> pair in options.customRoomProperties)
				m_Properties[pair.Key] = pair.Value;
	}

	internal bool full
	{
		get { return m_MaxPlayers > 0 && m_Players.Count >= m_MaxPlayers; }
	}

	// A player who comes in gets the next actor ID of the room.
	internal void Add(PhotonPlayer player)
	{
		player.ID = m_NextActorID++;
		m_Players.Add(player);
		m_PlayerCount = m_Players.Count;
	}

	internal void Remove(PhotonPlayer player)
	{
		m_Players.Remove(player);
		m_PlayerCount = m_Players.Count;
	}

	// Sets the given properties (a null value removes the key); every client in the room gets
	// OnPhotonCustomRoomPropertiesChanged with the changed ones when the server has them.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Hashtable changed = new Hashtable();
		foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(propertiesToSet))
		{
			if (pair.Value == null)
				m_Properties.Remove(pair.Key);
			else
				m_Properties[pair.Key] = pair.Value;
			changed[pair.Key] = pair.Value;
		}
		PhotonHandler.Queue(delegate
		{
			if (PhotonNetwork.room == this)
				PhotonHandler.SendToAll("OnPhotonCustomRoomPropertiesChanged", changed);
		});
	}

	// the lobby's entry for this room: only the properties named for the lobby
	internal RoomInfo ListEntry()
	{
		RoomInfo entry = new RoomInfo(m_Name, m_MaxPlayers);
		entry.m_PlayerCount = m_PlayerCount;
		foreach (string key in m_LobbyKeys)
			if (m_Properties.ContainsKey(key))
				entry.m_Properties[key] = m_Properties[key];
		return entry;
	}

	internal bool Matches(Hashtable expected, int expectedMaxPlayers)
	{
		if (expectedMaxPlayers != 0 && expectedMaxPlayers != m_MaxPlayers)
			return false;
		if (expected == null)
			return true;
		Hashtable listed = ListEntry().m_Properties;
		foreach (KeyValuePair<object, object> pair in expected)
			if (!listed.ContainsKey(pair.Key) || !Equals(listed[pair.Key], pair.Value))
				return false;
		return true;
	}
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	// 0: no limit
	public int maxPlayers;
	public Hashtable customRoomProperties;
	// the keys of customRoomProperties that the lobby lists (and JoinRandomRoom filters on)
	public string[] customRoomPropertiesForLobby;
}

// There is one lobby.
public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
