/*
 * Shows the mantle prompt on the first entry of a trigger tagged EnterMantleSkip and finishes once
 * the avatar's ClimbController reports climbing, a check that runs every tick even before the
 * prompt appears.
 */
using UnityEngine;

public class Tutorial_Agent_Mantle : TutorialObjectiveLogic
{
	private bool hasCreatedPrompt = false;
	
	public Tutorial_Agent_Mantle (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer ();
		
		// The component is looked up anew on each tick.
		if(GameInfoHelper.GetMyAvatar().GetComponentInChildren<ClimbController>().IsClimbing)
			FinishAfterFadeOut();
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		if(!hasCreatedPrompt && objectiveTrigger.tag == "EnterMantleSkip")
		{
			CreatePrompt(PopupButton.None, "PromptAgentMantle", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
			hasCreatedPrompt = true;
			AnnounceLogicStarted();
		}
	}
}
