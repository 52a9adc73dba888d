/*
 * Shows the movement prompt on start and announces it; the first trigger entry fades it and
 * finishes, and later entries start no second fade.
 */
using UnityEngine;

public class Tutorial_Agent_Movement : TutorialObjectiveLogic
{
	public Tutorial_Agent_Movement (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		
	}
	
	public override void OnStart ()
	{
		base.OnStart();
		CreatePrompt(PopupButton.None, "PromptAgentMovement", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
		AnnounceLogicStarted();
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		FinishAfterFadeOut();
	}
}
