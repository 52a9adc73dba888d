/*
 * Adds a step state to tutorial logic: entering First announces the start, and each
 * ClosePromptAfterFadeOut advances the state by one once MissionObjectiveManager reports the fade
 * done, resetting timeActive unless the objective has finished.
 */
using UnityEngine;

public abstract class TutorialObjectiveLogicWithStates : TutorialObjectiveLogic
{
	protected enum State
	{
		First,
		Second,
		Third,
		Fourth,
		Fifth
	}	
	
	/// <summary>
	/// Starts as First, the enum default, before any ChangeState call.
	/// </summary>
	protected State state;
	
	public TutorialObjectiveLogicWithStates (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		
	}
	
	protected virtual void ChangeState (State newState)
	{		
		state = newState;
		if(newState == State.First)
			AnnounceLogicStarted();
	}
	
	public override void ClosePromptAfterFadeOut ()
	{
		base.ClosePromptAfterFadeOut();
		MissionObjectiveManager.instance.FadeOutFinished += IncrementStateOnFadeOutFinished;
	}
	
	private void IncrementStateOnFadeOutFinished ()
	{
		MissionObjectiveManager.instance.FadeOutFinished -= IncrementStateOnFadeOutFinished;
		
		if(!hasFinished)
		{
			ChangeState(++state);
			timeActive = 0.0f;
		}
	}
}
