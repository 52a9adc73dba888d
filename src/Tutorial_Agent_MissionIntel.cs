/*
 * Two-step intel tutorial: construction locks the door tagged ExitMissionIntel, OnStart enters
 * First with its prompt, and the first trigger entry in First fades that prompt so the state steps
 * to Second with the next prompt. From either step, a tick that sees IntelObtained above zero
 * unlocks the door and finishes.
 */
using UnityEngine;

public class Tutorial_Agent_MissionIntel : TutorialObjectiveLogicWithStates
{
	private bool hasCreatedPrompt = false;

	public Tutorial_Agent_MissionIntel (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		SetDoorActive(false);
	}
	
	public override void OnStart ()
	{
		base.OnStart();
		ChangeState(State.First);
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		// The flag marks that the fade was started, so entries during the fade, while the state is
		// still First, don't start another.
		if(state == State.First && !hasCreatedPrompt)
		{
			ClosePromptAfterFadeOut();
			hasCreatedPrompt = true;
		}
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer();
		if(FootprintManager.instance.IntelObtained > 0)
		{
			SetDoorActive(true);
			FinishAfterFadeOut();
		}
	}
	
	/// <summary>
	/// Looks the door up on each call; IsDeactivated is set to the opposite of isActive and the
	/// trigger collider to isActive.
	/// </summary>
	private void SetDoorActive (bool isActive)
	{
		InteractableObject doorMissionIntel = MiscUtils.GetFirstInteractableObjectByTag("ExitMissionIntel");	
		doorMissionIntel.IsDeactivated = !isActive;
		doorMissionIntel.transform.parent.GetComponentInChildren<InteractableObjectTrigger>().collider.enabled = isActive;
	}
	
	protected override void ChangeState (State newState)
	{
		base.ChangeState(newState);
		
		switch(newState)
		{
			case State.First:
				CreatePrompt(PopupButton.None, "PromptAgentMissionIntel1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				CreatePrompt(PopupButton.None, "PromptAgentMissionIntel2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				break;
			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
