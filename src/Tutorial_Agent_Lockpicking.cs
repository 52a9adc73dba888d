/*
 * Two-step lockpicking tutorial: the first trigger entry supplies the door and enters First with
 * its prompt; once the lockpicking HUD shows, that prompt fades and the state steps to Second with
 * the next prompt. In any state, a tick that finds the door unlocked finishes the objective.
 */
using UnityEngine;

public class Tutorial_Agent_Lockpicking : TutorialObjectiveLogicWithStates
{
	private DoorManager doorManager;
	
	private bool hasInitialized = false;
	
	public Tutorial_Agent_Lockpicking (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		if(!hasInitialized)
		{
			// This is an explicit cast, so an event object that is not a DoorManager throws
			// InvalidCastException.
			doorManager = (DoorManager) objectiveTrigger.GetEventObject();
			Debug.Log("Got door manager " + doorManager);
			ChangeState(State.First);
			hasInitialized = true;
		}
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer ();
		
		if(state == State.First)
		{
			if(LockPickingHUD.instance.IsVisible)
				ClosePromptAfterFadeOut();
		}
		
		// There is no door before the first trigger entry, so only the HUD check can run until
		// then.
		if(doorManager == null)
			return;
		
		if(!doorManager.Locked)
			FinishAfterFadeOut();
	}
	
	protected override void ChangeState (State newState)
	{
		base.ChangeState(newState);
		
		switch(newState)
		{	
			case State.First:
				CreatePrompt(PopupButton.None, "PromptAgentLockpicking1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				CreatePrompt(PopupButton.None, "PromptAgentLockpicking2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
