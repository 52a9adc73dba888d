using System.IO;
using UnityEngine;
using Xunit;

/// <summary>I: saving and loading mission state, and the story dictionaries across missions.</summary>
public class SaveTests : GameTest, System.IDisposable
{
	void System.IDisposable.Dispose()
	{
		MissionFlowManager.gameHasStarted = false;
		MissionFlowManager.LoadingType = SaveManager.GameLoading.NotLoading;
		Dispose();
	}

	/// <summary>
	/// The save side of a running mission: its managers, the story dictionaries and the agent.
	/// </summary>
	static GameObject Mission(SaveManager.GameLoading loading = SaveManager.GameLoading.NotLoading)
	{
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
		MissionFlowManager.gameHasStarted = true;
		MissionFlowManager.LoadingType = loading;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);

		Active("InfoLevel", typeof(InfoLevel)).GetComponent<InfoLevel>().enabled = false;
		LocalizationObject().SetActive(true);
		Active("PlayerMessageManager", typeof(PlayerMessageManager));
		Active("SaveManager", typeof(PhotonView), typeof(SaveManager));
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		Active("CheckPoints", typeof(CheckPointManager));

		Active("AgentCamera").tag = "AgentCamera";
		GameObject agent = Inactive("Agent", typeof(PhotonView), typeof(CharacterController), typeof(AgentInit), typeof(PlayerHealth), typeof(AgentLocomotionController), typeof(PlayerSaveLoadData));
		agent.tag = "Player";
		// Its input and animation scripts stay still: they run only for the view's owner.
		agent.GetComponent<PhotonView>().ownerId = 99;
		agent.SetActive(true);
		return agent;
	}

	/// <summary>The player's new profile, made as J2 makes it.</summary>
	static void NewProfile()
	{
		ProfileManager.CreateNewCurrentProfile("Tester");
		SaveManager.SaveNewProfileData();
	}

	static CheckPoint Checkpoint(Vector3 position, params CheckPoint[] previous)
	{
		GameObject go = Inactive("Checkpoint", typeof(BoxCollider), typeof(CheckPoint));
		go.tag = "Checkpoint";
		go.transform.position = position;
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		go.GetComponent<CheckPoint>().previousCheckPoints = previous;
		go.SetActive(true);
		return go.GetComponent<CheckPoint>();
	}

	static string SavePath(GamePaths.SaveType type)
	{
		return GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, type);
	}

	[Fact]
	public void J55_AgentReachesCheckpoint_MissionProgressIsSavedThere()
	{
		NewProfile();
		GameObject agent = Mission();
		CheckPoint first = Checkpoint(new Vector3(0f, 0f, 10f));
		CheckPoint second = Checkpoint(new Vector3(0f, 0f, 20f), first);
		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(2);
		Assert.True(File.Exists(SavePath(GamePaths.SaveType.MissionStart)));
		Assert.False(File.Exists(SavePath(GamePaths.SaveType.MissionProgress)));

		agent.transform.position = new Vector3(0.5f, 0f, 20f);
		PlayerLoop.Run(2);

		MissionSaveData start;
		MissionSaveData progress;
		Assert.True(SaveManager.TryLoadMissionStartData(ProfileManager.CurrentProfile.Number, out start));
		Assert.True(SaveManager.TryLoadMissionProgressData(ProfileManager.CurrentProfile.Number, out progress));
		Assert.Equal(SaveSerialization.EncodeVec3(second.transform.position), progress.playerPos);
		Assert.Equal(start.missionSession, progress.missionSession);
		Assert.Same(second, CheckPointManager.instance.latestCheckPoint);
		Assert.False(first.gameObject.activeSelf);
	}

	[Fact]
	public void J55_Checkpoint_SavesOnlyForTheAgentAndOnlyOnce()
	{
		NewProfile();
		GameObject agent = Mission();
		CheckPoint checkpoint = Checkpoint(new Vector3(0f, 0f, 10f));
		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(2);
		string progress = SavePath(GamePaths.SaveType.MissionProgress);

		GameInfo.gameRole = GameRole.MC;
		agent.transform.position = checkpoint.transform.position;
		PlayerLoop.Run(2);
		Assert.False(File.Exists(progress));
		agent.transform.position = Vector3.zero;
		PlayerLoop.Run(2);

		GameInfo.gameRole = GameRole.Agent;
		agent.transform.position = checkpoint.transform.position;
		PlayerLoop.Run(2);
		Assert.True(File.Exists(progress));
		File.Delete(progress);
		agent.transform.position = Vector3.zero;
		PlayerLoop.Run(2);
		agent.transform.position = checkpoint.transform.position;
		PlayerLoop.Run(2);
		Assert.False(File.Exists(progress));
	}

	[Fact]
	public void J55_RestartFromCheckpoint_AgentIsBackThereWithTheMissionStory()
	{
		NewProfile();
		GameObject agent = Mission();
		Checkpoint(new Vector3(0f, 0f, 10f));
		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(2);
		LocalStoryDictionary.instance.SetVariable("Dead_WenZhi", true);
		LocalStoryDictionary.instance.SetVariable("MissionKills", 2);
		agent.transform.position = new Vector3(0.5f, 0f, 10f);
		PlayerLoop.Run(2);

		PlayerLoop.Reset();
		agent = Mission(SaveManager.GameLoading.MissionProgressData);
		SaveManager.instance.LoadPlayer();
		SaveManager.instance.LoadLocalDictionary();
		Assert.Equal(new Vector3(0f, 0f, 10f), agent.transform.position);
		Assert.True(LocalStoryDictionary.instance.GetBool("Dead_WenZhi"));
		Assert.Equal(2, LocalStoryDictionary.instance.GetInt("MissionKills"));
	}

	[Fact]
	public void J55_MissionStartedAgain_OlderCheckpointIsNotLoaded()
	{
		NewProfile();
		GameObject agent = Mission();
		Checkpoint(new Vector3(0f, 0f, 10f));
		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(2);
		agent.transform.position = new Vector3(0f, 0f, 10f);
		PlayerLoop.Run(2);
		MissionSaveData data;
		Assert.True(SaveManager.instance.TryGetProgressOtherwiseStartData(ProfileManager.CurrentProfile.Number, out data));
		Assert.Equal(SaveSerialization.EncodeVec3(new Vector3(0f, 0f, 10f)), data.playerPos);

		SaveManager.instance.SaveMissionStartData();
		PlayerLoop.Run(2);
		Assert.False(SaveManager.instance.TryGetProgressOtherwiseStartData(ProfileManager.CurrentProfile.Number, out data));
		Assert.Equal(SaveManager.instance.missionStartSaveData.missionSession, data.missionSession);
	}

	[Fact]
	public void J56_GlobalStoryVariables_ComeBackFromTheProfileInTheNextMission()
	{
		NewProfile();
		Mission();
		GlobalStoryDictionary.instance.SetVariable("Mission05_Done", true);
		GlobalStoryDictionary.instance.SetVariable("PlayerKills", 3);
		GlobalStoryDictionary.instance.SetVariable("Ending", "Loyal");
		SaveManager.instance.SaveProfileData();

		PlayerLoop.Reset();
		Mission();
		Assert.False(GlobalStoryDictionary.instance.HasKey("Mission05_Done"));
		SaveManager.instance.LoadGlobalDictionary();
		Assert.True(GlobalStoryDictionary.instance.GetBool("Mission05_Done"));
		Assert.Equal(3, GlobalStoryDictionary.instance.GetInt("PlayerKills"));
		Assert.Equal("Loyal", GlobalStoryDictionary.instance.GetString("Ending"));
		Assert.True(LevelTransition.HasCompletedLevel(GameLevels.Mission05_CeruleanOffices));
		Assert.False(LevelTransition.HasCompletedLevel(GameLevels.Mission07_Paris));
	}
}
