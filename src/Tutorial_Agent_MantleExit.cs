/*
 * Shows the prompt on the first entry of the EnterMantleExit trigger; entering ExitMantleExit
 * disables every door tagged SkipTutorial, collected at construction, and then finishes. Triggers
 * with other tags are only deactivated.
 */
using System.Collections.Generic;

public class Tutorial_Agent_MantleExit : TutorialObjectiveLogic
{
	private bool hasCreatedPrompt = false;
	
	private List<DoorManager> allDoorManagers = new List<DoorManager>();
	
	public Tutorial_Agent_MantleExit (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		allDoorManagers = MiscUtils.GetInteractableObjectsByTag<DoorManager>("SkipTutorial");
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		if(objectiveTrigger.tag == "EnterMantleExit")
		{
			if(!hasCreatedPrompt)
			{
				CreatePrompt(PopupButton.None, "PromptAgentMantleExit", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				hasCreatedPrompt = true;
				AnnounceLogicStarted();
			}
		}
		else if(objectiveTrigger.tag == "ExitMantleExit")
		{					
			SetDoorActive(false);
			FinishAfterFadeOut();
		}
	}
	
	/// <summary>
	/// For each door, sets IsDeactivated to the opposite of isActive and toggles the collider of
	/// the InteractableObjectTrigger under the door's parent; disabling also removes the door's
	/// prompt message.
	/// </summary>
	private void SetDoorActive (bool isActive)
	{
		for(int i = 0; i < allDoorManagers.Count; i++)
		{
			allDoorManagers[i].IsDeactivated = !isActive;
			allDoorManagers[i].transform.parent.GetComponentInChildren<InteractableObjectTrigger>().collider.enabled = isActive;
			if(!isActive)
				allDoorManagers[i].RemovePromptMessage();
		}
	}
}
