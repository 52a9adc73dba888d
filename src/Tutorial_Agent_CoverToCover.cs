/*
 * Two-step cover tutorial: OnStart enters First with its prompt; when a tick finds the avatar's
 * AgentCoverController in cover, the prompt fades and the state steps to Second, which shows the
 * next prompt. A trigger entered in Second then finishes the objective.
 */
using UnityEngine;

public class Tutorial_Agent_CoverToCover : TutorialObjectiveLogicWithStates
{
	private bool hasBeenInCover = false;
	
	AgentCoverController agentCoverController;

	public Tutorial_Agent_CoverToCover (Objective.Owner owner, string objectiveId) : base (owner, objectiveId)
	{	
		agentCoverController = GameInfoHelper.GetMyAvatar().GetComponent<AgentCoverController>();
	}

	public override void OnStart()
	{
		base.OnStart();
		ChangeState(State.First);		
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer();
		
		// isFading blocks Timer during the fade, so this fade starts once per step.
		if(state == State.First)
		{
			if(agentCoverController.inCover)
				ClosePromptAfterFadeOut();
		}
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		// Triggers entered during First are only deactivated.
		if(state == State.Second)
			FinishAfterFadeOut();
	}
	
	protected override void ChangeState (State newState)
	{
		base.ChangeState(newState);
		
		switch(newState)
		{
			case State.First:
				CreatePrompt(PopupButton.None, "PromptAgentCoverToCover1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				CreatePrompt(PopupButton.None, "PromptAgentCoverToCover2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;	
			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
