using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A solo game of the last story level's exterior (Mission10_Russia, its dialogue folder
/// Resources/Conversations/Mission10), through the start's level transfer: the level content its
/// script and the conversation jobs need (a floor, the two entrances behind their doors, the back
/// entrance trigger, the characters and the conversation triggers) is built as the level loads.
/// </summary>
public abstract class RussiaTest : GameTest, IDisposable
{
	protected GameObject player;

	void IDisposable.Dispose()
	{
		Cleanup();
		Dispose();
	}

	/// <summary>What a test class puts back after its test, before the engine is reset.</summary>
	protected virtual void Cleanup()
	{
	}

	/// <summary>
	/// The exterior level with the given content, started as a solo game; the agent is spawned at
	/// the origin.
	/// </summary>
	protected void Russia(Action content = null)
	{
		Solo("Mission10_Russia", () =>
		{
			Exterior();
			if (content != null)
			{
				content();
			}
		});
		player = GameInfoHelper.GetMyAvatar();
	}

	/// <summary>
	/// The exterior level with the given content in a co-op game the agent hosts: set up as the
	/// co-op menu does (online, a room for two), the game's level transfer until the level has
	/// started with the host alone, then the hacker's client joins.
	/// </summary>
	protected void CoopRussia(Action content = null)
	{
		ProfileManager.CreateNewCurrentProfile("Katya");
		SaveManager.SaveNewProfileData();
		LobbyNetworkLogic.SetMultiplayerInfo();
		LobbyNetworkLogic.SetToOnlineAndConnect();
		RunUntil(() => PhotonNetwork.insideLobby, 60);
		PhotonNetwork.CreateRoom(null, new RoomOptions { isVisible = false, maxPlayers = 2 }, null);
		RunUntil(() => PhotonNetwork.inRoom, 60);
		Loader("Mission10_Russia", () =>
		{
			Exterior();
			if (content != null)
			{
				content();
			}
		});
		LoadAndInitializeLevel.StartMultiTransferSequence("Mission10_Russia");
		RunUntil(() => MissionFlowManager.gameHasStarted);
		player = GameInfoHelper.GetMyAvatar();
		PhotonHost.JoinRoom("Alnevan");
		PlayerLoop.Run(1);
	}

	/// <summary>
	/// The hacker's client in a co-op game of the exterior: from the main menu it joins the public
	/// story room of a host (another client, in the level already), its host gives it the hacker's
	/// slot and sends it to its level, where it runs until the level is in place (its start waits
	/// for the host's agent).
	/// </summary>
	protected void CoopHackerRussia(Action content = null)
	{
		ProfileManager.CreateNewCurrentProfile("Alnevan");
		SaveManager.SaveNewProfileData();
		RoomOptions options = new RoomOptions();
		options.maxPlayers = 2;
		options.customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "Mode", "Coop" }, { "AgentOne", "1" },
			{ LobbyNetworkLogic.GAMETYPE, "PUBLIC" }, { LobbyNetworkLogic.MISSIONTYPE, "STORYLINE" } };
		options.customRoomPropertiesForLobby = new[] { LobbyNetworkLogic.MISSIONTYPE, LobbyNetworkLogic.GAMETYPE };
		Room room = PhotonHost.CreateRoom("Host's game", options, "Host");
		Load("Lobby");
		PlayerLoop.Run(1);
		GameObject.Find("EarlyAccessInfo").SendMessage("OnClick");
		GameObject.Find("CoopButton").SendMessage("OnClick");
		RunUntil(() => PhotonNetwork.insideLobby, 60);
		GameObject.Find("JoinButton").SendMessage("OnClick");
		RunUntil(() => PhotonNetwork.inRoom, 60);
		room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MCOne", PhotonNetwork.player.ID.ToString() } });
		PlayerLoop.Run(1);
		Loader("Mission10_Russia", () =>
		{
			Exterior();
			if (content != null)
			{
				content();
			}
		});
		// The host's SendMCToNewLevel: the game's level transfer to the host's level.
		LoadAndInitializeLevel.StartMultiTransferSequence("Mission10_Russia");
		RunUntil(() => Application.loadedLevelName == "Mission10_Russia", 60);
		PlayerLoop.Run(5);
	}

	// The ground, the level's dialogue folder, the entrances behind their locked doors and the
	// trigger by the back entrance.
	protected static void Exterior()
	{
		GameObject.FindWithTag("InfoLevel").GetComponent<InfoLevel>().dialogueFolder = InfoLevel.DialogueName.Mission10;
		var ground = new GameObject("Ground", typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		Interactable<LevelTransitionIObject>("LevelTransitionMainEntrance").GetComponent<LevelSelector>().options = new[] { "Mission10_EchoHotel" };
		Interactable<LevelTransitionIObject>("LevelTransitionSecretEntrance").GetComponent<LevelSelector>().options = new[] { "Mission10_EchoHotel" };
		Door("MainEntranceDoor");
		Door("DoorSecretEntrance");
		Interactable<MissionObjectiveTrigger>("NearBackEntrance", go =>
		{
			go.GetComponent<MissionScriptFunction>().function = new[] { "TriggerNearBackEntrance" };
			go.GetComponent<BoxCollider>().isTrigger = true;
			go.transform.position = new Vector3(20f, 0f, 0f);
		});
	}

	// A locked security door in its frame (its keypads are elsewhere in the level).
	static void Door(string iobjectTag)
	{
		var frame = new GameObject(iobjectTag + "Frame");
		new GameObject("ObstructionTester").transform.parent = frame.transform;
		Interactable<DoorSecurity>(iobjectTag, go => go.transform.parent = frame.transform);
	}

	/// <summary>An interactable object of the level, known to the scripts by its own tag.</summary>
	protected static T Interactable<T>(string iobjectTag, Action<GameObject> setup = null) where T : InteractableObject
	{
		GameObject go = Inactive(iobjectTag, typeof(PhotonView), typeof(T));
		go.tag = "InteractableObject";
		go.GetComponent<T>().tag = iobjectTag;
		if (setup != null)
		{
			setup(go);
		}
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// A character the conversations can bind: the rig his head tracking needs, and his bind name,
	/// registered as his spawner registers it.
	/// </summary>
	internal static GameObject Character(string bindName, Vector3 position)
	{
		GameObject go = Inactive(bindName, typeof(PhotonView), typeof(Joints), typeof(HeadLookController), typeof(ConversationHeadtracking),
			typeof(AIConversationInfo), typeof(BarkController));
		new GameObject("skin_jt_m_spine01").transform.parent = go.transform;
		new GameObject("skin_jt_m_spine06").transform.parent = go.transform;
		go.GetComponent<Joints>().ReferenceJoints();
		go.GetComponent<AIConversationInfo>().BindName = bindName;
		go.SetActive(true);
		go.transform.position = position;
		go.GetComponent<AIConversationInfo>().ConversationParticipant = ConversationBindNames.RegisterBindName(bindName, go.transform);
		return go;
	}

	/// <summary>A conversation trigger of the level, its conversation from the level's folder.</summary>
	protected static ConversationSceneTrigger ConversationTrigger(string xml, Vector3 position, Action<GameObject> setup = null)
	{
		return ConversationTrigger("ConversationTrigger " + xml, xml, position, setup);
	}

	protected static ConversationSceneTrigger ConversationTrigger(string name, string xml, Vector3 position, Action<GameObject> setup = null)
	{
		GameObject go = Inactive(name, typeof(BoxCollider), typeof(ConversationSceneTrigger));
		go.transform.position = position;
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
		go.GetComponent<ConversationSceneTrigger>().XmlAsset = Resources.Load<TextAsset>("Conversations/Mission10/" + xml);
		if (setup != null)
		{
			setup(go);
		}
		go.SetActive(true);
		return go.GetComponent<ConversationSceneTrigger>();
	}

	/// <summary>The agent walks (is put) to the position; the trigger overlap is seen at the next fixed step.</summary>
	protected void MoveTo(Vector3 position, int frames)
	{
		player.transform.position = position;
		PlayerLoop.Run(frames);
	}
}

/// <summary>H: conversations, radio messages and AI barks, on the last level's dialogue folder.</summary>
public class ConversationTests : RussiaTest
{
	GameObject guard;
	ConversationSceneTrigger trigger;

	/// <summary>
	/// The exterior level with a guard (bound as SecurityGuard01, as his spawner binds him) and the
	/// proximity trigger of the guards' small talk, which the level start starts; then the level
	/// start's radio message plays out.
	/// </summary>
	void GuardsSmallTalk(int priority = 0, Action more = null, params string[] requiredKeys)
	{
		Russia(() =>
		{
			guard = Character("SecurityGuard01", new Vector3(12f, 0f, 0f));
			trigger = ConversationTrigger("GuardsSmallTalk", new Vector3(10f, 0f, 0f), go =>
			{
				go.GetComponent<ConversationSceneTrigger>().Priority = priority;
				go.GetComponent<ConversationSceneTrigger>().RequiredLocalStoryDictionaryKeys = requiredKeys;
			});
			if (more != null)
			{
				more();
			}
		});
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
	}

	/// <summary>A guard's spawner in the level, binding him under that name for the conversations.</summary>
	static void GuardSpawner(string bindName, Vector3 position)
	{
		Spawner<AISpawnerTantalus>(position).bindName = bindName;
	}

	[Fact]
	public void J53_WalkIntoConversationTrigger_PlaysLineAndSetsStoryFlag()
	{
		// The guards' small talk by a guard the level's spawner brings in.
		Russia(() =>
		{
			GuardSpawner("SecurityGuard01", new Vector3(12f, 0f, 0f));
			trigger = ConversationTrigger("GuardsSmallTalk", new Vector3(10f, 0f, 0f));
		});
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
		Assert.False(trigger.IsConversationPlaying);

		MoveTo(trigger.transform.position, 4);
		Assert.True(trigger.IsConversationPlaying);
		Assert.Equal("Quiet night, nothing to report.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Guard", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);

		PlayerLoop.Run(10);
		Assert.False(trigger.IsConversationPlaying);
		Assert.True(GlobalStoryDictionary.instance.GetBool("TalkedToGuards"));
		Assert.True(LocalStoryDictionary.instance.GetBool("GuardsSmallTalk_Played"));
		NoExceptions();
	}

	[Fact]
	public void J54_EnterRadioTrigger_PlaysRadioMessageOnce()
	{
		GameObject radio = null;
		GuardsSmallTalk(0, () =>
		{
			radio = Inactive("RadioMessageTrigger EnterBunker", typeof(BoxCollider), typeof(RadioMessageTrigger));
			radio.transform.position = new Vector3(-10f, 0f, 0f);
			radio.GetComponent<BoxCollider>().isTrigger = true;
			radio.GetComponent<RadioMessageTrigger>().radioMessageId = "EnterBunker";
			radio.SetActive(true);
		});
		Assert.True(LocalStoryDictionary.instance.GetBool("RadioMessages_Played"));
		Assert.Equal("", ConversationHUDManager.instance.radioElements.subtitleLabel.text);

		MoveTo(radio.transform.position, 3);
		Assert.Equal("You are inside. The kill house is below.", ConversationHUDManager.instance.radioElements.subtitleLabel.text);
		PlayerLoop.Run(10);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);

		MoveTo(Vector3.zero, 2);
		MoveTo(radio.transform.position, 2);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}

	[Fact]
	public void J54_GuardBarks_ShowsHisLineOverhead()
	{
		GuardsSmallTalk();

		guard.GetComponent<BarkController>().Bark(CName.AIIdle);
		PlayerLoop.Run(2);
		Assert.Equal("Another long shift.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Guard", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);
		Assert.Equal(ConversationStates.AIBarks, ConversationHandler.instance.ConversationState);
		NoExceptions();
	}

	[Fact]
	public void J53_LevelTriggerStartsConfrontation_ItsLastNodeEndsTheMission()
	{
		MissionObjectiveTrigger confrontation = null;
		Russia(() =>
		{
			Character("Grishin", new Vector3(42f, 0f, 0f));
			ConversationTrigger("ConversationTrigger Grishin", "GrishinConfrontation", new Vector3(40f, 0f, 0f));
			confrontation = Interactable<MissionObjectiveTrigger>("KillHouse", go =>
			{
				go.GetComponent<MissionScriptFunction>().function = new[] { "TriggerGrishinConfrontation" };
				go.GetComponent<BoxCollider>().isTrigger = true;
				go.transform.position = new Vector3(32f, 0f, 0f);
			});
			// The level's one intel pickup, which the mission start counts.
			Interactable<IntelPickupIObject>("Intel").transform.position = new Vector3(-30f, 0f, 0f);
		});
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
		Assert.Equal(1, InfoLevel.instance.CollectibleIntelCount);

		MoveTo(confrontation.transform.position, 5);
		Assert.Equal("So it ends here, Katya.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Grishin", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);
		Assert.True(confrontation.IsDeactivated);

		PlayerLoop.Run(40);
		Assert.True(GlobalStoryDictionary.instance.GetBool("Mission10_Done"));
		Assert.True(LocalStoryDictionary.instance.GetBool("GrishinConfrontation_Played"));
		// The done screen types its text.
		PlayerLoop.Run(120);
		Assert.Equal("Mission completed", MissionDoneScreenManager.instance.label.text);
		NoExceptions();
	}

	[Fact]
	public void J52_HotelEnd_StoresTheEvaluationsTotalAsTheLevelsIntel()
	{
		Solo("Mission10_EchoHotel", () =>
		{
			Exterior();
			// The kill house, its marker on the trigger of the confrontation.
			Interactable<MissionObjectiveTrigger>("KillHouseMarker", go =>
			{
				go.GetComponent<MissionScriptFunction>().function = new[] { "TriggerGrishinConfrontation" };
				go.GetComponent<BoxCollider>().isTrigger = true;
				go.transform.position = new Vector3(32f, 0f, 0f);
			});
			// Grishin, with the holster the level start puts his gun in.
			GameObject grishin = Character("Grishin", new Vector3(42f, 0f, 0f));
			new GameObject("skin_jt_r_secWpn01").transform.parent = grishin.transform;
			grishin.GetComponent<Joints>().ReferenceJoints();
			ConversationTrigger("ConversationTrigger Grishin", "GrishinConfrontation", new Vector3(60f, 0f, 0f));
			Interactable<IntelPickupIObject>("Intel").transform.position = new Vector3(-30f, 0f, 0f);
		});
		player = GameInfoHelper.GetMyAvatar();
		RunUntil(() => ConversationHandler.instance.AllPlaybackContexts.Count == 0, 600);
		// A node of the level's conversations marks the kill house reached; there the confrontation
		// starts, whose last node ends the mission.
		MissionObjectiveManager.instance.ExecuteScriptFunction("KillHouseReached");
		MoveTo(new Vector3(32f, 0f, 0f), 5);
		RunUntil(() => MissionEvaluationManager.instance.isShowingEvaluation, 1000);
		PlayerLoop.Run(2);
		// The two goals of the hotel count in the evaluation and in the level's stored score alike.
		Assert.Equal(20000, MissionEvaluationManager.instance.missionEvaluationResults.totalValue);
		Assert.Equal(20000, GlobalStoryDictionary.instance.GetInt("Mission10_EchoHotel_Intel"));
		Assert.Equal(20000, GlobalStoryDictionary.instance.GetInt("TotalIntelCollectedInGame"));
		NoExceptions();
	}

	[Fact]
	public void J53_ConversationTrigger_WaitsForItsStoryKey_AndPlaysOnlyOnce()
	{
		GuardsSmallTalk(0, null, "GuardsOnBreak");
		MoveTo(trigger.transform.position, 4);
		Assert.False(trigger.IsConversationPlaying);

		LocalStoryDictionary.instance.SetVariable("GuardsOnBreak", true);
		PlayerLoop.Run(4);
		Assert.True(trigger.IsConversationPlaying);
		PlayerLoop.Run(10);
		Assert.False(trigger.IsConversationPlaying);

		MoveTo(Vector3.zero, 4);
		MoveTo(trigger.transform.position, 4);
		Assert.False(trigger.IsConversationPlaying);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}

	[Fact]
	public void J54_RadioMessage_ReplacesThePlayingOne_WaitsForPriorityConversation_UnknownTagDropped()
	{
		GuardsSmallTalk(1);
		Assert.True(ConversationHandler.instance.PlayRadioMessage("Insertion"));
		PlayerLoop.Run(1);
		Assert.True(ConversationHandler.instance.PlayRadioMessage("EnterBunker"));
		PlayerLoop.Run(2);
		Assert.Equal("You are inside. The kill house is below.", ConversationHUDManager.instance.radioElements.subtitleLabel.text);
		PlayerLoop.Run(10);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);

		Assert.True(ConversationHandler.instance.PlayRadioMessage("NoSuchMessage"));
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		Assert.Contains("has no starting node with tag NoSuchMessage", errors.ToString());

		MoveTo(trigger.transform.position, 3);
		Assert.True(trigger.IsConversationPlaying);
		Assert.False(ConversationHandler.instance.PlayRadioMessage("Insertion"));
		NoExceptions();
	}

	[Fact]
	public void J54_Bark_RefusedWhenThePlayerIsFar_OrTheSameBarkJustPlayed()
	{
		GameObject far = null;
		GuardsSmallTalk(0, () =>
		{
			far = Character("SecurityGuard02", new Vector3(30f, 0f, 0f));
			far.GetComponent<BarkController>().barkBindName = "SecurityGuardA";
		});

		far.GetComponent<BarkController>().Bark(CName.AIIdle);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		guard.GetComponent<BarkController>().Bark(CName.AIIdle);
		Assert.Single(ConversationHandler.instance.AllPlaybackContexts);
		PlayerLoop.Run(10);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		guard.GetComponent<BarkController>().Bark(CName.AIIdle);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}
}
