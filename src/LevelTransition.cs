/*
 * Decides which level comes next and drives level loads and restarts across the Photon session.
 * Story routing reads MissionNN_Done flags and the high-profile branch flag from the current
 * profile's saved global story dictionary. From them it picks KBEHQ or HotelSafehouse and maps
 * each mission to its successor. LoadSelectedLevel, LoadHq, LoadNextLevel and the reload paths all
 * go through LoadLevelNetworked, which stores the level in the room, tells other clients by RPC
 * when this client is the Agent that owns the view, and starts the transfer one frame later. In
 * coop the Agent asks the MC for consent through an RPC pair, while restarts fade the screen
 * before StartReload picks a save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using CI.PersistentDictionary;
using Analytics;

using Object = UnityEngine.Object;
using EnumOptimization.Generics;
using ExitGames.Client.Photon;

[RequireComponent(typeof(PhotonView))]
public class LevelTransition : Photon.MonoBehaviour
{
    #region Variables
    public static LevelTransition instance;
   
    /// <summary>
    /// Set once RestartLevel begins, so further calls do nothing while the fade and reload run.
    /// </summary>
    bool isReloadingLevel;
    public delegate void AboutToLoadGameHandler();
    /// <summary>
    /// Raised by StartReload after the fade, before a save is chosen or a level is loaded.
    /// </summary>
    public event AboutToLoadGameHandler AboutToReloadGame;

    private GameLevels selectedLevel;
    #endregion 

	#region Properties

	public GameLevels SelectedLevel
	{
		set { this.selectedLevel = value; }
		get { return selectedLevel; }
	}

	#endregion Properties

    #region Unity methods
    void Awake()
    {
        instance = this;
    }
    #endregion 


 	/// <summary>
 	/// Always hands back a non-null dictionary: it is empty, with false returned, when the current
 	/// profile has no saved data.
 	/// </summary>
 	private static bool TryLoadGlobalDictionaryFromProfile(out Dictionary<string, object> dict)
 	{
 		dict = new Dictionary<string, object>();
		ProfileSaveData profileData;

		if (SaveManager.TryLoadProfileData(ProfileManager.CurrentProfile.Number, out profileData))
		{
			dict = StoryDictionaryBase.DeserializeStoryDictionary(profileData.globalStoryDictionary, 
				GlobalStoryDictionary.SavedGlobalStoryDict.globalDictionary.ToString()
			);
			return true;
		}

		return false;
 	}


	private readonly static string HIGH_PROFILE_BRANCH = "BRANCH_HIGH_PROFILE";
	/// <summary>
	/// Returns HotelSafehouse when mission 9 is done, or when mission 7 is done and the
	/// high-profile branch is set. Otherwise, or when no profile data loads, it returns KBEHQ. For
	/// example, mission 7 done without the branch flag still gives KBEHQ.
	/// </summary>
	public static GameLevels GetKBEVersion()
	{
		Dictionary<string, object> dict;
		if (TryLoadGlobalDictionaryFromProfile(out dict))
		{
			var missionSevenDone = GetMissionDoneString(GameLevels.Mission07_Paris);
			var missionNineDone = GetMissionDoneString(GameLevels.Mission09_KBEHQSub);

			if (
				(dict.ContainsKey(missionNineDone) && (bool) dict[missionNineDone]) ||
				(dict.ContainsKey(missionSevenDone) && ((bool) dict[missionSevenDone]) && 
					dict.ContainsKey(HIGH_PROFILE_BRANCH) && ((bool) dict[HIGH_PROFILE_BRANCH]))
			)
			{
				return GameLevels.HotelSafehouse;
			}
		}
		return GameLevels.KBEHQ;
	}

	/// <summary>
	/// True only when the profile loads and its dictionary holds the level's MissionNN_Done key set
	/// to true; an unsaved profile gives false.
	/// </summary>
	public static bool HasCompletedLevel(GameLevels level)
	{
		Dictionary<string, object> dict;
		if (TryLoadGlobalDictionaryFromProfile(out dict))
		{
			string missionDoneTry = GetMissionDoneString(level);

			if (dict.ContainsKey(missionDoneTry) && (bool) dict[missionDoneTry])
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Maps a finished level to the one that follows. Missions 0 to 3 and Spectrum return to KBEHQ.
	/// Paris goes to HotelSafehouse on the high-profile branch and to KBEHQ otherwise. KBEHQSub
	/// returns to KBEHQ until mission 7 is done, then to HotelSafehouse. Mission09_KBEHQ maps to
	/// itself, and any unlisted level logs an error and falls back to KBEHQ.
	/// </summary>
	private GameLevels GetNextStoryLevel(GameLevels level)
	{
		bool highProfileBranch = false;
		bool isSixPart2 = false;
		Dictionary<string, object> dict;
		if (TryLoadGlobalDictionaryFromProfile(out dict))
		{
			if (dict.ContainsKey(HIGH_PROFILE_BRANCH) && ((bool) dict[HIGH_PROFILE_BRANCH]))
			{
				highProfileBranch = true;
			}

			var missionSevenDone = GetMissionDoneString(GameLevels.Mission07_Paris);
			if (dict.ContainsKey(missionSevenDone) && ((bool) dict[missionSevenDone]))
			{
				isSixPart2 = true;
			}
		}


		if (
			(level == GameLevels.Mission00_Mexico)	||
			(level == GameLevels.Mission01_Christiansborg)	||
			(level == GameLevels.Mission02_London)	||
			(level == GameLevels.Mission03_VatkovMansion)	||
			(level == GameLevels.KBEHQSub && !isSixPart2) ||
			(level == GameLevels.Mission07_Paris && !highProfileBranch) ||
			(level == GameLevels.Mission05_Spectrum)
		)
		{
			return GameLevels.KBEHQ;	
		}
		else if (level == GameLevels.Mission01_ConstructionSite)
		{
			return GameLevels.Mission01_Slotsholmen;
		}
		else if (level == GameLevels.Mission01_Slotsholmen)
		{
			return GameLevels.Mission01_Christiansborg;
		}
		else if (level == GameLevels.Mission05_CeruleanOffices)
		{
			return GameLevels.Mission05_Spectrum;
		}
		else if (
			(level == GameLevels.Mission07_Paris && highProfileBranch) ||
			(level == GameLevels.KBEHQSub && isSixPart2) ||
			(level == GameLevels.Mission09_KBEHQSub)
		)
		{
			return GameLevels.HotelSafehouse;
		}
		else if (level == GameLevels.Mission09_KBEHQ)
		{
			return GameLevels.Mission09_KBEHQ;
		}
		else
		{
			Debug.LogError("Ugh, some went wrong in the mission transition");
			return GameLevels.KBEHQ; 
		}
	}

	/// <summary>
	/// Builds the dictionary key from the level's MissionNumber attribute, zero-padded below 10:
	/// mission 7 gives "Mission07_Done" and mission 12 gives "Mission12_Done". A level without the
	/// attribute logs an error and gets string.Empty.
	/// </summary>
	private static string GetMissionDoneString(GameLevels level)
	{
		var missionNumber = MiscUtils.GetAttributeOfType<MissionNumber>(level);
		if (missionNumber == null)
		{
			Debug.LogError("There is a level with unspecified level number?: " + level);
			return string.Empty;
		}

		var number = (missionNumber.Value < 10) ? "0" + missionNumber.Value.ToString() : missionNumber.Value.ToString();
		return "Mission" + number + "_Done";
	}


	// USED BY LEVEL TRANSITION (other HQ) ////

	public void AskLevelTransitionToMC()
	{
		Debug.LogError("AskLevelTransitionToMC");
		// Sent to every other client; only a receiver whose role is MC reacts, by opening its
		// transition dialog.
		this.photonView.RPC("AskLevelTransitionToMC_RPC", PhotonTargets.Others);
	}

	/// <summary>
	/// RPC target of AskLevelTransitionToMC; clients in the Agent role ignore it.
	/// </summary>
	[RPC]
	void AskLevelTransitionToMC_RPC()
	{
		Debug.LogError("AskLevelTransitionToMC");
		if (GameInfo.gameRole == GameRole.MC)
		{
			Debug.LogError("AskLevelTransitionToMC");
			LevelTransitionMCDialogController.instance.Activate();
		}
	}

	public void AnswerLevelTransitionToAgent(bool accept)
	{        
		Debug.LogError("AnswerLevelTransitionToAgent");
		// Carries the MC's choice to the other clients, where only the Agent acts on it.
		this.photonView.RPC("AnswerLevelTransitionToAgent_RPC", PhotonTargets.Others, accept);
	}
	
	[RPC]
	public void AnswerLevelTransitionToAgent_RPC(bool accept)
	{        
		Debug.LogError("AnswerLevelTransitionToAgent");
		// A refusal closes the Agent's popup. An acceptance loads through the object stored by the
		// popup's Activate, so the popup must still hold it, since Deactivate clears it.
		if (GameInfo.gameRole == GameRole.Agent)
		{
			if (!accept)
			{
				LevelTransitionAgentPopup.instance.Deactivate();
			}
			else
			{
				LevelTransitionAgentPopup.instance.ObjectRequestingTransition.TransitionNewCoopLevel();
			}
		}
	}

	//////////////////////////////////



	public void SelectNewLevel(string newLevelToLoad)
	{
		// Enum.Parse is case-sensitive here and throws ArgumentException when the name is not a
		// GameLevels member, leaving selectedLevel unchanged.
		this.selectedLevel = (GameLevels) Enum.Parse(typeof(GameLevels), newLevelToLoad);
	}

	/// <summary>
	/// Loads the lobby locally only, without the room save or RPC that LoadLevelNetworked performs.
	/// </summary>
	public static void LoadLobby()
	{
		Resources.UnloadUnusedAssets();

		Application.LoadLevel("Lobby"); 
	}

	public void LoadSelectedLevel()
	{	
		// Loads whatever SelectNewLevel or the SelectedLevel setter stored last.
		LoadLevelNetworked(this.selectedLevel);
	}
	
	public void LoadHq(bool isLoadingFromSave = true)
	{	
        // Resumes from the HQ save only when one exists for this profile; otherwise the HQ starts
        // fresh, as a new game.
        MissionFlowManager.LoadingType = isLoadingFromSave && SaveManager.DoesHqSaveExist(ProfileManager.CurrentProfile.Number)
			? SaveManager.GameLoading.Headquarters
			: SaveManager.GameLoading.NotLoading;
        
		// Which HQ scene loads depends on the story flags read by GetKBEVersion.
		LoadLevelNetworked(GetKBEVersion());		
	}

	/// <summary>
	/// Challenge maps always return to the HQ, resuming from its save when one exists; story levels
	/// follow GetNextStoryLevel.
	/// </summary>
	public void LoadNextLevel()
	{
		GameLevels currentLevel;
		GameInfo.TryGetCurrentLevel(out currentLevel);
		if (GameInfo.IsChallengeMap(currentLevel.ToString()))
		{
			LoadHq();
		}
		else
		{
			var newLevel = GetNextStoryLevel(currentLevel);
			LoadLevelNetworked(newLevel);
		}
	}

    /// <summary>
    /// Uses mission progress data when the save manager finds it, otherwise the mission start data,
    /// and sets LoadingType to match. An empty gameLevel in that data sends the player to the HQ
    /// instead.
    /// </summary>
    public void ReloadFromLastSave()
    {
		MissionSaveData missionSaveData;
		MissionFlowManager.LoadingType = SaveManager.instance.TryGetProgressOtherwiseStartData(ProfileManager.CurrentProfile.Number, out missionSaveData)
			? SaveManager.GameLoading.MissionProgressData
			: SaveManager.GameLoading.MissionStartData;

		if (!string.IsNullOrEmpty(missionSaveData.gameLevel))
		{
			LoadLevelNetworked((GameLevels) Enum.Parse(typeof(GameLevels), missionSaveData.gameLevel));
		}
		else
		{
			Debug.LogError("Critical: Issue while reading the save file have prevented reloading the level properly! Going back to KBE hq");
            ProdLog.Log("Critical: Issue while reading the save file have prevented reloading the level properly! Going back to KBE hq");
            LoadHq();
		}
    }
	
    /// <summary>
    /// Marks the load as starting from mission start data and reloads once the two-second fade to
    /// black ends, through ReloadFromStartSave.
    /// </summary>
    public void RestartLevelFromStart()
    {
		SetupGameForReloading();
        ShowRespawningMessage();

        if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent)
        {
            photonView.RPC("ShowRespawningMessage", PhotonTargets.Others);
        }

        MissionFlowManager.LoadingType = SaveManager.GameLoading.MissionStartData;

        CameraFade.StartAlphaFade(Color.black, false, 2, 0, ReloadFromStartSave);	
    }


	/// <summary>
	/// Locks input at once, then waits timeToReloadIn seconds before running RestartLevel.
	/// </summary>
	public void RestartIn(float timeToReloadIn)
	{
		SetupGameForReloading();
		StartCoroutine("RestartGameIn", timeToReloadIn);
	}

	IEnumerator RestartGameIn(float timeToReloadIn)
	{
		yield return new WaitForSeconds(timeToReloadIn);
		RestartLevel();
	}


    /// <summary>
    /// A solo MC is switched to Agent before the fade so that StartReload, which only acts for an
    /// Agent in coop or in single mode, goes on to reload.
    /// </summary>
    public void RestartLevel()
    {
		if (!isReloadingLevel)
		{
			SetupGameForReloading();

			isReloadingLevel = true;

			if (GameInfo.gameRole == GameRole.MC)
			{
				if (GameInfo.IsSingle() || GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop)
				{
					GameInfo.gameRole = GameRole.Agent;
				}
			}

			ShowRespawningMessage();

			if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.Agent)
			{
				photonView.RPC("ShowRespawningMessage", PhotonTargets.Others);
			}

			CameraFade.StartAlphaFade(Color.black, false, 2f, 0f, StartReload);
		}
    }

	/// <summary>
	/// Pauses the conversation, marks the game as not started and blocks the pause menu, so no
	/// input runs during the fade and load.
	/// </summary>
	private void SetupGameForReloading()
	{
		ConversationHandler.instance.PauseResumeConversation(true);
		MissionFlowManager.gameHasStarted = false;
		PlayerControls.instance.IsAllowedToOpenPauseMenu = false;
	}
	

	/// <summary>
	/// Same role switch as RestartLevel, so a lone player always loads as Agent. The room keeps the
	/// level name before anything loads.
	/// </summary>
	private void LoadLevelNetworked(GameLevels levelName)
    {
        if (GameInfo.gameRole == GameRole.MC)
        {
			if (GameInfo.IsSingle() || GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop)
			{
				GameInfo.gameRole = GameRole.Agent;
			}
        }

        var levelNameStr = levelName.ToString();
        LobbyNetworkLogic.SaveLevelInRoom(levelNameStr);
        
        LoadingScreenManager.LoadingBarValue(0.1f);

		// Only the Agent owning this view tells the others; they start their own transfer in
		// SendMCToNewLevel.
		if (GameInfo.IsMulti() && photonView.isMine && GameInfo.gameRole == GameRole.Agent)
		{
			photonView.RPC("SendMCToNewLevel", PhotonTargets.Others, new object[] {levelNameStr});
		}

		// Pumps the Photon connection so the RPC above goes out before loading begins.
		PhotonNetwork.networkingPeer.Service();
		StartCoroutine("StartLoadingCoroutine", levelNameStr);
    }

    /// <summary>
    /// Waits one frame, then destroys the master client's networked objects before the transfer
    /// sequence starts.
    /// </summary>
    IEnumerator StartLoadingCoroutine(string campaignLevelName)
    {
        yield return null;
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.masterClient);

		LoadAndInitializeLevel.StartMultiTransferSequence(campaignLevelName);
    }

    [RPC]
    void ShowRespawningMessage()
    {
        PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Negative, "Reloading Level...");
    }

    void ReloadFromStartSave()
    {
        // The loading screen appears on every client, but only the view's owner continues past the
        // check below.
        Object.Instantiate(Resources.Load("LoadingScreen/LoadingScreen", typeof(GameObject)));
        string levelName = string.Empty;

		if (!photonView.isMine)
		{
			return;
		}

		// Other clients reload their current scene locally through MCRestartLevel, while the owner
		// reloads through the networked path. The current scene name must parse as a GameLevels
		// member.
		photonView.RPC("MCRestartLevel", PhotonTargets.Others);

		levelName = Application.loadedLevelName;

        ProdLog.Log("Loading level: " + levelName);

		LoadLevelNetworked((GameLevels) Enum.Parse(typeof(GameLevels), levelName));

    }

    [RPC]
    void MCRestartLevel()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    string GetEditorSceneNameWoExtension()
    {
        return string.Empty;
    }



	/// <summary>
	/// Challenge maps and the HQ always restart from start data; every other level tries the last
	/// save first.
	/// </summary>
	private bool ShouldWeTryToLoadFromLastSave()
	{
		if (GameInfo.IsChallengeMap() || GameInfo.IsKBEHQ())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Fade callback. It raises AboutToReloadGame, then lets only the single player or the coop
	/// Agent choose the save and load, so the MC follows through RPCs.
	/// </summary>
	void StartReload()
	{
		MissionFlowManager.gameHasStarted = false;

		if (AboutToReloadGame != null)
		{
			AboutToReloadGame();
		}
		
        if ((GameInfo.gameMode == GameMode.MultiCoop && GameInfo.gameRole == GameRole.Agent) || GameInfo.gameMode == GameMode.Single)
        {
			if (ShouldWeTryToLoadFromLastSave())
			{
	            ReloadFromLastSave();
	        }
	        else
	        {
				MissionFlowManager.LoadingType = SaveManager.GameLoading.MissionStartData;
				ReloadFromStartSave();
			}
		}
	}



    [RPC]
    void SendMCToNewLevel(string newLevel)
    {
       // Receivers start the transfer directly, without the role switch or room save done by the
       // sender.
       LoadAndInitializeLevel.StartMultiTransferSequence(newLevel);
	}

    
    /// <summary>
    /// Builds a two-button popup. Mexico before its completion uses a start-or-checkpoint label;
    /// every other level uses the mission-or-HQ label. The raw level name is then replaced, if
    /// possible, by the CSV display name of the entry sharing its mission number.
    /// </summary>
    public static void CreateMissionOrHqPopup(string gamelevelStr, PopupController.FirstButtonHandler firstButtonPressedEvent, PopupController.SecondButtonHandler secondButtonPressedEvent)
    {
        string firstLabel = string.Empty;
        string secondLabel = LocalizationGUI.instance.Localized_Data["LAST_MISSION_CHECKPOINT"];

        string title = string.Empty;

        if (gamelevelStr == GameLevels.Mission00_Mexico.ToString() && !LevelTransition.HasCompletedLevel(GameLevels.Mission00_Mexico))		// no checkpoint for first mission
        {
            firstLabel = LocalizationGUI.instance.Localized_Data["MEXICO_CHECKPOINT_OR_START"];
            title = LocalizationGUI.instance.Localized_Data["LAST_MISSION_START"];
        }
        else
        {                        
            firstLabel = LocalizationGUI.instance.Localized_Data["MISSION_OR_HQ"];
            title = LocalizationGUI.instance.Localized_Data["HEADQUARTERS"];
        }
        try
        {
            var missionSelectionData = MissionSelectionLoadoutHandler.ParseMissionSelectionCSV();

            GameLevels levels;

            if (Enum<GameLevels>.TryParse(gamelevelStr, true, false, out levels))
            {
                MissionNumber missionNumber;
                if (GameInfoHelper.TryGameLevelsToLevelNumber(levels, out missionNumber))
                {
                    // Entries are matched by mission number, not by enum name, so any level with
                    // the same number supplies the display name.
                    var level = missionSelectionData.FirstOrDefault(lvl =>
                    {
                        MissionNumber missionNumber2;
                        if (GameInfoHelper.TryGameLevelsToLevelNumber(lvl.Key, out missionNumber2) && missionNumber.Value == missionNumber2.Value)
                        {
                            return true;
                        }
                        return false;
                    });

                    if (!string.IsNullOrEmpty(level.Value.Name))
                        gamelevelStr = level.Value.Name;
                }
            }
        }
        catch (Exception e)
        {
            // Any failure during the CSV lookup is logged and the raw level name is kept.
            Debug.LogError("Something went wrong in parsing the name from CSV while creating the HQ or mission popup: " + e);
        }

        // The name is upper-cased and wrapped in an NGUI colour tag before filling [MISSION_NAME].
        firstLabel = firstLabel.Replace("[MISSION_NAME]", "[68ace1]" + gamelevelStr.ToUpperInvariant() + "[-]");

        Popup.CreatePopup(PopupButton.Two, firstLabel, PopupBlock.Tinted, secondLabel, firstButtonPressedEvent, true, title, secondButtonPressedEvent, null);
    }

    public static void QuitGame()
    {
     	// Reports quitting with seconds since startup rounded to a whole number, plus the current
     	// day and hour, before leaving.
     	ClandestineAnalytics.SendOneShotEvent(AnalyticsEvent.GameQuit,
			Mathf.RoundToInt(Time.realtimeSinceStartup),
			ClandestineAnalytics.GetCurrentDay().ToString(),
			ClandestineAnalytics.GetCurrentHour().ToString()
		);

        if (GameInfo.IsMulti())
        {
            // In multiplayer the client disconnects from Photon and sets GameInfo.QuitGame before
            // the application quits.
            PhotonNetwork.Disconnect();
            GameInfo.QuitGame = true;
        }

        Application.Quit();
    }
}
