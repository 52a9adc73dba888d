/*
 * Wall switch that toggles every light connected through its event tag. Each Action flips
 * switchCurrentPosition, shows the matching switch mesh locally and through a buffered RPC, then
 * calls TriggerAction on each connected light that is not Broken. FirstStart gathers the lights
 * and applies the initial position.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightSwitchIObjectManager : InteractableObject 
{
	public GameObject OnSwitch;
	public GameObject OffSwitch;
	public bool switchCurrentPosition;

	private List<InteractableObject> connectedLights;

	public override void FirstStart()
	{
		type = InteractableObjectType.LightSwitch;
		// Without a tag, connectedLights stays null and TriggerEvent only logs an error.
		if (eventTag != string.Empty) 
		{	
			connectedLights = GetEventObjects();
		} 
		else 
		{			
			Debug.LogError("Tag is event for this switch: " + gameObject.name);
		}
		SwitchPosition(switchCurrentPosition);
	}

	private void SwitchPositionAndReplicate(bool switchPosition)
	{
		SwitchPosition(switchPosition);
		// OthersBuffered means players who join later also receive the last position.
		photonView.RPC ("SwitchPosition", PhotonTargets.OthersBuffered,switchPosition);
	}

	[RPC]
	private void SwitchPosition(bool switchPosition){
		
		// false shows the OnSwitch mesh; true shows the OffSwitch mesh.
		if(switchPosition == false)
		{
			OffSwitch.GetComponent<MeshRenderer>().enabled = false;
			OnSwitch.GetComponent<MeshRenderer>().enabled = true;
		}
		else if(switchPosition == true)
		{
			OffSwitch.GetComponent<MeshRenderer>().enabled = true;
			OnSwitch.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	public override void InitAfterLoading()
	{
	}

	public override void TriggerActionFromMC(){
	}

	public override void TriggerAction(bool isholding=false)
	{
		Action();
	}

	public override void Action(int aiViewID = -1000)
	{
		switchCurrentPosition = !switchCurrentPosition;
		
		SwitchPositionAndReplicate(switchCurrentPosition);
		TriggerEvent();
	}

	// trigger event
	public override void TriggerEvent(){
		if (connectedLights != null) {
			for(int i=0; i<connectedLights.Count; i++)
			{
				// Entries are cast to LightIObjectManager. Each light flips its own state, so
				// lights that start out of step stay out of step, and broken ones are skipped.
				if((connectedLights[i] as LightIObjectManager).CurrentState != LightIObjectManager.LighManagerStates.Broken)
				{
					connectedLights[i].TriggerAction(false);
				}
				else Debug.LogError("Light is broken");
			}
		}else 
			Debug.LogError ("Event Tag not found");
	}

	public override void SendPromptMessage()
	{
		// Shows the light-switch prompt while the player is in range.
		PromptManager.instance.EnqueuePrompt(gameObject,GamePrompts.SwitchLight,false);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(gameObject,false,true);
	}
}
