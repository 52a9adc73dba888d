/*
 * Interaction point for calling the elevator to a floor: triggering it raises
 * CallingElevatorEvent, which ElevatorFloorManager subscribes to, and it queues or removes its own
 * prompt through PromptManager.
 */
using UnityEngine;

public class ElevatorCallPanel : InteractableObject {

    #region Delegates

    public delegate void CallingElevator();
    public event CallingElevator CallingElevatorEvent;

    #endregion

    public override void FirstStart()
    { }

    public override void InitAfterLoading()
    { }

    public override void TriggerActionFromMC()
    { }

    public override void TriggerAction(bool isholding=false)
    {
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        // With no subscribers the event is null and the call does nothing.
        if (CallingElevatorEvent != null)
            CallingElevatorEvent();
    }

    public override void SendPromptMessage(){
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.ElevatorCallElevator, false);
        
    }
    
    public override void RemovePromptMessage(){
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
