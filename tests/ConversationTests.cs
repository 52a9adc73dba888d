using UnityEngine;
using Xunit;

/// <summary>H: conversations, radio messages and AI barks, on the last level's dialogue folder.</summary>
public class ConversationTests : MissionSceneTest
{
	GameObject guard;

	/// <summary>A character the conversations can bind: the rig head tracking needs, and his bind name.</summary>
	internal static GameObject Character(string bindName, Vector3 position)
	{
		GameObject go = Tagged("AI", typeof(PhotonView), typeof(Joints), typeof(HeadLookController), typeof(ConversationHeadtracking),
			typeof(AIConversationInfo), typeof(BarkController));
		go.name = bindName;
		Rig(go);
		go.GetComponent<AIConversationInfo>().BindName = bindName;
		go.SetActive(true);
		go.transform.position = position;
		go.GetComponent<AIConversationInfo>().ConversationParticipant = ConversationBindNames.RegisterBindName(bindName, go.transform);
		return go;
	}

	static ConversationSceneTrigger ConversationTrigger(string name, string xml, Vector3 position, int priority = 0, params string[] requiredKeys)
	{
		GameObject go = Inactive(name, typeof(BoxCollider), typeof(ConversationSceneTrigger));
		go.GetComponent<ConversationSceneTrigger>().Priority = priority;
		go.GetComponent<ConversationSceneTrigger>().RequiredLocalStoryDictionaryKeys = requiredKeys;
		go.transform.position = position;
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
		go.GetComponent<ConversationSceneTrigger>().XmlAsset = Resources.Load<TextAsset>("Conversations/Mission10/" + xml);
		go.SetActive(true);
		return go.GetComponent<ConversationSceneTrigger>();
	}

	/// <summary>
	/// The exterior level with a guard (bound as SecurityGuard01, as his spawner binds him) and the
	/// proximity trigger of the guards' small talk, started as the level start starts them.
	/// </summary>
	ConversationSceneTrigger GuardsSmallTalk(int priority = 0, params string[] requiredKeys)
	{
		MissionScene("Mission10_Russia", InfoLevel.DialogueName.Mission10, Objective.MissionType.Story);
		guard = Character("SecurityGuard01", new Vector3(12f, 0f, 0f));
		ConversationSceneTrigger trigger = ConversationTrigger("ConversationTrigger Guards", "GuardsSmallTalk", new Vector3(10f, 0f, 0f), priority, requiredKeys);
		ConversationHandler.instance.OnDialogueFolderDetermined();
		trigger.StartLevel();
		return trigger;
	}

	[Fact]
	public void J53_WalkIntoConversationTrigger_PlaysLineAndSetsStoryFlag()
	{
		ConversationSceneTrigger trigger = GuardsSmallTalk();
		PlayerLoop.Run(2);
		Assert.False(trigger.IsConversationPlaying);

		player.transform.position = trigger.transform.position;
		PlayerLoop.Run(4);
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
		GuardsSmallTalk();
		GameObject go = Inactive("RadioMessageTrigger Insertion", typeof(BoxCollider), typeof(RadioMessageTrigger));
		go.transform.position = new Vector3(-10f, 0f, 0f);
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<RadioMessageTrigger>().radioMessageId = "Insertion";
		go.SetActive(true);
		PlayerLoop.Run(2);
		Assert.Equal("", ConversationHUDManager.instance.radioElements.subtitleLabel.text);

		player.transform.position = go.transform.position;
		PlayerLoop.Run(3);
		Assert.Equal("You are at the compound. Find a way in.", ConversationHUDManager.instance.radioElements.subtitleLabel.text);
		PlayerLoop.Run(10);
		Assert.True(LocalStoryDictionary.instance.GetBool("RadioMessages_Played"));
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);

		player.transform.position = Vector3.zero;
		PlayerLoop.Run(2);
		player.transform.position = go.transform.position;
		PlayerLoop.Run(2);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}

	[Fact]
	public void J54_GuardBarks_ShowsHisLineOverhead()
	{
		GuardsSmallTalk();
		player.transform.position = new Vector3(0f, 0f, 0f);
		PlayerLoop.Run(2);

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
		RussiaExterior();
		Character("Grishin", new Vector3(42f, 0f, 0f));
		ConversationTrigger("ConversationTrigger Grishin", "GrishinConfrontation", new Vector3(40f, 0f, 0f));
		MissionObjectiveTrigger confrontation = Interactable<MissionObjectiveTrigger>("KillHouse", go =>
		{
			go.GetComponent<MissionScriptFunction>().function = new[] { "TriggerGrishinConfrontation" };
			go.GetComponent<BoxCollider>().isTrigger = true;
			go.transform.position = new Vector3(32f, 0f, 0f);
		});
		// The level's one intel pickup, as MissionFlowManager.StartFlow counts it.
		InfoLevel.instance.CollectibleIntelCount = 1;
		StartObjectives();
		PlayerLoop.Run(10);

		player.transform.position = confrontation.transform.position;
		PlayerLoop.Run(4);
		Assert.Equal("So it ends here, Katya.", ConversationHUDManager.instance.overheadElements.subtitleLabel.text);
		Assert.Equal("Grishin", ConversationHUDManager.instance.overheadElements.speakerNameLabel.text);
		Assert.True(confrontation.IsDeactivated);

		PlayerLoop.Run(40);
		Assert.True(GlobalStoryDictionary.instance.GetBool("Mission10_Done"));
		Assert.True(LocalStoryDictionary.instance.GetBool("GrishinConfrontation_Played"));
		Assert.Equal("Mission completed", Get<MissionDoneScreenManager>("MissionDoneScreen").label.text);
		NoExceptions();
	}

	[Fact]
	public void J53_ConversationTrigger_WaitsForItsStoryKey_AndPlaysOnlyOnce()
	{
		ConversationSceneTrigger trigger = GuardsSmallTalk(0, "GuardsOnBreak");
		player.transform.position = trigger.transform.position;
		PlayerLoop.Run(4);
		Assert.False(trigger.IsConversationPlaying);

		LocalStoryDictionary.instance.SetVariable("GuardsOnBreak", true);
		PlayerLoop.Run(4);
		Assert.True(trigger.IsConversationPlaying);
		PlayerLoop.Run(10);
		Assert.False(trigger.IsConversationPlaying);

		player.transform.position = Vector3.zero;
		PlayerLoop.Run(4);
		player.transform.position = trigger.transform.position;
		PlayerLoop.Run(4);
		Assert.False(trigger.IsConversationPlaying);
		Assert.Empty(ConversationHandler.instance.AllPlaybackContexts);
		NoExceptions();
	}

	[Fact]
	public void J54_RadioMessage_ReplacesThePlayingOne_WaitsForPriorityConversation_UnknownTagDropped()
	{
		ConversationSceneTrigger trigger = GuardsSmallTalk(1);
		PlayerLoop.Run(2);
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

		player.transform.position = trigger.transform.position;
		PlayerLoop.Run(3);
		Assert.True(trigger.IsConversationPlaying);
		Assert.False(ConversationHandler.instance.PlayRadioMessage("Insertion"));
		NoExceptions();
	}

	[Fact]
	public void J54_Bark_RefusedWhenThePlayerIsFar_OrTheSameBarkJustPlayed()
	{
		GuardsSmallTalk();
		GameObject far = Character("SecurityGuard02", new Vector3(30f, 0f, 0f));
		far.GetComponent<BarkController>().barkBindName = "SecurityGuardA";
		player.transform.position = Vector3.zero;
		PlayerLoop.Run(2);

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
