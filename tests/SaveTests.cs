/*
 * Tests saving and loading mission state. A solo run of the Russia level is built with two trigger
 * checkpoints, and the agent is walked through them. The tests then check which save files exist
 * on disk, what SaveManager loads back, and what the pause menu's load and abort buttons restore.
 * Each mission test calls Russia first, because that is where first and second are set. The last
 * test goes from the HQ into a challenge map and back, checking that global story variables
 * survive both transitions.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>I: saving and loading mission state, and the story dictionaries across missions.</summary>
public class SaveTests : LevelTest
{
	/// <summary>
	/// Kept as a field so the load tests can compare the agent's position after a reload with the
	/// first checkpoint's.
	/// </summary>
	static readonly Vector3 firstPoint = new Vector3(0f, 1f, 10f);
	/// <summary>
	/// Both checkpoints are assigned inside Russia's setup callback and stay null until Russia
	/// runs.
	/// </summary>
	CheckPoint first;
	CheckPoint second;

	/// <summary>
	/// A solo game of the last story level, with two checkpoints on the agent's way, the second
	/// turning the first off.
	/// </summary>
	void Russia()
	{
		Solo("Mission10_Russia", () =>
		{
			RussiaExterior();
			first = Checkpoint(firstPoint);
			// second gets first as its previous checkpoint, so reaching second deactivates first,
			// which the first test asserts.
			second = Checkpoint(new Vector3(0f, 1f, 20f), first);
		});
		// The start's save, a frame after the start.
		PlayerLoop.Run(2);
	}

	static CheckPoint Checkpoint(Vector3 position, params CheckPoint[] previous)
	{
		// The trigger box is 2 wide, 4 high and 2 deep around the position. The agent enters it
		// within a metre on x and z, so walking to (0.5, 0, 20) lands inside second at (0, 1, 20).
		var go = new GameObject("Checkpoint", typeof(BoxCollider), typeof(CheckPoint));
		go.tag = "Checkpoint";
		go.transform.position = position;
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
		go.GetComponent<CheckPoint>().previousCheckPoints = previous;
		Saved(go.GetComponent<CheckPoint>());
		return go.GetComponent<CheckPoint>();
	}

	static string SavePath(GamePaths.SaveType type)
	{
		// The path depends on the current profile's number, so these checks follow whichever
		// profile is active.
		return GamePaths.GetSaveFilepath(ProfileManager.CurrentProfile.Number, type);
	}

	/// <summary>The pause menu (Esc), one of its buttons, and yes on the popup that asks.</summary>
	static void PauseMenu(string button)
	{
		PlayerLoop.PressKey(KeyCode.Escape);
		// Two frames let the pause menu open before its button is looked up by name.
		PlayerLoop.Run(2);
		PlayerControls.instance.playerPauseMenu.transform.Find(button).SendMessage("OnClick");
		PlayerLoop.Run(1);
		// One frame after the click lets the confirmation popup appear; it is found by its tag,
		// and its OK button is clicked.
		GameObject.FindGameObjectWithTag("PopupWindow").GetComponent<PopupController>().buttonOK_Cancel.GetComponent<PopupButtons>().OK_Button.SendMessage("OnClick");
	}

	[Fact]
	public void J55_AgentReachesCheckpoint_MissionProgressIsSavedThere()
	{
		Russia();
		// After Russia's two frames only the start save exists, because no checkpoint has been
		// touched yet.
		Assert.True(File.Exists(SavePath(GamePaths.SaveType.MissionStart)));
		Assert.False(File.Exists(SavePath(GamePaths.SaveType.MissionProgress)));

		WalkTo(new Vector3(0.5f, 0f, 20f));
		MissionSaveData start;
		MissionSaveData progress;
		Assert.True(SaveManager.TryLoadMissionStartData(ProfileManager.CurrentProfile.Number, out start));
		Assert.True(SaveManager.TryLoadMissionProgressData(ProfileManager.CurrentProfile.Number, out progress));
		// The progress save holds the checkpoint's position rather than the agent's exact spot.
		// Its missionSession matches the start save's, which ties the two together.
		Assert.Equal(SaveSerialization.EncodeVec3(second.transform.position), progress.playerPos);
		Assert.Equal(start.missionSession, progress.missionSession);
		Assert.Equal("Mission10_Russia", progress.gameLevel);
		Assert.Same(second, CheckPointManager.instance.latestCheckPoint);
		Assert.False(first.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void J55_Checkpoint_SavesOnlyForTheAgentAndOnlyOnce()
	{
		Russia();
		string progress = SavePath(GamePaths.SaveType.MissionProgress);

		// The player switches to the hacker; the agent's body passes the checkpoint.
		PlayerLoop.PressKey(KeyCode.H);
		// Forty frames give the role switch time to finish before the role is checked.
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		WalkTo(first.transform.position);
		// Entering the checkpoint while the role is MC writes no progress file.
		Assert.False(File.Exists(progress));
		WalkTo(Vector3.zero);

		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(40);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		WalkTo(first.transform.position);
		Assert.True(File.Exists(progress));
		// Deleting the file and entering the checkpoint again shows that it does not save a second
		// time.
		File.Delete(progress);
		WalkTo(Vector3.zero);
		WalkTo(first.transform.position);
		Assert.False(File.Exists(progress));
		NoExceptions();
	}

	[Fact]
	public void J55_LoadFromCheckpoint_AgentIsBackThereWithTheMissionStory()
	{
		Russia();
		// MissionKills is 2 when the first checkpoint is saved and 3 afterwards, so reading 2
		// after the load proves the story came from that save.
		LocalStoryDictionary.instance.SetVariable("MissionKills", 2);
		WalkTo(new Vector3(0.5f, 0f, 10f));
		LocalStoryDictionary.instance.SetVariable("MissionKills", 3);
		WalkTo(new Vector3(0f, 0f, 30f));

		PauseMenu("LoadFromCheckpoint");
		// Right after the confirmation the level is reloading, so the game counts as not started.
		Assert.False(MissionFlowManager.gameHasStarted);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.Equal("Mission10_Russia", Application.loadedLevelName);
		// Only x and z are compared, so the agent's height may differ from the checkpoint's.
		Assert.Equal(new Vector2(firstPoint.x, firstPoint.z), new Vector2(Agent.transform.position.x, Agent.transform.position.z));
		Assert.Equal(2, LocalStoryDictionary.instance.GetInt("MissionKills"));
		Assert.True(LoadingScreenManager.instance == null);
		Assert.DoesNotContain("leftover IO", errors.ToString());
		NoExceptions();
	}

	[Fact]
	public void J55_LoadFromStart_RunsTheLevelAgainFromItsStart()
	{
		Russia();
		LocalStoryDictionary.instance.SetVariable("MissionKills", 2);
		WalkTo(new Vector3(0.5f, 0f, 10f));
		Assert.True(File.Exists(SavePath(GamePaths.SaveType.MissionProgress)));

		PauseMenu("LoadFromStart");
		// Loading from the start removes the progress save at once, before the level finishes
		// loading.
		Assert.False(File.Exists(SavePath(GamePaths.SaveType.MissionProgress)));
		Assert.False(MissionFlowManager.gameHasStarted);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.True(LoadingScreenManager.instance == null);
		Assert.Equal("Mission10_Russia", Application.loadedLevelName);
		Assert.NotEqual(firstPoint, Agent.transform.position);
		// The start save was made before MissionKills was set, so after the restart it reads 0.
		Assert.Equal(0, LocalStoryDictionary.instance.GetInt("MissionKills"));
		Assert.Equal(Objective.Status.Active, MissionObjectiveManager.instance.GetObjectiveByID("InfiltrateEchoHotel").status);
		NoExceptions();
	}

	[Fact]
	public void J55_MissionStartedAgain_OlderCheckpointIsNotLoaded()
	{
		Russia();
		WalkTo(new Vector3(0f, 0f, 10f));
		MissionSaveData data;
		Assert.True(SaveManager.instance.TryGetProgressOtherwiseStartData(ProfileManager.CurrentProfile.Number, out data));
		// The progress save wins over the start save and holds first's position.
		Assert.Equal(SaveSerialization.EncodeVec3(first.transform.position), data.playerPos);

		// The mission is started anew: a new start save, the checkpoint's save left over.
		LevelTransition.instance.SelectNewLevel("Mission10_Russia");
		LevelTransition.instance.LoadSelectedLevel();
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		PlayerLoop.Run(2);
		Assert.True(File.Exists(SavePath(GamePaths.SaveType.MissionProgress)));
		// The progress file is still on disk, yet the call returns false because its session
		// differs from the new start save's; data holds that start save instead.
		Assert.False(SaveManager.instance.TryGetProgressOtherwiseStartData(ProfileManager.CurrentProfile.Number, out data));
		Assert.Equal(SaveManager.instance.missionStartSaveData.missionSession, data.missionSession);

		PauseMenu("LoadFromCheckpoint");
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		// The load therefore uses the new start, and the agent is not placed back at the first
		// checkpoint.
		Assert.NotEqual(firstPoint, Agent.transform.position);
		NoExceptions();
	}

	[Fact]
	public void J56_GlobalStoryVariables_ComeBackFromTheProfileInTheNextMission()
	{
		// In the HQ: the third bugged phone marks it bugged; the story as the earlier missions left it.
		MissionSetupTests.InHq();
		MissionSetupTests.BugThePhones();
		GlobalStoryDictionary.instance.SetVariable("Mission05_Done", true);
		GlobalStoryDictionary.instance.SetVariable("PlayerKills", 3);
		GlobalStoryDictionary.instance.SetVariable("Ending", "Loyal");

		// A challenge map chosen from the HQ's list and started from the loadout.
		Content("CM_Corporate", Floor);
		WalkTo(MissionSetupTests.selectionPoint);
		MissionSetupTests.Click("CM_Corporate");
		MissionSetupTests.Click("LoadoutButton");
		MissionSetupTests.Click("StartMissionButton");
		PlayerLoop.Run(2);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		Assert.Equal("CM_Corporate", Application.loadedLevelName);
		// BuggedHQ was set by bugging the phones in the HQ, and it is still there after the level
		// change.
		Assert.True(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
		Assert.Equal(3, GlobalStoryDictionary.instance.GetInt("PlayerKills"));
		Assert.Equal("Loyal", GlobalStoryDictionary.instance.GetString("Ending"));
		// Mission05_Done was set, so Mission05 counts as completed; Mission07, whose flag was
		// never set, does not.
		Assert.True(LevelTransition.HasCompletedLevel(GameLevels.Mission05_CeruleanOffices));
		Assert.False(LevelTransition.HasCompletedLevel(GameLevels.Mission07_Paris));

		// Back in the HQ, through Abort in the pause menu.
		PauseMenu("Abort");
		// The wait ends only when the HQ is loaded and loading has returned to NotLoading; thirty
		// more frames then let the HQ start.
		RunUntil(() => Application.loadedLevelName == "KBEHQ" && MissionFlowManager.LoadingType == SaveManager.GameLoading.NotLoading);
		PlayerLoop.Run(30);
		Assert.True(MissionFlowManager.gameHasStarted);
		Assert.True(GlobalStoryDictionary.instance.GetBool("BuggedHQ"));
	}
}
