/*
 * Security-door tutorial: the first trigger entry takes the keypad from the trigger and the door
 * from the keypad, then enters First with its prompt. In First, opening the keypad HUD, or the
 * door opening by other means, fades the prompt and steps to Second, which shows no prompt itself.
 * In Second, RunTimer shows the prompt again while the keypad HUD is closed, closes it while the
 * HUD is open, and finishes when the door opens.
 */
using UnityEngine;
using System.Linq;

public class Tutorial_Agent_SecurityDoor: TutorialObjectiveLogicWithStates
{
	private DoorSecurity doorSecurity;

	private SecurityKeyPad securityKeyPad;

	private bool hasInitialized = false;
	
	private bool hasCreatedSecondPrompt = false;
	
	KeyPadNumHUDHandler keyPadNumHUDHandler;
	
	public Tutorial_Agent_SecurityDoor (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		GameObject agentHUD = GameObject.FindGameObjectWithTag("AgentHUDElements");
		// Passing true includes inactive children, so the handler is found even while its object
		// is inactive.
		keyPadNumHUDHandler = agentHUD.GetComponentsInChildren<KeyPadNumHUDHandler>(true).FirstOrDefault();
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{	
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		if(!hasInitialized)
		{
			if(securityKeyPad == null)
				securityKeyPad = (SecurityKeyPad) objectiveTrigger.GetEventObject();
			
			if(doorSecurity == null && securityKeyPad != null)
					doorSecurity = (DoorSecurity) securityKeyPad.GetEventObject();
			
			ChangeState(State.First);
			hasInitialized = true;
		}
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer ();
		
		if(state == State.First)
		{
			// if hacker opened screen the door is opened through this network interaction
			if(keyPadNumHUDHandler.gameObject.activeSelf
				|| (doorSecurity != null && doorSecurity.CurrentDoorState == DoorState.Opened))
				ClosePromptAfterFadeOut();
		}
		
		if(!hasCreatedSecondPrompt && state == State.Second && !keyPadNumHUDHandler.gameObject.activeSelf)
		{
			CreatePrompt(PopupButton.None, "PromptAgentSecurityDoor1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
			hasCreatedSecondPrompt = true;
		}
		
		if(hasCreatedSecondPrompt && state == State.Second && keyPadNumHUDHandler.gameObject.activeSelf)
		{
			ClosePrompt();
			// Clearing the flag lets the prompt come back the next time the HUD closes; this close
			// raises ClosedPrompt because the objective isn't finished.
			hasCreatedSecondPrompt = false;
		}
		
		if(state == State.Second && doorSecurity != null && doorSecurity.CurrentDoorState == DoorState.Opened)
			FinishAfterFadeOut();
	}
	
	protected override void ChangeState (State newState)
	{
		base.ChangeState(newState);
		
		switch(newState)
		{
			case State.First:
				CreatePrompt(PopupButton.None, "PromptAgentSecurityDoor1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				break;
			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
