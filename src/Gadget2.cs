/*
 * Gadget whose activation runs the base action and then logs an error-level line.
 */
using UnityEngine;

public class Gadget2 : PlayerGadget 
{
	public Gadget2()
	{
	}

	public override void ActivateAction(GameObject gadget)
	{
		base.ActivateAction(gadget);
		Debug.LogError("Gadget 2 activated");

	}

}
