/*
 * Runs the co-op lobby panel for hosting a game or joining a random public one. Hosting first
 * checks for saved story progress; if there is some, a popup lets the player choose the saved
 * mission or headquarters. It then reads the public or private choice from a dropdown label and
 * asks LobbyNetworkLogic to create the game. Joining reads the mission type from another dropdown
 * label and joins a matching random public room. Photon callbacks close the waiting popups or show
 * an error, and the back button disconnects and returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyCoopMenu : MonoBehaviour {

	public GameObject MainMenuHUD;
	public List<UIButton> ButtonsList;
	public DropdownList GameTypeDropdown;
	public DropdownList MissionTypeDropdown;
    /// <summary>
    /// Set in Awake, before Start hides this panel, so the instance can be reached while the panel
    /// is inactive.
    /// </summary>
    public static LobbyCoopMenu instance;
	
	public enum MissionType{STORYLINE, CHALLENGE, HEADQUARTERS};
    MissionType missionType;
	public enum GameType{PUBLIC, PRIVATE};
    GameType gameType;

    #region Check Progression
    /// <summary>
    /// Filled by OnHostClicked and read later by MissionButtonPressedEvent if the player picks the
    /// mission in the popup.
    /// </summary>
    SaveManager.GameLoading missionLoadingTypeTemp;
    MissionSaveData missionSaveDataTemp;
    #endregion    

    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	void Start () 
	{
		NGUITools.SetActive(gameObject, false);
	}

	#region Host Button functions

	public void OnHostClicked()
	{
        if (SaveManager.HasStoryMissionProgression(out missionLoadingTypeTemp, out missionSaveDataTemp))
        {
            LevelTransition.CreateMissionOrHqPopup(missionSaveDataTemp.gameLevel, MissionButtonPressedEvent, HqButtonPressedEvent);
        }
        else
        {
            StartHostingGame();
        }
	}

    void HqButtonPressedEvent()
    {
        // Loads headquarters instead of the saved mission progress.
        MissionFlowManager.LoadingType = SaveManager.GameLoading.Headquarters;
        StartHostingGame();
    }

    void MissionButtonPressedEvent()
    {
        MissionFlowManager.LoadingType = missionLoadingTypeTemp;
        StartHostingGame();
    }

    void StartHostingGame()
    {
        MissionFlowManager.instance.IsGoingFromLobby = true;
        string gameDefaultLabel = GameTypeDropdown.DefaultLabel.text;

        // The dropdown label is compared with the localized names of the enum values. If neither
        // matches, gameType keeps its previous value, which is PUBLIC on first use.
        if (gameDefaultLabel == LocalizationGUI.instance.Localized_Data[GameType.PRIVATE.ToString()])
        {
            gameType = GameType.PRIVATE;
        }
        else if (gameDefaultLabel == LocalizationGUI.instance.Localized_Data[GameType.PUBLIC.ToString()])
        {
            gameType = GameType.PUBLIC;
        }

        GameInfo.LobbyGameType = gameType;
        LobbyNetworkLogic.instance.CreateCoopGame();
        Debug.Log("Hosting game for game type: " + gameType);

        // This waiting popup has no buttons and is closed by OnCreatedRoom.
        Popup.CreatePopup(PopupButton.None,
                          LocalizationGUI.instance.Localized_Data["HOSTING_GAME"],
                          PopupBlock.Tinted);
    }

    void OnCreatedRoom()
    {
        Popup.ClosePopup();
    }

	#endregion

    #region Joining Buttons functions

	public void OnJoinClicked()
	{
		// Matched the same way as the game type; an unmatched label leaves missionType unchanged,
		// which is STORYLINE on first use.
		string missionDefaultLabel = MissionTypeDropdown.DefaultLabel.text;
		
		// get the mission type
		if(missionDefaultLabel == LocalizationGUI.instance.Localized_Data[MissionType.STORYLINE.ToString()])
		{
			missionType = MissionType.STORYLINE;
		}
		else if(missionDefaultLabel == LocalizationGUI.instance.Localized_Data[MissionType.HEADQUARTERS.ToString()])
		{
			missionType = MissionType.HEADQUARTERS;
		}
		else if(missionDefaultLabel == LocalizationGUI.instance.Localized_Data[MissionType.CHALLENGE.ToString()])
		{
			missionType = MissionType.CHALLENGE;
		}
		
		GameInfo.LobbyMissionType = missionType;
		
		// Join room only with these properties.
		ExitGames.Client.Photon.Hashtable filterProperties = new ExitGames.Client.Photon.Hashtable();
		// Only public rooms of the chosen mission type are candidates, so private games are never
		// joined from here.
		filterProperties.Add(LobbyNetworkLogic.GAMETYPE, GameType.PUBLIC.ToString());
		filterProperties.Add (LobbyNetworkLogic.MISSIONTYPE, GameInfo.LobbyMissionType.ToString());
		
		Debug.Log ("MISSIONTYPE: " + filterProperties[LobbyNetworkLogic.MISSIONTYPE]);
		GameInfo.gameRole = GameRole.MC;
		PhotonNetwork.playerName = LobbyNetworkLogic.instance.playerName;
		if(PhotonNetwork.playerName == string.Empty) 
			PhotonNetwork.playerName = "Player" + UnityEngine.Random.Range(1,9999);
		
		// A max player count of 0 leaves room size out of the match; a false return skips the
		// waiting popup.
		bool joinResult = PhotonNetwork.JoinRandomRoom(filterProperties, 0);
		
		if(joinResult)
		{						
			Popup.CreatePopup(PopupButton.None,
			                  LocalizationGUI.instance.Localized_Data["JOINING_GAME"],
			                  PopupBlock.Tinted);
		}
	}
	
	void OnJoinedRoom()
	{
		Debug.Log ("OnJoinedRoom: Coop for client");
		Popup.ClosePopup();
	}
	
	/// <summary>
	/// Replaces the joining popup with an error popup whose OK button re-enables the buttons and
	/// closes it.
	/// </summary>
	void OnPhotonRandomJoinFailed()
	{
		Debug.LogError("OnPhotonRandomJoinFailed");
		Popup.ClosePopup();
		// pop up error not games available
		string errorText = LocalizationGUI.instance.Localized_Data["NO_GAMES_FOUND_FOR_TYPE"];
		Popup.CreatePopup(PopupButton.One, errorText, PopupBlock.Tinted, null,
		                  OkButtonPressedEvent, true);
	}

	#endregion
	
	void DisableButtons()
	{
		for(int i = 0; i < ButtonsList.Count; i++)
		{
			ButtonsList[i].isEnabled = false;
		}
	}
	
	void EnableButtons()
	{		
		for(int i = 0; i < ButtonsList.Count; i++)
		{
			ButtonsList[i].isEnabled = true;
		}
	}
	
	
	// button back clicked, switch to main menu structure.
	public void OnBackButtonClicked()
	{
		// Leaves Photon before swapping back to the main menu HUD.
		PhotonNetwork.Disconnect();
		NGUITools.SetActive(MainMenuHUD, true);
		NGUITools.SetActive(gameObject, false);
	}
	
    void OkButtonPressedEvent() {
        EnableButtons();
        Popup.ClosePopup();
    }
}
