/*
 * Sets up Photon networking for the lobby and mission start. It chooses at scene start between an
 * offline single-player room and an online test connection, creates two-player coop rooms, and
 * sends the host to a saved mission, the intro cinematic or the KBE level once its room exists.
 * Room custom properties "AgentOne" and "MCOne" hold the Photon player ID in each slot. The master
 * client writes these slots as players join or leave, and each client reads them back in
 * OnPhotonCustomRoomPropertiesChanged to set its GameInfo role. Joining a Steam friend runs in
 * stages: SteamLobbyJoined asks for the room name, JoinAfterRoomNameAvailable connects or joins,
 * and OnJoinedLobby finishes the join once isJoiningSteamFriend is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyNetworkLogic : Photon.MonoBehaviour 
{
	
	/// <summary>
	/// Keys for room custom properties; MISSIONTYPE and GAMETYPE are also passed as lobby-visible
	/// properties in CreateCoopGame, so room list entries carry them.
	/// </summary>
	public static string MASTER_SCENENAME = "MasterSceneName";
	public static string MISSIONTYPE = "MissionType";
	public static string GAMETYPE = "GameType";
	
	/// <summary>
	/// Assigned in Awake, so the most recently awoken instance is the one other scripts reach.
	/// </summary>
	public static LobbyNetworkLogic instance;
	
	
	/// <summary>
	/// Raised on every client after the master client has done its slot bookkeeping in
	/// OnPhotonPlayerConnected.
	/// </summary>
	public delegate void PlayerConnectedHandler();
	public event PlayerConnectedHandler PlayerConnectedEvent;
	
	public delegate void PlayerDisconnectedHandler();
	public event PlayerDisconnectedHandler PlayerDisconnectedEvent;
	
	
	bool photonConnectionFailed;
	
	/// <summary>
	/// Total players across every room in the Photon room list, recomputed from zero by
	/// RefreshPlayerList.
	/// </summary>
	private int totalPlayers;
	public int TotalPlayers { get { return totalPlayers; } }
	/// <summary>
	/// Set by Start when the scene sets up networking itself; OnJoinedLobby then creates a coop
	/// room once and clears it, and while it is set OnCreatedRoom skips the lobby routing.
	/// </summary>
	private bool isLoadingSceneDirectly;
	
	/// <summary>
	/// Empty means CreateCoopGame passes null so Photon names the room; OnCreatedRoom overwrites it
	/// with the real name and JoinAfterRoomNameAvailable with the name to join.
	/// </summary>
	public string roomName = string.Empty;
	public string playerName = string.Empty;
	public string password = string.Empty;
	
	[Tooltip("Set this to true in order to test networking. If you load a level with this set to true it will be visible in the Lobby so it can be joined")]
	public bool testMultiplayer = false;
	
	public GameObject MissionSelectionLoadoutManager;
	public GameObject MultiplayerTabGameObject;
	public GameObject MissionInfoCarrierGO;
	
	/// <summary>
	/// Armed by SteamLobbyJoined; JoinAfterRoomNameAvailable does nothing unless it is set and
	/// clears it in each branch that acts.
	/// </summary>
	private bool connectWhenRoomAvailable = false;
	
	/// <summary>
	/// Defers the Steam join until the connection reaches the lobby: set by
	/// JoinAfterRoomNameAvailable, checked in OnJoinedLobby, cleared by JoinSteamFriendRoom.
	/// </summary>
	private bool isJoiningSteamFriend = false;
	
	[Tooltip("Set to true if you want to ignore Mexico has been finished flag from Global Dictionary and go directly to KBE/Safehouse")]
	[SerializeField]
	private bool goToKbeBypass;
	public bool GoToKbeBypass
	{
		get
		{
			return goToKbeBypass;
		}
		set
		{
			goToKbeBypass = value;
		}
	}
	
	void Awake()
	{
		instance = this;
		// Outside the editor any room name set in the inspector is dropped, so builds let Photon
		// name new rooms.
		if ( !Application.isEditor )
			roomName = string.Empty;
	}
	
	void Start()
	{
		// Setup runs only when no earlier code has set up networking and no object tagged
		// GameSpawnerManager is present.
		if ( !GameInfo.isNetworkSetup && GameObject.FindGameObjectWithTag ("GameSpawnerManager") == null )
		{
			if ( !PhotonNetwork.connected )
			{
				// Name choice: the Steam persona name if Steam is up, otherwise "Player" plus a
				// random number; the int overload of Random.Range excludes the upper bound, so the
				// number is 1 to 9998.
				if ( SteamManager.Initialized )
					playerName = Steamworks.SteamFriends.GetPersonaName();
			
				isLoadingSceneDirectly = true;
				if ( playerName != string.Empty )
					PhotonNetwork.playerName = playerName;
				else
				{
					playerName = "Player"+Random.Range(1, 9999);
					PhotonNetwork.playerName = playerName;
				}
				// With testMultiplayer the online connection ends in OnJoinedLobby, which creates
				// a coop room because isLoadingSceneDirectly is set; otherwise an offline room is
				// made and the player becomes the single-player host.
				if(testMultiplayer)
					SetToOnlineAndConnect();
				else
				{
					SetToOffline();
					SetSinglePlayerInfo();
				}
			}
		
			// In test mode spawning and the mission flow are left out here; otherwise they start
			// even when Photon was already connected.
			if ( !testMultiplayer )
			{
				Instantiate(Resources.Load("NetworkCommunication/SpawnObjectsOnLoad"), Vector3.zero, Quaternion.identity);
				GetComponent<MissionFlowManager>().StartFlow();
			}
		}
	
	}
	
	/// <summary>
	/// Makes the Mission Selection Loadout Handler script active and the MultiPlayerTabMenu not active
	/// </summary>
	public void ActivateMissionSelection()
	{
		Debug.Log("ActivateMissionSelection");
		NGUITools.SetActive(MissionSelectionLoadoutManager, true);
		NGUITools.SetActive(MultiplayerTabGameObject, false);
	}
	
	public void CreateCoopGame()
	{
		// The creator becomes host and AgentOne before the room exists. The room is hidden from
		// the lobby list, open, and capped at two players.
		SetMultiplayerInfo();
		ExitGames.Client.Photon.Hashtable roomCustomProp =  new ExitGames.Client.Photon.Hashtable() { {"Mode", "Coop"} };
		roomCustomProp.Add(MISSIONTYPE, GameInfo.LobbyMissionType.ToString());
		roomCustomProp.Add(GAMETYPE, GameInfo.LobbyGameType.ToString());
		
		string[] forLobby = new string[]{MISSIONTYPE, GAMETYPE};
		
		RoomOptions roomOptions = new RoomOptions(){ isVisible = false, isOpen = true, maxPlayers = 2, 
			customRoomProperties = roomCustomProp, customRoomPropertiesForLobby = forLobby };
		
		// Fallback only when Photon has no name yet, using the same Steam-then-random rule as
		// Start.
		if ( PhotonNetwork.playerName == string.Empty )
		{
			if ( SteamManager.Initialized )
			{
				playerName = Steamworks.SteamFriends.GetPersonaName();
				PhotonNetwork.playerName = playerName;
				Debug.Log(name);
			}
			else
			{
				Debug.Log("Player has no name inserted. Generating random ones");
				PhotonNetwork.playerName = "Player"+Random.Range(1, 9999);
			}
		}
		
		// The outcome arrives later through OnCreatedRoom or OnPhotonCreateRoomFailed.
		if ( roomName == string.Empty )
			PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
		else
			PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
	}
	
	public void StartGameFromLoadoutHUD()
	{
		// Resumes game time, builds the info carrier and hides the HUD before saving and loading
		// the selected level.
		PlayerControls.instance.ResumeGameTime();
		MissionSelectionLoadoutHandler.instance.CreateInfoCarrier();
		MissionSelectionLoadoutHandler.instance.DeactivateHUD();
		// Profile data is saved before the level load, so global flags carry into the mission.
		SaveManager.instance.SaveProfileData();
		LevelTransition.instance.LoadSelectedLevel();
	}

	void OnReceivedRoomListUpdate()
	{
		// Room list updates only refresh the count while the Lobby scene is loaded.
		if ( Application.loadedLevelName == "Lobby" )
			RefreshPlayerList();
	}
	
	public void RefreshPlayerList()
	{
		// Example: rooms holding 2 and 1 players give 3; an empty list leaves 0. The room list UI
		// is rebuilt only if SetRoomTuples has an instance.
		totalPlayers = 0;
		RoomInfo[] rms = PhotonNetwork.GetRoomList();
		for ( int i = 0; i < rms.Length; i++ )
			totalPlayers += rms[i].playerCount;
		
		if ( SetRoomTuples.instance != null )
			SetRoomTuples.instance.CreateRoomList();
	}

	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		// Photon passes the error code at index 0 and the message at index 1; the popup shows the
		// code and the log shows both.
		string text = LocalizationGUI.instance.GetLocalizedText("ERROR_CREATING_ROOM") + ": " + codeAndMsg[0];
		Popup.CreatePopup(PopupButton.One, text, PopupBlock.Tinted, null, null, true, null, null, null, false, false);
		Debug.LogError("ERROR: Creating a room: "+codeAndMsg[0]+" - "+codeAndMsg[1]);
	}
	
	void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		// The loading screen the join raised goes, so the popup shows over the lobby.
		if (LoadingScreenManager.instance != null)
		{
			Destroy(LoadingScreenManager.instance.gameObject);
		}
		// Unlike the create failure, this popup shows Photon's message text rather than the code.
		Popup.CreatePopup(PopupButton.One, LocalizationGUI.instance.GetLocalizedText("Error_FailedJoiningRoom")+": "+codeAndMsg[1], 
							PopupBlock.Tinted, "OK", null, true, null, null, null, true, true);
		ProdLog.Log("Failed to join the room for some reason: "+codeAndMsg[0]+" - "+codeAndMsg[1]);
	}
	
	void OnPhotonJoinRoomFailed ()
	{
		Popup.CreatePopup(PopupButton.One, LocalizationGUI.instance.GetLocalizedText("Error_FailedJoiningRoom"), 
							PopupBlock.Tinted, "OK", null, true, null, null, null, true, true);
		ProdLog.Log("Failed to join the room for some reason");
	}
	
	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Debug.LogError("ERROR: Failed to connect to Photon "+cause);
	}
	
	void OnConnectedToPhoton()
	{
		Debug.Log("OnConnectedToPhoton");
	}

	void OnPhotonCreateRoomFailed()
	{
		Debug.LogError("ERROR: Creating a room");
		string text = LocalizationGUI.instance.Localized_Data["ERROR_CREATING_ROOM"];
		Popup.CreatePopup(PopupButton.One, text, PopupBlock.Tinted, null, null, true, null, null, null, false, false);
	}
	
	private void OnDisconnectedFromPhoton()
	{
		Debug.Log("OnDisconnectedFromPhoton");
		// Only a multiplayer host outside the Lobby scene gets the popup; its button resets the
		// view and role to Agent and returns to the lobby. Other cases only log.
		if ( GameInfo.isServer && GameInfo.IsMulti() && GameInfo.GetLevelName() != "Lobby" )
		{
			MissionFlowManager.gameHasStarted = false;
			Popup.CreatePopup( PopupButton.One, LocalizationGUI.instance.GetLocalizedText("DisconnectedFromPhoton"), 
								PopupBlock.Tinted, LocalizationGUI.instance.GetLocalizedText("ServerDisconnectedButton"), 
								delegate 
				{ 
					GameInfo.MCGameView = MCView.Normal;
					GameInfo.gameRole = GameRole.Agent;
					LevelTransition.LoadLobby();
				}, false, null, null, null, false, false);
		}
	}
	
	private void OnCreatedRoom()
	{
		bool socialFriendsPopup = false;
		// Routing runs only for rooms created from the Lobby scene, not for the room Start creates
		// when it sets up networking itself.
		if ( Application.loadedLevelName == "Lobby" && !isLoadingSceneDirectly )
		{
			switch(GameInfo.gameMode)
			{
			case GameMode.Single:					
				break;
			case GameMode.MultiCoop:
				ProdLog.Log(GameInfo.gameMode);
				Debug.Log("Created a coop room");
				// A coop creator claims the AgentOne slot with its own ID, so the next player to
				// join is given MCOne, and the room starts out marked as HEADQUARTERS.
				ExitGames.Client.Photon.Hashtable roomCustomProp = new ExitGames.Client.Photon.Hashtable();
				roomCustomProp.Add("AgentOne", PhotonNetwork.player.ID.ToString());
				roomCustomProp.Add(MISSIONTYPE, LobbyCoopMenu.MissionType.HEADQUARTERS.ToString());
				roomCustomProp.Add(GAMETYPE, GameInfo.LobbyGameType.ToString());
				PhotonNetwork.room.SetCustomProperties( roomCustomProp );
				break;
			}
			
			MissionSaveData loadedData;
			// Progress data is tried before start data, each only when LoadingType asks for that
			// kind; a load that fails falls through to the fresh-start branch.
			if ( MissionFlowManager.LoadingType == SaveManager.GameLoading.MissionProgressData 
				&& SaveManager.TryLoadMissionProgressData(ProfileManager.CurrentProfile.Number, out loadedData) )
			{
				LoadAndInitializeLevel.StartMultiTransferSequence(loadedData.gameLevel);
			}
			else if ( MissionFlowManager.LoadingType == SaveManager.GameLoading.MissionStartData 
				&& SaveManager.TryLoadMissionStartData(ProfileManager.CurrentProfile.Number, out loadedData) )
			{
				LoadAndInitializeLevel.StartMultiTransferSequence(loadedData.gameLevel);
			}
			else
			{	
				// A profile that has not completed Mission00_Mexico goes to the intro cinematic,
				// and the Steam invite step below is skipped.
				if ( !LevelTransition.HasCompletedLevel(GameLevels.Mission00_Mexico) )
				{
					MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
					socialFriendsPopup = true;
					PhotonNetwork.LoadLevel(GameLevels.IntroCinematic.ToString());
				}
				else
				{
					// HQ save present gives Headquarters loading, otherwise NotLoading; either way
					// the KBE version level is loaded.
					MissionFlowManager.LoadingType = SaveManager.DoesHqSaveExist(ProfileManager.CurrentProfile.Number) ? SaveManager.GameLoading.Headquarters : SaveManager.GameLoading.NotLoading;
					string levelName = LevelTransition.GetKBEVersion().ToString();
					LoadAndInitializeLevel.StartMultiTransferSequence(levelName);
				}
			}
		}
		
		// A missing SteamInviteFriends object throws here; the catch logs it so roomName is still
		// updated below.
		try
		{
			if ( SteamManager.Initialized && !socialFriendsPopup )
				Object.FindObjectOfType<SteamInviteFriends>().RoomCreated();
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
		
		roomName = PhotonNetwork.room.name;
	}
	
	public static void SaveLevelInRoom(string levelName)
	{
		// Needs an existing room. The whole property table is edited and sent back, so every other
		// key it held is written along with it.
		ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
		if(roomProperties.ContainsKey(MASTER_SCENENAME))
		{
			roomProperties[MASTER_SCENENAME] = levelName;
        }
        else
        {
			roomProperties.Add(MASTER_SCENENAME, levelName);
        }
		// Classification: the KBE HQ or safehouse name gives HEADQUARTERS, a name containing "CM_"
		// gives CHALLENGE, and anything else gives STORYLINE.
		if ( levelName != GameInfo.KBEHQName && levelName != GameInfo.SafehouseName )
        {
			if ( levelName.Contains("CM_") )
				roomProperties[MISSIONTYPE] = LobbyCoopMenu.MissionType.CHALLENGE.ToString();
			else
				roomProperties[MISSIONTYPE] = LobbyCoopMenu.MissionType.STORYLINE.ToString();
		}
		else
		{
			roomProperties[MISSIONTYPE] = LobbyCoopMenu.MissionType.HEADQUARTERS.ToString();
		}
		PhotonNetwork.room.SetCustomProperties( roomProperties );
	}
	
	public static void SetSinglePlayerInfo()
	{
		// Both this and SetMultiplayerInfo make the local player the server and AgentOne Agent;
		// only gameMode differs.
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.gameRoleID = GameRoleID.AgentOne;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
	}
	
	public static void SetMultiplayerInfo()
	{
		GameInfo.gameMode = GameMode.MultiCoop;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.gameRoleID = GameRoleID.AgentOne;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
	}
	
	public static void SetToOnlineAndConnect()
	{

		ProdLog.Log("SetToOnlineAndConnect");
		// Marks networking as set up so Start skips its own setup; the game version string is the
		// Photon app version, and only clients that use the same one meet.
		GameInfo.isNetworkSetup = true;
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.ConnectUsingSettings(GameInfo.GameVersion.ToString());
	}
	
	public static void SetToOffline()
	{
		GameInfo.isNetworkSetup = true;
		PhotonNetwork.offlineMode = true;
		// Offline mode still needs a room, so a local one with a generated name is created at
		// once.
		PhotonNetwork.CreateRoom(null);
	}
	
	private bool RemovePlayerIfFound(int playerID, string roleForChecking)
	{
		// IDs are stored as strings, so both sides are compared as strings. Writing null for the
		// key removes the slot from the room properties. Returns true only if the slot held this
		// player.
		ExitGames.Client.Photon.Hashtable roomCustomProp = PhotonNetwork.room.customProperties;
		object temp = null;
		roomCustomProp.TryGetValue(roleForChecking, out temp);
		if ( temp != null && temp.ToString() == playerID.ToString() )
		{
			ExitGames.Client.Photon.Hashtable removeAgent = new ExitGames.Client.Photon.Hashtable();
			removeAgent.Add(roleForChecking, null);
			PhotonNetwork.room.SetCustomProperties( removeAgent );
			return true;
		}
		
		return false;
		
	}
	
	private void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby() : Hey, You're in a Lobby ! "+PhotonNetwork.PhotonServerSettings.ServerAddress);
		Debug.Log("MaterClient "+PhotonNetwork.isMasterClient);
		// Both steps can run on the same lobby join: first the coop room created by the Start
		// setup, then a pending Steam friend join.
		if ( isLoadingSceneDirectly )
		{
			ProdLog.Log("isLoadingSceneDirectly "+isLoadingSceneDirectly);
			CreateCoopGame();
			isLoadingSceneDirectly = false;
		}
					
		if ( isJoiningSteamFriend )
			JoinSteamFriendRoom();
	}
	
	/// <summary>
	/// This will join steam friend room. It will use roomName for that and also the steam player name for the photon one
	/// </summary>
	private void JoinSteamFriendRoom()
	{
		// The joiner starts as MC; OnPhotonCustomRoomPropertiesChanged sets the role again from
		// the slot the master client assigns.
		GameInfo.gameRole = GameRole.MC;
		
		ProdLog.Log("Joining Steam game: "+roomName);
		PhotonNetwork.playerName = playerName;
		
		// If the stored playerName was empty, a random "Player" name is used so Photon never joins
		// with an empty name.
		if ( PhotonNetwork.playerName == string.Empty )
			PhotonNetwork.playerName = "Player"+Random.Range(1, 9999);

		// JoinRoom returns whether the request went out; only then is the buttonless joining popup
		// shown. The pending flag is cleared either way.
		bool textGeneratedByPhoton = PhotonNetwork.JoinRoom(roomName);
		if ( textGeneratedByPhoton )
		{
			string text = LocalizationGUI.instance.Localized_Data["JOINING_GAME"];
			Popup.CreatePopup(PopupButton.None, text, PopupBlock.Tinted, null, null, false, null, null, null, false, false);
		}
		isJoiningSteamFriend = false;
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Only the master client fills slots, AgentOne first and then MCOne. Example: the coop
		// creator already holds AgentOne, so a joiner with ID 2 is written to MCOne. A third
		// player gets no slot and is only logged.
		if ( PhotonNetwork.isMasterClient )
		{
			ExitGames.Client.Photon.Hashtable roomCustomProp =  PhotonNetwork.room.customProperties;
			
			if ( !roomCustomProp.ContainsKey("AgentOne") )
				roomCustomProp["AgentOne"] = newPlayer.ID.ToString();
			else if ( !roomCustomProp.ContainsKey("MCOne") )
				roomCustomProp["MCOne"] = newPlayer.ID.ToString();
			else
				Debug.LogError("There's no room in the Room Properties for the player - how exactly did this happen?");
			
			PhotonNetwork.room.SetCustomProperties(roomCustomProp);
		}
		
		if ( PlayerConnectedEvent != null )
			PlayerConnectedEvent();
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("OnPhotonPlayerDisconnected");
		// The master client clears whichever slot the leaver held, trying AgentOne before MCOne.
		if ( PhotonNetwork.isMasterClient )
		{
			if ( !RemovePlayerIfFound(otherPlayer.ID, "AgentOne") )
				RemovePlayerIfFound(otherPlayer.ID, "MCOne");
		}
		else
			Debug.LogError(otherPlayer.name+" and "+otherPlayer.ID+" has Disconnected");
		
		// When an MC slot exists and the leaver is not the player stored in it, the popup reports
		// the server as gone, and its button disconnects and returns to the lobby as Agent.
		if ( PhotonNetwork.room.customProperties.ContainsKey("MCOne") )
			if ( otherPlayer.ID.ToString() != PhotonNetwork.room.customProperties["MCOne"].ToString() )
			{
				MissionFlowManager.gameHasStarted = false;
				Popup.CreatePopup( PopupButton.One, LocalizationGUI.instance.GetLocalizedText("ServerDisconnected"), 
									PopupBlock.Tinted, LocalizationGUI.instance.GetLocalizedText("ServerDisconnectedButton"), 
									delegate 
								{ 
									PhotonNetwork.Disconnect();
									GameInfo.MCGameView = MCView.Normal;
									GameInfo.gameRole = GameRole.Agent;
									LevelTransition.LoadLobby();
								}, false, null, null, null, false, false);
			}
		
		if ( PlayerDisconnectedEvent != null )
			PlayerDisconnectedEvent();
	}
	
	void OnPhotonCustomRoomPropertiesChanged()
	{
		ExitGames.Client.Photon.Hashtable roomCustomProp = PhotonNetwork.room.customProperties;
		object temp = null;
		object temp2 = null;
		// Reads both slots; a player found in AgentOne becomes Agent and returns early. A player
		// found only in MCOne becomes the MC client in coop mode, and one found in neither keeps
		// its role.
		roomCustomProp.TryGetValue("AgentOne", out temp);
		roomCustomProp.TryGetValue("MCOne", out temp2);
		
		if ( temp != null )
		if ( temp.ToString() == PhotonNetwork.player.ID.ToString() )
		{
			GameInfo.gameRole = GameRole.Agent;
			GameInfo.gameRoleID = GameRoleID.AgentOne;
			return;
		}
		
		if ( temp2 != null )
		if ( temp2.ToString() == PhotonNetwork.player.ID.ToString() )
		{
			GameInfo.gameRole = GameRole.MC;
			GameInfo.gameRoleID = GameRoleID.MCOne;
			GameInfo.gameMode = GameMode.MultiCoop;
			GameInfo.isServer = false;
			GameInfo.isClient = true;
		}
	}
	
	//Setting up the lobby when joining a friend through steam
	public void SteamLobbyJoined( Steamworks.CSteamID m_Lobby, bool requestedToJoinLobby = false )
	{
		try
		{
			// Everything runs inside a try, so Steam or RPC errors are logged and never escape.
			if ( !SteamManager.Initialized )
				return;
			
			// A non-master client, or any client that asks to join, has the master publish its
			// room name through the SetRoomName RPC, requests the lobby data and arms
			// connectWhenRoomAvailable.
			if ( !PhotonNetwork.isMasterClient || requestedToJoinLobby )
			{
				try
				{
					photonView.RPC("SetRoomName", PhotonTargets.MasterClient);
				}
				catch(System.Exception e)
				{
					Debug.LogError(e);
				}
				Steamworks.SteamMatchmaking.RequestLobbyData( m_Lobby );
				connectWhenRoomAvailable = true;
			}
			
			// A client already in an online room writes that room's name into the Steam lobby data
			// itself.
			if ( PhotonNetwork.room != null && !PhotonNetwork.offlineMode )
			{
				ProdLog.Log("Steam Lobby PhotonNetwork.room.name: "+PhotonNetwork.room.name);
				Steamworks.SteamMatchmaking.SetLobbyData( m_Lobby, "roomName", PhotonNetwork.room.name );
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
	}
	
	[RPC]
	private void SetRoomName()
	{
		// Runs on the master client; it writes the current room name into the lobby held by
		// SteamInviteFriends under the same "roomName" key.
		if ( PhotonNetwork.room != null )
		{
			ProdLog.Log("Steam SetRoomName() Lobby PhotonNetwork.room.name: "+PhotonNetwork.room.name);
			Steamworks.SteamMatchmaking.SetLobbyData( Object.FindObjectOfType<SteamInviteFriends>().MLobby, "roomName", PhotonNetwork.room.name );
		}
	}
	
	/// <summary>
	/// Called when the RoomName is available either in Steam or just received from the server
	/// </summary>
	public void JoinAfterRoomNameAvailable(string roomName)
	{
		if ( !connectWhenRoomAvailable )
			return;
			
		// An empty name shows an error, disarms the pending join and stops.
		if ( roomName == string.Empty )
		{
			Popup.CreatePopup(PopupButton.One, LocalizationGUI.instance.GetLocalizedText("Error_JoiningEmptyRoomName"), 
							PopupBlock.Tinted, "OK", null, true, null, null, null, true, true);
			
			Debug.LogError("ERROR: Trying to Join through steam but roomName received is empty");
			connectWhenRoomAvailable = false;
			return;
		}
		
		// The parameter hides the field, hence the explicit this.
		this.roomName = roomName;
		ProdLog.Log("SteamLobbyJoined. Joining room: "+roomName);
		isJoiningSteamFriend = true;
		if ( SteamManager.Initialized )
		{
			playerName = Steamworks.SteamFriends.GetPersonaName();
			PhotonNetwork.playerName = playerName;
		}
		
		// Not connected or offline: connect online and let OnJoinedLobby join once
		// isJoiningSteamFriend is set. Already in the lobby: join now. Inside a room: leave it
		// first.
		if ( PhotonNetwork.offlineMode || !PhotonNetwork.connected )
		{
			ProdLog.Log("SetToOnlineAndConnect");
			MissionFlowManager.gameHasStarted = false;
			SetToOnlineAndConnect();
			connectWhenRoomAvailable = false;
		}
		else if ( PhotonNetwork.insideLobby )
		{
			ProdLog.Log("SteamLobbyJoined. PhotonNetwork.insideLobby. JoinSteamFriendRoom");
			MissionFlowManager.gameHasStarted = false;
			JoinSteamFriendRoom();
			connectWhenRoomAvailable = false;
		}
		else if ( PhotonNetwork.inRoom )
		{
			ProdLog.Log("LeaveRoom");
			MissionFlowManager.gameHasStarted = false;
			PhotonNetwork.LeaveRoom();
			connectWhenRoomAvailable = false;
		}
	}
	
	void OnConnectedToMaster()
	{
	}
}
