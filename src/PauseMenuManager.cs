using UnityEngine;

public class PauseMenuManager : MonoBehaviour
{	
	public UIButton abortButton;
	public UIButton inviteButton;
	public UIButton loadFromCheckpointButton;
	public UIButton loadFromStartButton;
	private GameObject optionsGO;
	private GameObject pauseMenuPanel;
	
	//Resume our gameplay
	public void ResumeButtonClick ()
	{
		// Toggling here both hides the menu and resumes play, so the resume button needs no state
		// of its own.
		PlayerControls.instance.SwitchPauseMenuOnOff();	
	}
	
	public void InviteClicked()
	{
		if(SteamManager.Initialized)
		{
			// The "LobbyInvite" overlay only works once Steam is initialized, which is why the
			// check comes first.
			Steamworks.SteamFriends.ActivateGameOverlay ("LobbyInvite");
		}
		else 
		{
			Debug.LogError("ERROR: Steamworks not initialized");
		}
	}
	
	
	public void MainMenuButtonClick()
	{
		// Nothing happens until the player confirms; the delegate runs only on the second popup
		// button.
		Popup.CreatePopup(PopupButton.Two, LocalizationGUI.instance.GetLocalizedText("AreYouSureMainMenu"), PopupBlock.Tinted, null, delegate
		{
			//Close connection
			PhotonNetwork.Disconnect();
			// The menu is switched off before the scene load so pause state does not carry into
			// the lobby.
			PlayerControls.instance.SwitchPauseMenuOnOff();	
			LevelTransition.LoadLobby();
		});
	}
	
	//Options!
	public	void SettingsButtonClick ()
	{
		// The options menu is created only when no instance exists yet, so repeated clicks reuse
		// the same object.
		if(OptionsMenuController.instance == null && optionsGO == null)
		{
			optionsGO = Instantiate(Resources.Load("UI/OptionsMenuManager")) as GameObject;
			Transform cameraChild = transform.FindChild("Camera").FindChild("PausemenuHUD");
			if(cameraChild != null)
			{
				pauseMenuPanel = cameraChild.gameObject;
			}
		}
		
		// The static instance is preferred; the fallback reads the component straight from the
		// freshly spawned object.
		if(OptionsMenuController.instance != null)
		{
			OptionsMenuController.instance.mainMenuHUD = pauseMenuPanel;
			OptionsMenuController.instance.Activate();
		}
		else
		{
			Debug.LogError("Options instance is null");
			optionsGO.GetComponent<OptionsMenuController>().mainMenuHUD = pauseMenuPanel;
			optionsGO.GetComponent<OptionsMenuController>().Activate();
		}
		
		
		// This handler is removed again in OnOptionsMenuClosed, so each opening subscribes once
		// and unsubscribes once.
		OptionsMenuController optionsController = OptionsMenuController.instance != null ? OptionsMenuController.instance : optionsGO.GetComponent<OptionsMenuController>();
		optionsController.OptionsMenuControllerClosed += OnOptionsMenuClosed;
		
		// The pause menu hides while options are open and comes back when options close.
		NGUITools.SetActive(gameObject, false);
	}
	
	private void OnOptionsMenuClosed(OptionsMenuController sender)
	{
		// When play stops, the menu may already be destroyed, so reactivation is skipped then.
		if (Application.isPlaying)
		{
			
			try
			{
				if (gameObject != null)
				{
					NGUITools.SetActive(gameObject, true);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError(e);
			}
			
			
			if (sender != null)
			{
				sender.OptionsMenuControllerClosed -= OnOptionsMenuClosed;
			}
		}
	}
	
	
	//Quit, obviously
	public void QuitButtonClick()
	{		
		Popup.CreatePopup(PopupButton.Two, LocalizationGUI.instance.GetLocalizedText("AreYouSureQuit"), PopupBlock.Tinted, null, delegate {
	
			//Turn off pause menu logic
			PlayerControls.instance.SwitchPauseMenuOnOff();	
			LevelTransition.QuitGame();
		});
	}
	
	//Return to KBEHQ
	public void AbortClicked ()
	{
		// Only the master client may abort; clients return before any popup is shown.
		if (GameInfo.isClient)
		{ //Not allowed if we aren't master. Only master should abort.
			return;
		}
		
		Popup.CreatePopup(PopupButton.Two, LocalizationGUI.instance.GetLocalizedText("AreYouSureAbort"), PopupBlock.Tinted, null, delegate {
		
			// Mission saves are removed before the HQ load so the aborted mission cannot be
			// resumed.
			SaveManager.instance.RemoveMissionSaves();
			//Turn off pause menu logic
			PlayerControls.instance.SwitchPauseMenuOnOff();	
		
			LevelTransition.instance.LoadHq(true);
		});
	}
	
	void OnEnable ()
	{
		
		GameLevels currentLevel;
		// If no level is found, currentLevel keeps its default value, and the Mexico check below
		// compares against that.
		GameInfo.TryGetCurrentLevel(out currentLevel);
		//disable abort option when not the master client, in HQ, or in the first mission before it was completed.
		if (Application.loadedLevelName.Equals(GameInfo.KBEHQName) || !PhotonNetwork.isMasterClient || 
			currentLevel == GameLevels.Mission00_Mexico && !LevelTransition.HasCompletedLevel(GameLevels.Mission00_Mexico))
		{
			abortButton.isEnabled = false;
		}
		else
		{
			abortButton.isEnabled = true;
		}
		
		//can't invite if you're not the master
		if (!PhotonNetwork.isMasterClient || GameInfo.IsSingle())
		{
			inviteButton.isEnabled = false;
		}
	
		//disable these options when not single-player||server or still in KBEHQ
		if (GameInfo.IsMulti() && !GameInfo.isServer || GameInfo.IsKBEHQ())
		{
			loadFromCheckpointButton.isEnabled = false;
			loadFromStartButton.isEnabled = false;
        }
		
		//make sure no agent failed message really fast
		if(AgentHUDManager.instance != null)
		{
			// Clears any pending agent failure message so it does not flash up behind the menu.
			AgentHUDManager.instance.FuckUpMessages.ClearMessage();
		}
	}
	
	
	public void LoadFromCheckpointClick()
	{
		Popup.CreatePopup(PopupButton.Two, LocalizationGUI.instance.GetLocalizedText("AreYouSureCheckpoint"), PopupBlock.Tinted, null, delegate {
			//Unpause missions, remove all our efforts so far.
			//Doing this in LevelTransition gets called both when calling from Server
			// and Client, meaning it would be deleted twice
			PlayerControls.instance.SwitchPauseMenuOnOff();		
			LevelTransition.instance.RestartLevel();
		});
	}
	
	public void LoadFromStartClick ()
	{
		Popup.CreatePopup(PopupButton.Two, LocalizationGUI.instance.GetLocalizedText("AreYouSureStart"), PopupBlock.Tinted, null, delegate {
			//Unpause missions, remove all our efforts so far.
			//Doing this in LevelTransition gets called both when calling from Server
			// and Client, meaning it would be deleted twice
			PlayerControls.instance.SwitchPauseMenuOnOff();		
			// Saved progress is cleared before the restart so the level loads from its start and
			// not a checkpoint.
			SaveManager.instance.RemoveCurrentMissionProgress();
			LevelTransition.instance.RestartLevelFromStart();
		});
	}
}
