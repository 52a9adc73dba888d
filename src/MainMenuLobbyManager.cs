/*
 * Runs the main menu scene. Start leaves any Photon room, disconnects, destroys objects carried
 * over from a level, unlocks the cursor, and fills the profile dropdown. That dropdown ends with a
 * localized create-new entry, which opens NewProfilePopupManager, whose OK and cancel events
 * create a profile or restore the selection. Button handlers switch between the main HUD, the
 * lobby, options and solo or co-op start through LobbyNetworkLogic. The Photon connection handlers
 * close the connecting popup and open the lobby or show an error.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MainMenuLobbyManager : MonoBehaviour
{	
	/// <summary>
	/// F11 in Update swaps MultiplayerLobby and MultiplayerTestHUD only while this is true.
	/// </summary>
	public bool canSwitchToOldLobby = false;
	
	public GameObject MainMenuHUD;
	
	public GameObject MultiplayerLobby;
	public GameObject MultiplayerTestHUD;
	
	public GameObject MissionSelectionLoadoutManager;
	
	// Seamless Profile Switching
	public DropdownList ProfileDropdownList;
	public DeleteProfileButton deleteProfileButton;
	public NewProfilePopupManager newProfilePopup;
	
	public List<UIButton> ButtonsList;
	/// <summary>
	/// True while the test HUD is the visible one; it is reset whenever the menu returns to the
	/// main HUD.
	/// </summary>
	private bool ToggleTestLobby = false;
	
	//seems to break prefabs if publc
	private SaveManager.GameLoading missionLoadingTypeTemp;
	private MissionSaveData missionSaveDataTemp;
	

	void Start () 
	{
		if(PhotonNetwork.inRoom)
		{
			Debug.Log("Leaving room");
			PhotonNetwork.LeaveRoom();
		}
		if(PhotonNetwork.connected)
		{
			Debug.Log("Disconnecting player in lobby");
			PhotonNetwork.Disconnect();
		}

		if(GameObject.FindGameObjectWithTag("LevelTransitionInfoCarrier") != null)
		{
			Destroy(GameObject.FindGameObjectWithTag("LevelTransitionInfoCarrier"));
		}
		
		GameObject lineManager = GameObject.Find("LineManager");
		if (lineManager != null)
		{
			Destroy(lineManager);
		}
		
		Screen.lockCursor = false;
		
		InitializeProfileSelectionLogic();
		UpdateDeleteProfileButton();

		//Most likely pointless but being safe
		if (deleteProfileButton != null)
		{
			deleteProfileButton.ProfileDeleted += OnProfileDeleted;
		}
	}

	private void UpdateDeleteProfileButton()
	{
		if (deleteProfileButton != null)
		{
			// The delete button is active only while more than one profile exists.
			deleteProfileButton.SetButtonActive(ProfileManager.GetProfileCount() > 1);
		}
	}

	private void OnProfileDeleted()
	{
		PopulateProfileDropdown();
		UpdateDeleteProfileButton();
	}

	private void InitializeProfileSelectionLogic()
	{
		PopulateProfileDropdown();

		ProfileDropdownList.DropdownChanged += ProfileDropwdownChanged;
		newProfilePopup.OKPressedEvent += NewProfilePopupOnOkPressedEvent;
		newProfilePopup.CancelPressedEvent += NewProfilePopupOnCancelPressedEvent;

		UpdateDeleteProfileButton();
	}

	private void PopulateProfileDropdown()
	{
		ProfileDropdownList.DropdownListItems.Clear();


		List<ProfileManager.ProfileInfo> currentProfiles = ProfileManager.GetAllProfilesInfo();
		foreach (ProfileManager.ProfileInfo profile in currentProfiles)
		{
			// Inserting at 0 reverses the order; for example, profiles A, B, C are listed as C, B,
			// A, followed by the create-new entry.
			ProfileDropdownList.DropdownListItems.Insert(0, profile.Name);
		}

		string newProfileString = LocalizationGUI.instance.Localized_Data["CreateNewProfile"];
		ProfileDropdownList.DropdownListItems.Add(newProfileString);

		// With no profiles, Activate(false) shows the popup without a cancel button.
		if (currentProfiles.Count > 0)
		{
			newProfilePopup.MakeInactive();
			SetDropdownIndex();
		}
		else
		{
			//There are no profiles, force new popup
			newProfilePopup.Activate(false);
		}
	}

	private void SetDropdownIndex()
	{
		// If no item matches the current profile's name, FindIndex returns -1 and ChangeProfile
		// fails at the latest on the list access. This catch-all then falls back to the first
		// listed profile.
		try
		{
			int dropdownIndex =
				ProfileDropdownList.DropdownListItems.FindIndex(prof => prof == ProfileManager.CurrentProfile.Name);

			ChangeProfile(dropdownIndex);
		}
		catch
		{
			ChangeProfile(0);
		}

	}

	private void NewProfilePopupOnCancelPressedEvent()
	{
		// Puts the dropdown back on the current profile after the user left the create-new entry.
		int dropdownIndex = ProfileDropdownList.DropdownListItems.IndexOf(ProfileManager.CurrentProfile.Name);
		ProfileDropdownList.UpdateSelectedItemTo(dropdownIndex);
		newProfilePopup.MakeInactive();
	}

	void ChangeProfile(int dropdownItemNr)
	{
		ProfileDropdownList.UpdateSelectedItemTo(dropdownItemNr);
		uint profileNumber = ProfileManager.GetProfileNumber(ProfileDropdownList.DropdownListItems[dropdownItemNr]);
		ProfileManager.CurrentProfile.ChangeToOtherProfile(profileNumber);
	}

	private void NewProfilePopupOnOkPressedEvent(string inputText)
	{
		if (ProfileManager.CreateNewCurrentProfile(inputText))
		{
			SaveManager.SaveNewProfileData();
			// The new profile goes to the top, matching the reverse order PopulateProfileDropdown
			// builds, and is selected there.
			ProfileDropdownList.DropdownListItems.Insert(0, ProfileManager.CurrentProfile.Name);
			ProfileDropdownList.UpdateSelectedItemTo(0);
			newProfilePopup.MakeInactive();
			UpdateDeleteProfileButton();
		}
		else
		{
			Debug.LogError("Profile manager prevented creating this profile, shouldn't really happen");
		}
	}

	private void ProfileDropwdownChanged(int newValue)
	{
		// The create-new entry is always last, so with two profiles it is index 2.
		if (newValue == ProfileDropdownList.DropdownListItems.Count - 1)
		{
			//Last item in the list, this is the 'new' item
			newProfilePopup.Activate(true);
		}
		else
		{
			List<ProfileManager.ProfileInfo> currentProfiles = ProfileManager.GetAllProfilesInfo();
			ProfileManager.ProfileInfo profile =
				currentProfiles.Where(x => x.Name == ProfileDropdownList.DropdownListItems[newValue]).FirstOrDefault();
			ProfileManager.CurrentProfile.ChangeToOtherProfile(profile.Number);
		}

	}
	

	//OPTIONS
	public void OptionsMenu()
	{
		//check for existing controller
		if(OptionsMenuController.instance != null)
		{
			// The controller is handed the main HUD before Activate, and the HUD is hidden only
			// when a controller exists.
			OptionsMenuController.instance.mainMenuHUD = MainMenuHUD;
			OptionsMenuController.instance.Activate();

			NGUITools.SetActive(MainMenuHUD, false);
		}
	}
	
	
	private void DisableButtons()
	{
		for(int i = 0; i < ButtonsList.Count; i++)
		{
			ButtonsList[i].isEnabled = false;
		}
	}
	
	private void EnableButtons()
	{
		for(int i = 0; i < ButtonsList.Count; i++)
		{
			ButtonsList[i].isEnabled = true;
		}		
	}
	
	void Update()
	{
		if(Input.GetKeyUp (KeyCode.F11))
		{
			if(canSwitchToOldLobby)
			{
				// This acts only while one of the two lobby views is visible. The lobby takes the
				// old flag value and the test HUD the flipped one, so after a press they show
				// opposite states.
				if(MultiplayerLobby.activeSelf || MultiplayerTestHUD.activeSelf)
				{
					NGUITools.SetActive(MultiplayerLobby, ToggleTestLobby);
					ToggleTestLobby = !ToggleTestLobby;
					NGUITools.SetActive(MultiplayerTestHUD, ToggleTestLobby);	
					LobbyNetworkLogic.instance.RefreshPlayerList();
				}
			}
			
		}
	}
	
	//PHOTON EVENTS
	private void OnConnectedToPhoton()
	{
		Popup.ClosePopup();
		
		EnableButtons();
		
		NGUITools.SetActive(MultiplayerLobby, true);
		NGUITools.SetActive(MainMenuHUD, false);
	}
	
	private void OnFailedToConnectToPhoton(DisconnectCause cause)
	{		
		Popup.ClosePopup();
		Debug.LogError("ERROR: Failed to connect to Photon: " + cause);
		string errorString = LocalizationGUI.instance.Localized_Data["ERROR_CONNECTING"] + System.Environment.NewLine + cause;
		// The cause follows the localized error text on a new line, and the popup's OK runs
		// ClosePopUp, which also re-enables the menu buttons.
		Popup.CreatePopup(PopupButton.None, errorString, PopupBlock.Tinted, "OK", ClosePopUp, true);
	}
	
	private void ClosePopUp()
	{
		Popup.ClosePopup ();
		
		EnableButtons();
	}
	
	//STORY / ARCADE
	public void StartCoopGame()
	{
		LobbyNetworkLogic.SetToOnlineAndConnect();
		string connectString = LocalizationGUI.instance.Localized_Data["CONNECTING"];
		// The connecting popup has no button; ClosePopup in OnConnectedToPhoton or
		// OnFailedToConnectToPhoton removes it.
		Popup.CreatePopup(PopupButton.None, connectString, PopupBlock.Tinted, null, null, false);
	}

	public void StartSoloGame()
	{
		// With story progress, the popup's OK keeps the saved loading type and cancel picks the
		// headquarters. Without progress, loading starts with MissionFlowManager.LoadingType
		// unchanged.
		if (SaveManager.HasStoryMissionProgression(out missionLoadingTypeTemp, out missionSaveDataTemp))
		{
			LevelTransition.CreateMissionOrHqPopup(missionSaveDataTemp.gameLevel, new PopupController.FirstButtonHandler(MissionOrHqPopupOnOkPressedEvent), new PopupController.SecondButtonHandler(MissionOrHqPopupOnCancelPressedEvent));
		}
		else
		{
			StartLoadingSoloGame();
		}
	}

	//When pressing cancel, always go to the headquarters.
	private void MissionOrHqPopupOnCancelPressedEvent()
	{
		MissionFlowManager.LoadingType = SaveManager.GameLoading.Headquarters;
		StartLoadingSoloGame();
	}

	private void MissionOrHqPopupOnOkPressedEvent()
	{
		MissionFlowManager.LoadingType = missionLoadingTypeTemp;
		StartLoadingSoloGame();
	}

	private void StartLoadingSoloGame()
	{
		NGUITools.SetActive(MainMenuHUD, false);
		MissionFlowManager.instance.IsGoingFromLobby = true;
		LobbyNetworkLogic.SetSinglePlayerInfo();
		LobbyNetworkLogic.SetToOffline();
	}
	
	//QUIT
	public void QuitGame()
	{
		LevelTransition.QuitGame();
	}
	
	//BACK
	public void BackButton()
	{
		// In single player, Back returns to the main HUD and resets the test-lobby toggle;
		// otherwise it returns to the multiplayer lobby.
		if(GameInfo.gameMode == GameMode.Single)
		{
			NGUITools.SetActive(MissionSelectionLoadoutManager, false);	
			NGUITools.SetActive(MultiplayerLobby, false);
			NGUITools.SetActive(MultiplayerTestHUD, false);
			ToggleTestLobby = false;
			
			NGUITools.SetActive(MainMenuHUD, true);	
		}
		else
		{
			NGUITools.SetActive(MissionSelectionLoadoutManager, false);	
			NGUITools.SetActive(MultiplayerLobby, true);
			
			NGUITools.SetActive(MainMenuHUD, false);
		}
	}

	
	public void LoadCreditsScene()
	{
		Application.LoadLevel("Credits");
	}
	
	public void BackToMainMenuFromLobby()
	{
		if(PhotonNetwork.inRoom)
		{
			Debug.Log("PhotonNetwork.LeaveRoom");
			PhotonNetwork.LeaveRoom();
		}
		if(PhotonNetwork.connected)
		{
			Debug.Log("PhotonNetwork.Disconnect");
			PhotonNetwork.Disconnect();
		}
		
		NGUITools.SetActive(MissionSelectionLoadoutManager, false);	
		NGUITools.SetActive(MultiplayerLobby, false);
		NGUITools.SetActive(MultiplayerTestHUD, false);
		ToggleTestLobby = false;
		
		NGUITools.SetActive(MainMenuHUD, true);	
	}
}
