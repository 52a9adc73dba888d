using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Analytics;
using Audio.Music;
using UnityEngine;
using Xunit;

/// <summary>J: music, ambience and effects on their buses (J57); K: achievements (J58) and analytics (J59).</summary>
public class AudioAndStatsTests : RussiaTest
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter stdout = Console.Out;

	public AudioAndStatsTests()
	{
		Console.SetOut(log);
		NewAnalyticsSession();
	}

	protected override void Cleanup()
	{
		Console.SetOut(stdout);
		NewAnalyticsSession();
	}

	/// <summary>Sets an inspector field, private ones included.</summary>
	internal static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>A cue of one clip, as the sound designers make them.</summary>
	static SECTR_AudioCue Cue(string clip)
	{
		var cue = ScriptableObject.CreateInstance<SECTR_AudioCue>();
		cue.AudioClips.Add(new SECTR_AudioCue.ClipData(Resources.Load<AudioClip>(clip)));
		return cue;
	}

	/// <summary>
	/// Analytics keeps its scene list and values for the whole run of the game: a test that fills
	/// them empties them, so the next test starts a new run.
	/// </summary>
	internal static void NewAnalyticsSession()
	{
		const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
		((List<string>)typeof(AnalyticsMB).GetField("scenes", statics).GetValue(null)).Clear();
		((Dictionary<AnalyticsParameter, object>)typeof(LAAnalytics).GetField("_values", statics).GetValue(null)).Clear();
	}

	// ---- J57: audio ----

	[Fact]
	public void J57_MainMenu_PlaysMusicAndButtonSoundOnTheirBusesAtTheSettingsVolumes()
	{
		File.WriteAllText(GamePaths.GetCreateSettingsFilePath(), "[Audio]\nMasterVolume=0.8\nMusicVolume=0.5\nEffectsVolume=0.25\n");
		Load("Lobby");
		PlayerLoop.Run(2);
		// The early-access notice gives way to the menu.
		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");

		MusicTrack menuTrack = MusicController.Instance.CurrentMusicTrack;
		AudioSource musicSource = menuTrack.AudioPlaybackSource;
		Assert.True(musicSource.isPlaying);
		Assert.Equal("MainMenu", musicSource.clip.name);
		Assert.Same(AudioBusManager.GetIngameMusicBus(), menuTrack.Parent);
		Assert.Equal(0.8f * 0.5f, musicSource.volume, 3);

		// A menu button, with its sounds.
		GameObject.Find("menu_LobbyHUD").transform.Find("SoloButton").SendMessage("OnPress", true);
		LA_AudioSource click = UnityEngine.Object.FindObjectsOfType<LA_AudioSource>().Single(source => source.CurrentClip != null && source.CurrentClip.name == "Select");
		Assert.True(click.AudioPlaybackSource.isPlaying);
		Assert.Same(AudioBusManager.GetSFXBus(), click.Parent);
		Assert.Equal(0.8f * 0.25f, click.AudioPlaybackSource.volume, 3);
		NoExceptions();
	}

	/// <summary>The audio zone where the agent comes in: a 10 m trigger on the layer zones are looked up on.</summary>
	static AudioZone Courtyard()
	{
		AudioZone zone = new GameObject("Courtyard", typeof(BoxCollider), typeof(AudioZone)).GetComponent<AudioZone>();
		zone.GetComponent<BoxCollider>().isTrigger = true;
		zone.GetComponent<BoxCollider>().size = new Vector3(10f, 4f, 10f);
		zone.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		return zone;
	}

	[Fact]
	public void J57_WalkIntoAudioZone_PlaysItsAmbienceLoop_HeardOnceTheLoadingScreenIsGone()
	{
		SECTR_AudioCue rain = Cue("Audio/Ambience/Rain");
		AudioZone zone = null;
		LA_AudioSource loop = null;
		bool heardWhileLoading = true;
		// The loop the zone plays, as the loading screen goes away.
		Action<LoadingScreenManager> loaded = screen =>
		{
			loop = AudioManager.GetAudioSourceForAudioCue(rain);
			heardWhileLoading = loop.AudioPlaybackSource.isPlaying;
		};
		LoadingScreenManager.OnLoadingScreenDestroyed += loaded;
		try
		{
			Russia(() =>
			{
				// The courtyard where the agent comes in rains.
				zone = Courtyard();
				zone.ambienceLoop = rain;
				zone.ambienceLoopVolume = 0.5f;
			});
		}
		finally
		{
			LoadingScreenManager.OnLoadingScreenDestroyed -= loaded;
		}
		Assert.False(heardWhileLoading);
		Assert.Same(loop, AudioManager.GetAudioSourceForAudioCue(rain));
		Assert.True(loop.IsPlaying);
		Assert.Equal("Rain", loop.CurrentClip.name);
		Assert.Same(zone, loop.Parent);
		Assert.Same(AudioBusManager.GetLevelBus(), zone.Parent);
		Assert.Same(AudioBusManager.GetAgentLevelBus(), AudioBusManager.GetLevelBus().Parent);
		Assert.True(loop.AudioPlaybackSource.isPlaying);
		// Its own volume, under the effects setting (0.7 by default) as its fader.
		Assert.Equal(0.5f * 0.7f, loop.AudioPlaybackSource.volume, 3);

		// Out of the zone the loop fades out and goes back to the pool; back in, it plays again.
		MoveTo(new Vector3(30f, 0f, 0f), 30);
		Assert.False(loop.IsPlaying);
		MoveTo(Vector3.zero, 2);
		LA_AudioSource again = AudioManager.GetAudioSourceForAudioCue(rain);
		Assert.True(again.AudioPlaybackSource.isPlaying);
		Assert.Same(zone, again.Parent);
		NoExceptions();
	}

	[Fact]
	public void J57_PeriodicLevelSound_PlaysItsOneShotWhenItFires()
	{
		LevelSound sound = null, wind = null;
		Russia(() =>
		{
			Courtyard();
			// A wind loop that always plays; neither trigger's levelSound field is set, as when RequireComponent adds the LevelSound.
			wind = new GameObject("Wind", typeof(LevelSoundPlayAlways)).GetComponent<LevelSound>();
			wind.audioCue = Cue("Audio/Ambience/Rain");
			wind.loops = true;
			// A bird call in the courtyard, every minute from the start.
			var periodically = new GameObject("Bird", typeof(LevelSoundPlayPeriodically)).GetComponent<LevelSoundPlayPeriodically>();
			sound = periodically.GetComponent<LevelSound>();
			sound.audioCue = Cue("Audio/Ambience/Rain");
			periodically.triggerFirstImmediately = true;
			periodically.triggerInterval = new Vector2(60f, 60f);
		});
		// The trigger fired as the level started; the call (a blank clip here) has played through,
		// and a one-shot that has played deactivates itself until the trigger fires again.
		PlayerLoop.Run(5);
		Assert.False(sound.isActivated);
		Assert.Null(sound.PlayingAudioSource);
		Assert.True(wind.isActivated);
		NoExceptions();
	}

	[Fact]
	public void J57_Hacker_HearsTheLevelThroughTheFilteredChain_TheAgentAgainPlain()
	{
		Russia();
		LA_AudioBus level = AudioBusManager.GetLevelBus();
		Assert.Same(AudioBusManager.GetAgentLevelBus(), level.Parent);

		// The solo agent switches to the hacker's map, through a fade.
		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(60);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		Assert.Same(AudioBusManager.GetMCLevelBus(), level.Parent);
		Assert.Equal(0.5f, level.AudibleVolume, 3);
		Assert.Equal(7000f, level.AudibleLowpassCutoff, 1);
		Assert.Equal(1500f, level.AudibleHighpassCutoff, 1);
		Assert.Equal(0f, AudioBusManager.GetAgentSFXBus().Volume);

		// And back to the agent.
		PlayerLoop.PressKey(KeyCode.H);
		PlayerLoop.Run(60);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.Same(AudioBusManager.GetAgentLevelBus(), level.Parent);
		Assert.Equal(1f, level.AudibleVolume, 3);
		Assert.Equal(22000f, level.AudibleLowpassCutoff, 1);
		Assert.Equal(0f, AudioBusManager.GetMCSFXBus().Volume);
		NoExceptions();
	}

	MusicTrack calm;
	MusicTrack alarm;

	/// <summary>
	/// The level's music: on the scene's music controller, two tracks (calm and alarm, each
	/// switched to with an interrupt), a track controller for each, calm to begin with.
	/// </summary>
	void LevelMusic()
	{
		GameObject music = GameObject.Find("MusicController");
		calm = Track(music, 0, "Audio/Music/Calm");
		alarm = Track(music, 1, "Audio/Music/Alarm");
		SimpleMTC calmController = SimpleController(music, "Calm", 0);
		MusicController controller = music.GetComponent<MusicController>();
		Set(controller, "_musicTracks", new[] { calm, alarm });
		Set(controller, "_musicTrackControllers", new MusicTrackController[] { calmController, SimpleController(music, "Alarm", 1) });
		Set(controller, "_currentMTC", calmController);
		Set(controller, "_resolveOnStart", true);
	}

	static MusicTrack Track(GameObject music, int id, string clip)
	{
		MusicTrack track = Program.Child<MusicTrack>(music, clip, typeof(MusicTransitionInterrupt));
		Set(track, "_audioCue", Cue(clip));
		Set(track, "_id", id);
		Set(track, "_musicController", music.GetComponent<MusicController>());
		return track;
	}

	static SimpleMTC SimpleController(GameObject music, string id, int track)
	{
		SimpleMTC mtc = music.AddComponent<SimpleMTC>();
		Set(mtc, "_id", id);
		Set(mtc, "_musicTrackID", track);
		return mtc;
	}

	[Fact]
	public void J57_MusicController_SwitchesTracksThroughTheirTransition_ResumesTheSavedControllerAfterAReload()
	{
		Russia(LevelMusic);
		MusicController controller = MusicController.Instance;
		Assert.True(calm.IsPlaying);
		Assert.Same(calm, controller.CurrentMusicTrack);

		// The level's alarm music.
		controller.CurrentMTCID = "Alarm";
		PlayerLoop.Run(1);
		Assert.True(alarm.IsPlaying);
		Assert.False(calm.IsPlaying);
		Assert.Same(alarm, controller.CurrentMusicTrack);
		Assert.Equal("Alarm", LocalStoryDictionary.instance.GetString("MusicController_CurrentMTCID"));

		// A checkpoint saves the mission's progress; the pause menu's Load from checkpoint loads it.
		SaveManager.instance.SaveMissionData(false);
		LevelTransition.instance.RestartLevel();
		MusicTrack before = alarm;
		RunUntil(() => alarm != before, 600);
		RunUntil(() => MissionFlowManager.gameHasStarted);
		controller = MusicController.Instance;
		Assert.True(alarm.IsPlaying);
		Assert.False(calm.IsPlaying);
		Assert.Same(alarm, controller.CurrentMusicTrack);

		// No controller of that name: the music fades out and the save says so.
		controller.CurrentMTCID = "Silence";
		Assert.Equal("None", LocalStoryDictionary.instance.GetString("MusicController_CurrentMTCID"));
		PlayerLoop.Run(30);
		Assert.True(alarm.IsPlaying);
		PlayerLoop.Run(45);
		Assert.False(alarm.IsPlaying);
		Assert.Null(controller.CurrentMusicTrack);
		NoExceptions();
	}

	// ---- J58: achievements ----

	[Fact]
	public void J58_UnlockAchievementWithoutSteam_KeepsItInThePlayerPrefsMirror()
	{
		Load("Lobby");
		PlayerLoop.Run(1);
		GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.Viking);
		Assert.Equal("true", PlayerPrefs.GetString("Viking"));
		Assert.Contains("Steam not initialized", log.ToString());
		Assert.Contains("Unlocking achievement: Viking", log.ToString());
		NoExceptions();
	}

	[Fact]
	public void J58_ZeroFootprintUnlockFromTheServer_RecordsTheMissionInTheHackersProfile()
	{
		CoopHackerRussia();
		// The host's RPC when the mission ends without a footprint.
		GameAchievements.instance.SendMessage("UnlockAchievementRPC", (int)SteamStatsAndAchievements.Achievement.ZeroFootprint);
		Assert.Equal("true", PlayerPrefs.GetString("ZeroFootprint"));
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("NoFootprint"));
		ProfileSaveData saved;
		Assert.True(SaveManager.TryLoadProfileData(ProfileManager.CurrentProfile.Number, out saved));
		Assert.Contains("NoFootprint", saved.globalStoryDictionary);
		NoExceptions();
	}

	[Fact]
	public void J58_HackerAnonymousCheck_UnlocksOnlyOnceEveryStoryMissionWasAnonymous()
	{
		CoopHackerRussia();
		GlobalStoryDictionary.instance.SetVariable("PlayerStyle_Anonymous", "Missions:0,1,2,3,5,7,9");
		// The host's RPC at the end of a mission.
		GameAchievements.instance.SendMessage("CheckAnonymousHackerAchievementRPC");
		Assert.False(PlayerPrefs.HasKey("Anonymous"));

		GlobalStoryDictionary.instance.SetVariable("PlayerStyle_Anonymous", "Missions:10,9,7,5,3,2,1,0");
		GameAchievements.instance.SendMessage("CheckAnonymousHackerAchievementRPC");
		Assert.Equal("true", PlayerPrefs.GetString("Anonymous"));
		NoExceptions();
	}

	// ---- J59: analytics ----

	[Fact]
	public void J59_StartTheGameThenQuitInAMission_LogsGameStartAndTheLevelsQuitEvent()
	{
		Russia();
		Assert.Contains("LAAnalytics: sent GameStart {GameVersion=v1061}", log.ToString());
		LevelTransition.QuitGame();
		Assert.Matches(@"LAAnalytics: sent Mission10_Russia_GameQuit \{PlayTime=\d+, DayOfTheWeek=\w+day, HourOfTheDay=h\d\d\}", log.ToString());
		Assert.True(PlayerLoop.quitRequested);
		Assert.Single(log.ToString().Split('\n'), line => line.Contains("sent GameStart"));
		NoExceptions();
	}

	[Fact]
	public void J59_BackInAnEarlierLevel_ItsEventsCarryThatLevelsName()
	{
		Russia();
		// The mission's exit to headquarters, then back into the mission.
		LoadAndInitializeLevel.StartMultiTransferSequence("KBEHQ");
		RunUntil(() => Application.loadedLevelName == "KBEHQ", 60);
		LoadAndInitializeLevel.StartMultiTransferSequence("Mission10_Russia");
		RunUntil(() => Application.loadedLevelName == "Mission10_Russia", 60);
		LoadAndInitializeLevel.StartMultiTransferSequence("KBEHQ");
		RunUntil(() => Application.loadedLevelName == "KBEHQ", 60);
		LevelTransition.QuitGame();
		Assert.Contains("LAAnalytics: sent KBEHQ_GameQuit {", log.ToString());
	}
}

/// <summary>K in a running mission: the analytics sent at its end (J59) and the play styles and difficulty kept for rewards (J60).</summary>
public class MissionStatsTests : RussiaTest
{
	readonly TextWriter stdout = Console.Out;
	readonly StringWriter log = new StringWriter();

	public MissionStatsTests()
	{
		Console.SetOut(log);
		AudioAndStatsTests.NewAnalyticsSession();
	}

	protected override void Cleanup()
	{
		Console.SetOut(stdout);
		AudioAndStatsTests.NewAnalyticsSession();
	}

	/// <summary>The exterior level as a story mission, as the mission selection carries it into the level.</summary>
	void StoryMission()
	{
		Russia();
		InfoLevel.instance.SetMissionType(Objective.MissionType.Story);
	}

	[Fact]
	public void J59_CompleteMission_SendsTheGatheredCountsOnceWithTheMissionSummary()
	{
		StoryMission();
		// Two takedowns, one of them lethal.
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.Takedowns);
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.Takedowns);
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsLethal);

		MissionObjectiveManager.instance.RunMissionCompleted();
		string sent = log.ToString();
		Assert.Contains("LAAnalytics: sent Mission10_Russia_Takedowns {Takedowns=2, TakedownsLethal=1, TakedownsCorner=0, TakedownsArmed=0}", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_HackerSpySwitch {SwitchCount=0, HackerTime=", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_AlarmCancelled {AlarmCancelledCount=0}", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_SceneCompleted {PlayerMode=Single, GameMode=Story, SceneName=Mission10_Russia}", sent);
		Assert.Matches(@"LAAnalytics: sent Mission10_Russia_MissionCompleted \{Footprint=0, PlayerMode=Single, GameMode=Story, MissionTime=\d+, SecondaryObjectivePercentage=pc_0, SecondaryObjectiveCount=0, IntelObtainedPercentage=pc_0\}", sent);
		Assert.Single(sent.Split('\n'), line => line.Contains("sent Mission10_Russia_MissionCompleted"));

		// The next scene's counts start over.
		ClandestineAnalytics.SendEndSceneEvents();
		Assert.EndsWith("LAAnalytics: sent Mission10_Russia_Takedowns {Takedowns=0, TakedownsLethal=0, TakedownsCorner=0, TakedownsArmed=0}", log.ToString().Split('\n').Last(line => line.Contains("_Takedowns")).TrimEnd());
		NoExceptions();
	}

	[Fact]
	public void J59_EndSceneInCoopAsTheHacker_SendsOnlyTheHackersEvents()
	{
		CoopHackerRussia();
		InfoLevel.instance.SendMessage("SetMissionTypeMC", "Story");
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.AlarmCancelledCount);
		ClandestineAnalytics.SendEndSceneEvents();
		string sent = log.ToString();
		Assert.Contains("LAAnalytics: sent Mission10_Russia_AlarmCancelled {AlarmCancelledCount=1}", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_SceneCompleted {PlayerMode=CoopHacker, GameMode=Story, SceneName=Mission10_Russia}", sent);
		Assert.DoesNotContain("_Takedowns", sent);
		Assert.DoesNotContain("_HackerSpySwitch", sent);
		NoExceptions();
	}

	[Fact]
	public void J60_FinishMissionAfterBeingSpottedAndAKill_RecordsOnlyTheStylesKept()
	{
		GameObject guard = null;
		Russia(() =>
		{
			guard = new GameObject("Guard", typeof(PhotonView), typeof(AIKnowledge), typeof(AIConversationInfo), typeof(MissionCtrlElements));
			guard.GetComponent<AIKnowledge>().enabled = false;
			guard.GetComponent<MissionCtrlElements>().missionCtrlTagMarker = Program.Child<Transform>(guard, "TagMarker").gameObject;
		});
		GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>().FireAIFullAwarenessEvent(guard);
		FootprintManager.instance.AiDead(guard, IncapacitationType.ShotDead);

		List<PlayStyle> styles = MissionObjectiveManager.instance.PlayStyleTracker.EvaluateAndSaveStyles();
		Assert.Equal(new[] { PlayStyle.Anonymous, PlayStyle.Blitz, PlayStyle.MacGyver }, styles);
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_MacGyver"));
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_Anonymous"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("PlayerStyle_Ghost"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("PlayerStyle_Pacifist"));
		ProfileSaveData saved;
		Assert.True(SaveManager.TryLoadProfileData(ProfileManager.CurrentProfile.Number, out saved));
		Assert.Contains("PlayerStyle_MacGyver", saved.globalStoryDictionary);
		Assert.True(MissionObjectiveManager.instance.PlayStyleTracker.HasFinishedStyle(GameLevels.Mission10_Russia, PlayStyle.Blitz));

		// The evaluation screen then hands out the rewards of the styles kept.
		MissionEvaluationResults.CheckPlayStyleAchievements();
		Assert.Equal("true", PlayerPrefs.GetString("WellDoItLive"));
		Assert.False(PlayerPrefs.HasKey("Ghost"));
		NoExceptions();
	}

	[Fact]
	public void J60_CoopEvaluation_TheAgentKeepsOnlyTheStylesOfItsRole()
	{
		CoopRussia();
		List<PlayStyle> styles = MissionObjectiveManager.instance.PlayStyleTracker.EvaluateAndSaveStyles();
		Assert.Contains(PlayStyle.Anonymous, styles);
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_Ghost"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("PlayerStyle_Anonymous"));
		NoExceptions();
	}

	[Fact]
	public void J60_CoopEvaluation_TheHackerKeepsOnlyTheStylesOfItsRole()
	{
		CoopHackerRussia();
		// The styles the host's evaluation achieved, as its results reach the hacker's game.
		PlayStyleTracker.SaveRelevantAchievedStyles(new List<PlayStyle> { PlayStyle.Anonymous, PlayStyle.Ghost });
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_Anonymous"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("PlayerStyle_Ghost"));
		NoExceptions();
	}

	[Fact]
	public void J60_DifficultyLoweredMidMission_IsRecordedButNotWhilePaused()
	{
		// The hard preset, chosen in an earlier run.
		File.WriteAllText(GamePaths.GetCreateSettingsFilePath(), "[Difficulty]\nDifficultyLevel=2\nPlayerHealth=2\nEnemyHealth=2\nEnemyAwareness=2\nEnemySightRange=2\nAdminSpeed=2\n");
		Russia();
		GameOptions.OptionsSectionDifficulty options = GameOptions.instance.DifficultyOptions;
		Assert.Equal(DifficultyLevel.Hard, options.EnemyHealth.Value);
		// Lowered while the pause menu is up, and put back.
		PlayerLoop.PressKey(KeyCode.Escape);
		PlayerLoop.Run(2);
		Assert.Equal(0f, Time.timeScale);
		options.EnemyHealth.Value = DifficultyLevel.Easy;
		PlayerLoop.Run(2);
		options.EnemyHealth.Value = DifficultyLevel.Hard;
		PlayerControls.instance.PlayerPauseMenu.transform.Find("Resume").SendMessage("OnClick");
		PlayerLoop.Run(2);
		Assert.Equal(1f, Time.timeScale);
		// Lowered while playing.
		options.AdminSpeed.Value = DifficultyLevel.Normal;
		PlayerLoop.Run(2);
		options.AdminSpeed.Value = DifficultyLevel.Hard;
		PlayerLoop.Run(2);

		DifficultyTracker tracker = MissionObjectiveManager.instance.DifficultyTracker;
		Assert.True(tracker.EvaluateAndSave());
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("Difficulty_Normal"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("Difficulty_Easy"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("Difficulty_Hard"));
		Assert.Equal(DifficultyLevel.Normal, tracker.GetHighestAchievedDifficulty(GameLevels.Mission10_Russia));
		Assert.False(tracker.EvaluateAndSave());
		NoExceptions();
	}
}
