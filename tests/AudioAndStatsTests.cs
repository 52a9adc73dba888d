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
public class AudioAndStatsTests : GameTest, IDisposable
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter stdout = Console.Out;
	readonly TextWriter stderr = Console.Error;

	public AudioAndStatsTests()
	{
		Console.SetOut(log);
		Console.SetError(log);
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		GameInfo.isServer = true;
		GameInfo.isClient = false;
		GameInfo.MCGameView = MCView.Normal;
		MissionFlowManager.gameHasStarted = false;
	}

	void IDisposable.Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		// Other areas' scenes take the hacker's view for granted.
		GameInfo.MCGameView = MCView.Normal;
		Dispose();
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

	static GameObject AudioManagerObject(params Type[] more)
	{
		return Active("AudioManager", new[] { typeof(AudioManager), typeof(AudioBusManager) }.Concat(more).ToArray());
	}

	/// <summary>A track under the scene's music controller, with the transitions into it.</summary>
	static MusicTrack Track(GameObject music, int id, string clip, params Type[] transitions)
	{
		GameObject go = Inactive(clip, new[] { typeof(MusicTrack) }.Concat(transitions).ToArray());
		go.transform.parent = music.transform;
		MusicTrack track = go.GetComponent<MusicTrack>();
		Set(track, "_audioCue", Cue(clip));
		Set(track, "_id", id);
		Set(track, "_musicController", music.GetComponent<MusicController>());
		go.SetActive(true);
		return track;
	}

	static SimpleMTC SimpleController(GameObject music, string id, int track)
	{
		SimpleMTC mtc = music.AddComponent<SimpleMTC>();
		Set(mtc, "_id", id);
		Set(mtc, "_musicTrackID", track);
		return mtc;
	}

	static void Offline()
	{
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
	}

	[Fact]
	public void J57_MainMenu_PlaysMusicAndButtonSoundOnTheirBusesAtTheSettingsVolumes()
	{
		File.WriteAllText(GamePaths.GetCreateSettingsFilePath(), "[Audio]\nMasterVolume=0.8\nMusicVolume=0.5\nEffectsVolume=0.25\n");
		AudioManagerObject();
		Active("GameOptions", typeof(GameOptions));
		GameObject music = Inactive("Music", typeof(MusicController), typeof(MainMenuMTC));
		MusicTrack menuTrack = Track(music, 0, "Audio/Music/MainMenu");
		var controller = music.GetComponent<MusicController>();
		Set(controller, "_musicTracks", new[] { menuTrack });
		Set(controller, "_musicTrackControllers", new MusicTrackController[] { music.GetComponent<MainMenuMTC>() });
		Set(controller, "_currentMTC", music.GetComponent<MainMenuMTC>());
		Set(controller, "_resolveOnStart", true);
		music.SetActive(true);
		var sounds = ScriptableObject.CreateInstance<ButtonAudioDef>();
		sounds.select = Cue("Audio/UI/Select");
		GameObject button = Inactive("NewGameButton", typeof(NGUIButtonSoundLink));
		button.GetComponent<NGUIButtonSoundLink>().ButtonSoundDefinition = sounds;
		button.SetActive(true);
		PlayerLoop.Run(2);

		AudioSource musicSource = menuTrack.AudioPlaybackSource;
		Assert.True(musicSource.isPlaying);
		Assert.Equal("MainMenu", musicSource.clip.name);
		Assert.Same(AudioBusManager.GetIngameMusicBus(), menuTrack.Parent);
		Assert.Equal(0.8f * 0.5f, musicSource.volume, 3);

		button.SendMessage("OnPress", true);
		LA_AudioSource click = UnityEngine.Object.FindObjectsOfType<LA_AudioSource>().Single(source => source.CurrentClip != null && source.CurrentClip.name == "Select");
		Assert.True(click.AudioPlaybackSource.isPlaying);
		Assert.Same(AudioBusManager.GetSFXBus(), click.Parent);
		Assert.Equal(0.8f * 0.25f, click.AudioPlaybackSource.volume, 3);
	}

	[Fact]
	public void J57_WalkIntoAudioZone_PlaysItsAmbienceLoop_HeardOnceTheLoadingScreenIsGone()
	{
		AudioManagerObject(typeof(Audio.AudioGameFlowController), typeof(GameModeAudioController), typeof(MasterReverbZone));
		Active("GameOptions", typeof(GameOptions));
		GameObject loading = Inactive("LoadingScreen", typeof(LoadingScreenManager));
		var screen = loading.GetComponent<LoadingScreenManager>();
		screen.slider = Active("Bar", typeof(UISlider)).GetComponent<UISlider>();
		screen.loadingLabel = Active("Progress", typeof(UILabel)).GetComponent<UILabel>();
		screen.hintLabel = Active("Hint", typeof(UILabel)).GetComponent<UILabel>();
		loading.SetActive(true);
		SECTR_AudioCue rain = Cue("Audio/Ambience/Rain");
		GameObject courtyard = Inactive("Courtyard", typeof(BoxCollider), typeof(AudioZone));
		courtyard.GetComponent<BoxCollider>().isTrigger = true;
		courtyard.GetComponent<BoxCollider>().size = new Vector3(10f, 4f, 10f);
		AudioZone zone = courtyard.GetComponent<AudioZone>();
		zone.ambienceLoop = rain;
		zone.ambienceLoopVolume = 0.5f;
		courtyard.SetActive(true);
		GameObject agent = Active("Agent", typeof(CharacterController));
		agent.transform.position = new Vector3(30f, 0f, 0f);
		Auditor.SetupWithObject(agent);
		PlayerLoop.Run(2);

		agent.transform.position = Vector3.zero;
		PlayerLoop.Run(2);
		LA_AudioSource loop = AudioManager.GetAudioSourceForAudioCue(rain);
		Assert.True(loop.IsPlaying);
		Assert.Equal("Rain", loop.CurrentClip.name);
		Assert.Same(zone, loop.Parent);
		Assert.Same(AudioBusManager.GetLevelBus(), zone.Parent);
		Assert.Same(AudioBusManager.GetAgentLevelBus(), AudioBusManager.GetLevelBus().Parent);
		Assert.False(loop.AudioPlaybackSource.isPlaying);

		UnityEngine.Object.Destroy(loading);
		PlayerLoop.Run(130);
		Assert.True(loop.AudioPlaybackSource.isPlaying);
		// Its own volume, under the effects setting (0.7 by default) as its fader.
		Assert.Equal(0.5f * 0.7f, loop.AudioPlaybackSource.volume, 3);

		// Out of the zone the loop fades out and goes back to the pool; back in, it plays again.
		agent.transform.position = new Vector3(30f, 0f, 0f);
		PlayerLoop.Run(30);
		Assert.False(loop.IsPlaying);
		agent.transform.position = Vector3.zero;
		PlayerLoop.Run(2);
		LA_AudioSource again = AudioManager.GetAudioSourceForAudioCue(rain);
		Assert.True(again.AudioPlaybackSource.isPlaying);
		Assert.Same(zone, again.Parent);
	}

	[Fact]
	public void J57_Hacker_HearsTheLevelThroughTheFilteredChainUntilPlayingTheAgentsPartner()
	{
		GameInfo.gameRole = GameRole.MC;
		GameInfo.MCGameView = MCView.MapView;
		AudioManagerObject(typeof(GameModeAudioController));
		PlayerLoop.Run(1);
		LA_AudioBus level = AudioBusManager.GetLevelBus();
		// As the end of the loading screen leaves it.
		level.Volume = 1f;
		Assert.Same(AudioBusManager.GetMCLevelBus(), level.Parent);
		Assert.Equal(0.5f, level.AudibleVolume, 3);
		Assert.Equal(7000f, level.AudibleLowpassCutoff, 1);
		Assert.Equal(1500f, level.AudibleHighpassCutoff, 1);
		Assert.Equal(0f, AudioBusManager.GetAgentSFXBus().Volume);

		GameInfo.MCGameView = MCView.Alnevan3rdPerson;
		PlayerLoop.Run(1);
		Assert.Same(AudioBusManager.GetAgentLevelBus(), level.Parent);
		Assert.Equal(1f, level.AudibleVolume, 3);
		Assert.Equal(22000f, level.AudibleLowpassCutoff, 1);
		Assert.Equal(0f, AudioBusManager.GetMCSFXBus().Volume);
	}

	[Fact]
	public void J57_MusicController_ResumesTheSavedControllerAndSwitchesTracksThroughTheirTransition()
	{
		Offline();
		AudioManagerObject();
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		// The mission save brought back the controller that played last.
		LocalStoryDictionary.instance.SetVariable("MusicController_CurrentMTCID", "Alarm");
		GameObject music = Inactive("Music", typeof(MusicController));
		MusicTrack calm = Track(music, 0, "Audio/Music/Calm", typeof(MusicTransitionInterrupt));
		MusicTrack alarm = Track(music, 1, "Audio/Music/Alarm", typeof(MusicTransitionInterrupt));
		var controller = music.GetComponent<MusicController>();
		SimpleMTC calmController = SimpleController(music, "Calm", 0);
		Set(controller, "_musicTracks", new[] { calm, alarm });
		Set(controller, "_musicTrackControllers", new MusicTrackController[] { calmController, SimpleController(music, "Alarm", 1) });
		Set(controller, "_currentMTC", calmController);
		Set(controller, "_resolveOnStart", true);
		music.SetActive(true);
		PlayerLoop.Run(2);
		Assert.True(alarm.IsPlaying);
		Assert.False(calm.IsPlaying);
		Assert.Same(alarm, controller.CurrentMusicTrack);

		controller.CurrentMTCID = "Calm";
		PlayerLoop.Run(1);
		Assert.True(calm.IsPlaying);
		Assert.False(alarm.IsPlaying);
		Assert.Same(calm, controller.CurrentMusicTrack);
		Assert.Equal("Calm", LocalStoryDictionary.instance.GetString("MusicController_CurrentMTCID"));

		// No controller of that name: the music fades out and the save says so.
		controller.CurrentMTCID = "Silence";
		Assert.Equal("None", LocalStoryDictionary.instance.GetString("MusicController_CurrentMTCID"));
		PlayerLoop.Run(30);
		Assert.True(calm.IsPlaying);
		PlayerLoop.Run(45);
		Assert.False(calm.IsPlaying);
		Assert.Null(controller.CurrentMusicTrack);
	}

	GameAchievements Achievements()
	{
		Offline();
		Active("SteamManager", typeof(SteamManager));
		return Active("Achievements", typeof(PhotonView), typeof(GameAchievements), typeof(SteamStatsAndAchievements)).GetComponent<GameAchievements>();
	}

	[Fact]
	public void J58_UnlockAchievementWithoutSteam_KeepsItInThePlayerPrefsMirror()
	{
		GameAchievements achievements = Achievements();
		PlayerLoop.Run(1);
		achievements.Unlock(SteamStatsAndAchievements.Achievement.Viking);
		Assert.Equal("true", PlayerPrefs.GetString("Viking"));
		Assert.Contains("Steam not initialized", log.ToString());
		Assert.Contains("Unlocking achievement: Viking", log.ToString());
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J58_ZeroFootprintUnlockFromTheServer_RecordsTheMissionInTheProfile()
	{
		Application.LoadLevel("Mission10_Russia");
		PlayerLoop.RunFrame();
		ProfileManager.CreateNewCurrentProfile("Katya");
		GameAchievements achievements = Achievements();
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		Active("SaveManager", typeof(PhotonView), typeof(SaveManager));

		achievements.photonView.RPC("UnlockAchievementRPC", PhotonTargets.All, (int)SteamStatsAndAchievements.Achievement.ZeroFootprint);
		Assert.Equal("true", PlayerPrefs.GetString("ZeroFootprint"));
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("NoFootprint"));
		ProfileSaveData saved;
		Assert.True(SaveManager.TryLoadProfileData(ProfileManager.CurrentProfile.Number, out saved));
		Assert.Contains("NoFootprint", saved.globalStoryDictionary);
	}

	[Fact]
	public void J58_HackerAnonymousCheck_UnlocksOnlyOnceEveryStoryMissionWasAnonymous()
	{
		GameAchievements achievements = Achievements();
		Active("StoryDictionaries", typeof(PhotonView), typeof(LocalStoryDictionary), typeof(GlobalStoryDictionary));
		GlobalStoryDictionary.instance.SetVariable("PlayerStyle_Anonymous", "Missions:0,1,2,3,5,7,9");
		achievements.photonView.RPC("CheckAnonymousHackerAchievementRPC", PhotonTargets.All);
		Assert.False(PlayerPrefs.HasKey("Anonymous"));

		GlobalStoryDictionary.instance.SetVariable("PlayerStyle_Anonymous", "Missions:10,9,7,5,3,2,1,0");
		achievements.photonView.RPC("CheckAnonymousHackerAchievementRPC", PhotonTargets.All);
		Assert.Equal("true", PlayerPrefs.GetString("Anonymous"));
	}

	/// <summary>Analytics keeps its state for the whole run of the game: this starts a new run.</summary>
	internal static void NewAnalyticsSession()
	{
		const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(AnalyticsMB).GetField("hasInitialized", statics).SetValue(null, false);
		((List<string>)typeof(AnalyticsMB).GetField("scenes", statics).GetValue(null)).Clear();
		typeof(ClandestineAnalytics).GetField("prefix", statics).SetValue(null, null);
		((Dictionary<AnalyticsParameter, object>)typeof(LAAnalytics).GetField("_values", statics).GetValue(null)).Clear();
	}

	[Fact]
	public void J59_StartTheGameThenQuitInAMission_LogsGameStartAndTheLevelsQuitEvent()
	{
		NewAnalyticsSession();
		Application.LoadLevel("Lobby");
		PlayerLoop.RunFrame();
		Active("Analytics", typeof(AnalyticsMB));
		Assert.Contains("LAAnalytics: sent GameStart {GameVersion=v1061}", log.ToString());

		Application.LoadLevel("Mission10_Russia");
		PlayerLoop.RunFrame();
		Active("Analytics", typeof(AnalyticsMB));
		LevelTransition.QuitGame();
		Assert.Matches(@"LAAnalytics: sent Mission10_Russia_GameQuit \{PlayTime=\d+, DayOfTheWeek=\w+day, HourOfTheDay=h\d\d\}", log.ToString());
		Assert.True(PlayerLoop.quitRequested);
		Assert.Single(log.ToString().Split('\n'), line => line.Contains("sent GameStart"));
	}

	[Fact]
	public void J59_BackInAnEarlierLevel_ItsEventsCarryThatLevelsName()
	{
		NewAnalyticsSession();
		foreach (string level in new[] { "KBEHQ", "Mission10_Russia", "KBEHQ" })
		{
			Application.LoadLevel(level);
			PlayerLoop.RunFrame();
			Active("Analytics", typeof(AnalyticsMB));
		}
		LevelTransition.QuitGame();
		Assert.Contains("LAAnalytics: sent KBEHQ_GameQuit {", log.ToString());
	}
}

/// <summary>K in a running mission: the analytics sent at its end (J59) and the play styles and difficulty kept for rewards (J60).</summary>
public class MissionStatsTests : MissionSceneTest, IDisposable
{
	// Read before the base constructor takes the error stream over.
	readonly TextWriter stdout = Console.Out;
	readonly TextWriter stderr = Console.Error;
	readonly StringWriter log = new StringWriter();

	public MissionStatsTests()
	{
		Console.SetOut(log);
		MissionScene("Mission10_Russia", InfoLevel.DialogueName.Mission10, Objective.MissionType.Story);
	}

	void IDisposable.Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		GameInfo.gameMode = GameMode.Single;
		GameInfo.gameRole = GameRole.Agent;
		Dispose();
	}

	/// <summary>The objectives manager starts the mission's trackers (the level's own script is another job's).</summary>
	static void StartTrackers()
	{
		MissionObjectiveManager.instance.InitObjectivesManager();
		PlayerLoop.Run(2);
	}

	[Fact]
	public void J59_CompleteMission_SendsTheGatheredCountsOnceWithTheMissionSummary()
	{
		AudioAndStatsTests.NewAnalyticsSession();
		Active("Analytics", typeof(AnalyticsMB));
		StartTrackers();
		// Two takedowns, one of them lethal.
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.Takedowns);
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.Takedowns);
		ClandestineAnalytics.IncrementParameter(AnalyticsParameter.TakedownsLethal);

		MissionObjectiveManager.instance.RunMissionCompleted();
		string sent = log.ToString();
		Assert.Contains("LAAnalytics: sent Mission10_Russia_Takedowns {Takedowns=2, TakedownsLethal=1, TakedownsCorner=0, TakedownsArmed=0}", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_HackerSpySwitch {SwitchCount=0, HackerTime=0, SpyTime=", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_AlarmCancelled {AlarmCancelledCount=0}", sent);
		Assert.Contains("LAAnalytics: sent Mission10_Russia_SceneCompleted {PlayerMode=Single, GameMode=Story, SceneName=Mission10_Russia}", sent);
		Assert.Matches(@"LAAnalytics: sent Mission10_Russia_MissionCompleted \{Footprint=0, PlayerMode=Single, GameMode=Story, MissionTime=\d+, SecondaryObjectivePercentage=pc_0, SecondaryObjectiveCount=0, IntelObtainedPercentage=pc_0\}", sent);

		// The next scene's counts start over.
		ClandestineAnalytics.SendEndSceneEvents();
		Assert.EndsWith("LAAnalytics: sent Mission10_Russia_Takedowns {Takedowns=0, TakedownsLethal=0, TakedownsCorner=0, TakedownsArmed=0}", log.ToString().Split('\n').Last(line => line.Contains("_Takedowns")).TrimEnd());
		NoExceptions();
	}

	[Fact]
	public void J59_EndSceneInCoopAsTheHacker_SendsOnlyTheHackersEvents()
	{
		AudioAndStatsTests.NewAnalyticsSession();
		Active("Analytics", typeof(AnalyticsMB));
		GameInfo.gameMode = GameMode.MultiCoop;
		GameInfo.gameRole = GameRole.MC;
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
		StartTrackers();
		GameObject guard = Inactive("Guard", typeof(PhotonView), typeof(AIKnowledge), typeof(AIConversationInfo));
		guard.GetComponent<AIKnowledge>().enabled = false;
		guard.SetActive(true);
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
	public void J60_CoopEvaluation_EachPlayerKeepsOnlyTheStylesOfItsRole()
	{
		GameInfo.gameMode = GameMode.MultiCoop;
		StartTrackers();
		List<PlayStyle> styles = MissionObjectiveManager.instance.PlayStyleTracker.EvaluateAndSaveStyles();
		Assert.Contains(PlayStyle.Anonymous, styles);
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_Ghost"));
		Assert.False(GlobalStoryDictionary.instance.HasKey("PlayerStyle_Anonymous"));

		// The hacker's game receives the list with the results and keeps its own role's styles.
		GameInfo.gameRole = GameRole.MC;
		PlayStyleTracker.SaveRelevantAchievedStyles(styles);
		Assert.Equal("Missions:10", GlobalStoryDictionary.instance.GetString("PlayerStyle_Anonymous"));
		NoExceptions();
	}

	[Fact]
	public void J60_DifficultyLoweredMidMission_IsRecordedButNotWhilePaused()
	{
		LADifficultySettings.ApplyNewPreset(DifficultyLevel.Hard);
		StartTrackers();
		GameOptions.OptionsSectionDifficulty options = GameOptions.instance.DifficultyOptions;
		Time.timeScale = 0f;
		options.EnemyHealth.Value = DifficultyLevel.Easy;
		PlayerLoop.Run(2);
		options.EnemyHealth.Value = DifficultyLevel.Hard;
		Time.timeScale = 1f;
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
