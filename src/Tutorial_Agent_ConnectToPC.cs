/*
 * Teaches connecting to the PC tagged NewWarehouseDomain: the first trigger entry shows the prompt
 * and announces the start, and any tick that finds the PC in ModemPlaced state fades the prompt
 * and finishes.
 */
using UnityEngine;

public class Tutorial_Agent_ConnectToPC : TutorialObjectiveLogic
{
	private PCInteractableObject pc;
	
	private bool hasCreatedPrompt = false;
	
	public Tutorial_Agent_ConnectToPC (Objective.Owner owner, string objectiveId) : base (owner, objectiveId)
	{
		pc = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject>("NewWarehouseDomain");
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		// Later trigger entries neither repeat the prompt nor announce again.
		if(!hasCreatedPrompt)
		{
			CreatePrompt(PopupButton.None, "PromptAgentConnectToPC", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
			hasCreatedPrompt = true;
			AnnounceLogicStarted();
		}
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer();
		// wait until plugged in
		if(pc.pcState == PCInteractableObject.PCStates.ModemPlaced)
			FinishAfterFadeOut();
	}
}
