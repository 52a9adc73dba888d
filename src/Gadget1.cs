/*
 * Gadget whose activation runs the base action and then logs an error-level line.
 */
using UnityEngine;

public class Gadget1 : PlayerGadget 
{
	public Gadget1()
	{
	}

	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);
        
		Debug.LogError("Gadget 1 activated");

	}

}
