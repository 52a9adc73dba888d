using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Audio.Music;
using UnityEngine;
using Xunit;

/// <summary>
/// H: the node kinds conversations and cinematics are made of (choices, conditions, chance, story
/// variables, timing, screen, music, hacker view, mission script), each played from a conversation
/// trigger of the last level (Resources/Conversations/Mission10, their types in Domain/ConversationNodes).
/// </summary>
public class ConversationNodesTests : RussiaTest
{
	ConversationSceneTrigger trigger;

	static LocalStoryDictionary Local { get { return LocalStoryDictionary.instance; } }
	static GlobalStoryDictionary Story { get { return GlobalStoryDictionary.instance; } }
	static ConversationHUDManager Hud { get { return ConversationHUDManager.instance; } }

	/// <summary>
	/// The exterior level with a guard beside the conversation's trigger (its inspector fields set
	/// by setup) and any more level content; the level start starts the trigger and plays its
	/// radio message out.
	/// </summary>
	void Scene(string xml, Action<GameObject> setup = null, Action more = null)
	{
		Russia(() =>
		{
			Character("SecurityGuard01", new Vector3(12f, 0f, 0f));
			trigger = ConversationTrigger(xml, new Vector3(10f, 0f, 0f), go =>
			{
				go.GetComponent<ConversationSceneTrigger>().cooldownTimeSeconds = 0f;
				if (setup != null)
				{
					setup(go);
				}
			});
			if (more != null)
			{
				more();
			}
		});
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
	}

	/// <summary>The player steps out of the trigger and back in, so a proximity conversation plays again.</summary>
	void Enter(int frames)
	{
		MoveTo(Vector3.zero, 2);
		MoveTo(trigger.transform.position, frames);
	}

	static string[] Replies(ConversationOptionsHUD group)
	{
		return group.options.Select(o => o.GetComponent<ConversationOptionButton>().label.text).ToArray();
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void J53_Choice_WaitsForTheClickedReply_HidesPlayedOnceOnlyReplies_OffersStoryGatedOnes()
	{
		Scene("GuardBribe");
		Enter(4);
		Assert.True(Hud.Choice2Options.gameObject.activeSelf);
		Assert.False(Hud.Choice3Options.gameObject.activeSelf);
		Assert.Equal(new[] { "Pay him", "Threaten him" }, Replies(Hud.Choice2Options));
		PlayerLoop.Run(60);
		Assert.True(Hud.IsShowingOptions);
		Assert.False(Local.HasKey("GuardDeal"));

		Hud.Choice2Options.options[1].SendMessage("OnClick");
		PlayerLoop.Run(2);
		Assert.Equal("Move, or you will regret it.", Hud.overheadElements.subtitleLabel.text);
		Assert.Equal("Katya", Hud.overheadElements.speakerNameLabel.text);
		PlayerLoop.Run(6);
		Assert.Equal(2, Local.GetInt("GuardDeal"));
		Assert.False(Hud.Choice2Options.gameObject.activeSelf);
		Assert.False(trigger.IsConversationPlaying);

		// Threatening was once only; the password reply needs the story flag and comes first.
		Story.SetVariable("KnowsPassword", true);
		Enter(4);
		Assert.Equal(new[] { "Say the password", "Pay him" }, Replies(Hud.Choice2Options));
		Hud.Choice2Options.options[0].SendMessage("OnClick");
		PlayerLoop.Run(8);
		Assert.Equal(3, Local.GetInt("GuardDeal"));
		NoExceptions();
	}

	[Fact]
	public void J53_TimedChoice_CountsDown_OnTimeOutTakesTheDefaultAlone()
	{
		Scene("GuardCheckpoint");
		Enter(4);
		Assert.Equal(new[] { "Show papers", "Run" }, Replies(Hud.Choice2Options));
		PlayerLoop.Run(30);
		Assert.InRange(Hud.dialogElements.timeBarLeft.fillAmount, 0.3f, 0.7f);
		Assert.False(Local.HasKey("CheckpointAnswer"));
		PlayerLoop.Run(40);
		Assert.Equal(3, Local.GetInt("CheckpointAnswer"));

		// A reply picked in time ends the countdown and is taken.
		Enter(10);
		Hud.Choice2Options.options[1].SendMessage("OnClick");
		PlayerLoop.Run(8);
		Assert.Equal(2, Local.GetInt("CheckpointAnswer"));
		Assert.Equal(0f, Hud.dialogElements.timeBarLeft.fillAmount);
		NoExceptions();
	}

	[Fact]
	public void J53_TimedChoice_TheAgentInCoop_GetsTheTimeOutBranch()
	{
		CoopRussia(() =>
		{
			Character("SecurityGuard01", new Vector3(12f, 0f, 0f));
			trigger = ConversationTrigger("GuardCheckpoint", new Vector3(10f, 0f, 0f));
		});
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
		Enter(80);
		Assert.Equal(4, Local.GetInt("CheckpointAnswer"));
		NoExceptions();
	}

	[Fact]
	public void J53_ConditionNodes_BranchOnTheStoryCountsRelation_TheMissionType_AndTheOutfit()
	{
		Scene("GuardSizesUp");
		// A story mission, as the mission selection carries it into the level.
		InfoLevel.instance.SetMissionType(Objective.MissionType.Story);
		Story.SetVariable("AlarmsRaised", 3);
		// The agent in her party dress, the outfit the level's loadout gave her.
		player.GetComponent<AgentInit>().outfitType = AgentEnum.KatyaParty;
		Enter(12);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Local.GetInt("AlarmVerdict"), Local.GetInt("MissionKind"), Local.GetInt("OutfitSeen") });

		Story.SetVariable("AlarmsRaised", 2);
		InfoLevel.instance.SetMissionType(Objective.MissionType.Looping);
		player.GetComponent<AgentInit>().outfitType = AgentEnum.KatyaCovertOpsWarm;
		Enter(12);
		Assert.Equal(new[] { 0, 0, 2 }, new[] { Local.GetInt("AlarmVerdict"), Local.GetInt("MissionKind"), Local.GetInt("OutfitSeen") });

		Story.SetVariable("AlarmsRaised", 0);
		Enter(12);
		Assert.Equal(-1, Local.GetInt("AlarmVerdict"));
		NoExceptions();
	}

	[Fact]
	public void J53_CycleRandomAndChanceNodes_KeepTheirTurnAcrossPlays()
	{
		Scene("GuardShiftRoster");
		// Seeded so that every run deals the same picks.
		UnityEngine.Random.seed = 1;
		var plays = new List<int[]>();
		for (int i = 0; i < 4; i++)
		{
			Enter(20);
			plays.Add(new[] { "Shift", "Post", "Gate", "Round", "Lucky" }.Select(Local.GetInt).ToArray());
		}
		// A cycle stops at its last outlet unless it loops; a looping one skips the outlets it lacks.
		Assert.Equal(new[] { 1, 2, 3, 3 }, plays.Select(p => p[0]));
		Assert.Equal(new[] { 1, 3, 1, 3 }, plays.Select(p => p[1]));
		// Excluding the previous pick of two alternates; a queue deals each of three once, and the
		// next deal does not start with the last one.
		Assert.All(new[] { 1, 2, 3 }, i => Assert.NotEqual(plays[i - 1][2], plays[i][2]));
		Assert.Equal(new[] { 1, 2, 3 }, plays.Take(3).Select(p => p[3]).OrderBy(r => r));
		Assert.NotEqual(plays[2][3], plays[3][3]);
		Assert.All(plays, p => Assert.Equal(1, p[4]));
		NoExceptions();
	}

	[Fact]
	public void J53_SetVariableNodes_WriteTheLocalOrStoryValue_DisableConversationEndsItsReplays()
	{
		Scene("GuardReport");
		Enter(10);
		Assert.Equal(4, Story.GetInt("AlarmsRaised"));
		Assert.False(Local.HasKey("AlarmsRaised"));
		Assert.Equal(0.75f, Local.GetFloat("Suspicion"));
		Assert.False(Story.HasKey("Suspicion"));
		Assert.Equal(1.5f, Story.GetFloat("Heat"));
		Assert.True(Local.GetBool("GateOpen"));
		Assert.True(Story.GetBool("KnowsPassword"));
		Assert.False(trigger.IsConversationPlaying);

		Enter(4);
		Assert.False(trigger.IsConversationPlaying);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}

	/// <summary>
	/// The level's music: the scene's music controller with a track controller named Tension that
	/// plays its one track.
	/// </summary>
	static MusicTrack Music()
	{
		GameObject music = GameObject.Find("MusicController");
		SimpleMTC tension = music.AddComponent<SimpleMTC>();
		var cue = ScriptableObject.CreateInstance<SECTR_AudioCue>();
		cue.AudioClips.Add(new SECTR_AudioCue.ClipData(Resources.Load<AudioClip>("Audio/Music/Tension")));
		MusicTrack track = Program.Child<MusicTrack>(music, "Audio/Music/Tension");
		Set(track, "_audioCue", cue);
		Set(track, "_musicController", music.GetComponent<MusicController>());
		Set(tension, "_id", "Tension");
		Set(music.GetComponent<MusicController>(), "_musicTracks", new[] { track });
		Set(music.GetComponent<MusicController>(), "_musicTrackControllers", new MusicTrackController[] { tension });
		return track;
	}

	[Fact]
	public void J53_LevelScriptStartsCutscene_FadesOutPlacesThePlayerStartsMusic_FadesInTriggersTheEntrance()
	{
		GameObject marker = null;
		MusicTrack track = null;
		Scene("KillHouseCutscene", go =>
		{
			marker = new GameObject("KillHouseMark", typeof(MeshRenderer));
			marker.transform.position = new Vector3(20f, 0f, 6f);
			marker.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			go.GetComponent<ConversationSceneTrigger>().PlayerPositionGameObject = marker;
		}, () => track = Music());
		UISprite black = UnityEngine.Object.FindObjectOfType<FadeScreen>().blackScreenSprite;
		MoveTo(Vector3.zero, 1);

		trigger.TriggerConversation();
		PlayerLoop.Run(15);
		Assert.True(ConversationHandler.instance.DisplayedPlaybackContext.FadedOut);
		Assert.InRange(black.alpha, 0.1f, 0.9f);
		Assert.InRange(player.transform.position.magnitude, 0f, 0.01f);

		PlayerLoop.Run(20);
		Assert.InRange(Vector3.Distance(marker.transform.position, player.transform.position), 0f, 0.01f);
		Assert.InRange(Quaternion.Angle(marker.transform.rotation, player.transform.rotation), 0f, 0.1f);
		Assert.True(track.IsPlaying);
		Assert.False(LocalStoryDictionary.instance.GetBool("BackEntrance"));
		PlayerLoop.Run(10);
		// A level script function that fails is logged and the cutscene goes on.
		Assert.Contains("The mission script threw an exception", errors.ToString());
		errors.GetStringBuilder().Clear();
		Assert.True(LocalStoryDictionary.instance.GetBool("BackEntrance"));
		Assert.InRange(black.alpha, 0.1f, 0.9f);

		PlayerLoop.Run(30);
		Assert.Equal(0f, black.alpha);
		Assert.Equal("None", MusicController.Instance.CurrentMTCID);
		Assert.False(trigger.IsConversationPlaying);
		Assert.True(Local.GetBool("KillHouseCutscene_Played"));
		NoExceptions();
	}

	[Fact]
	public void J53_CutsceneTiming_InMilliseconds_WaitHoldsTheLine_TimingLengthensIt_TypeTextAtItsDelay()
	{
		Scene("KillHouseCountdown");
		UILabel typed = UnityEngine.Object.FindObjectOfType<TypeOnScreen>().label;
		// Its times are in milliseconds: a 1000 wait, then the line, lengthened by 1000 and typing at 500.
		trigger.TriggerConversation();
		PlayerLoop.Run(50);
		Assert.True(trigger.IsConversationPlaying);
		Assert.Equal("", Hud.overheadElements.subtitleLabel.text);

		PlayerLoop.Run(20);
		Assert.Equal("The house is ready for you.", Hud.overheadElements.subtitleLabel.text);
		Assert.DoesNotContain("Kill", typed.text);
		PlayerLoop.Run(30);
		Assert.Equal("The house is ready for you.", Hud.overheadElements.subtitleLabel.text);
		Assert.StartsWith(typed.text, "Kill house, 03:00");
		Assert.NotEqual("", typed.text);

		PlayerLoop.Run(35);
		Assert.Equal("", Hud.overheadElements.subtitleLabel.text);
		Assert.False(trigger.IsConversationPlaying);
		NoExceptions();
	}

	[Fact]
	public void J53_HackerViewNodes_SwitchTheSoloAgentToTheHackerAndBack_OnlyFromTheOtherSide()
	{
		Scene("HackerHandover");
		var switches = new List<bool>();
		PlayerControls.instance.HackerSideSwitched += active => switches.Add(active);

		// Exit (the agent is not the hacker), Enter, a wait, Enter again (already the hacker), a wait, Exit.
		trigger.TriggerConversation();
		PlayerLoop.Run(6);
		Assert.Equal(new[] { true }, switches);
		Assert.Equal(GameRole.MC, GameInfo.gameRole);
		Assert.True(PlayerControls.instance.IsHackerViewActive);
		PlayerLoop.Run(35);
		Assert.Equal(new[] { true }, switches);
		Assert.Equal(1, PlayerControls.instance.SwitchSpyToHackerCount);

		PlayerLoop.Run(35);
		Assert.Equal(new[] { true, false }, switches);
		Assert.Equal(GameRole.Agent, GameInfo.gameRole);
		Assert.False(trigger.IsConversationPlaying);
		NoExceptions();
	}

	[Fact]
	public void J53_PlayerWalksOffMidConversation_AbortBranchRuns_PastDisableAbortBranchTheRestIsSkippedThrough()
	{
		Scene("GuardInterrupted");
		Enter(10);
		Assert.Equal("Did you hear that?", Hud.overheadElements.subtitleLabel.text);
		MoveTo(new Vector3(40f, 0f, 0f), 5);
		Assert.Equal(-1, Local.GetInt("Heard"));
		Assert.False(trigger.IsConversationPlaying);
		Assert.Equal("", Hud.overheadElements.subtitleLabel.text);

		// Past the node that disables the abort branch, walking off skips through the rest.
		Enter(80);
		Assert.Equal("Probably the wind.", Hud.overheadElements.subtitleLabel.text);
		Assert.Equal(1, Local.GetInt("Heard"));
		MoveTo(new Vector3(40f, 0f, 0f), 5);
		Assert.Equal(2, Local.GetInt("Heard"));
		Assert.False(trigger.IsConversationPlaying);
		Assert.Equal("", Hud.overheadElements.subtitleLabel.text);
		NoExceptions();
	}
}
