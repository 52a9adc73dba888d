/*
 * Shows the PC's alternate map icon while the linked computer is in the Hacked state, and leaves
 * clicks to the base icon.
 */
using UnityEngine;

public class SetPCIcon : SetMapIcon 
{


	private PCInteractableObject computer;
	
	
	protected override bool IsAlternateState()
	{
		computer = (PCInteractableObject)interactableObject;

		if(computer.HackState == PCInteractableObject.PCHackStates.Hacked) {
            return true;
        }
        return false;

	}


	
	public override void ClickEvent ()
	{
		base.ClickEvent ();
	}


}
