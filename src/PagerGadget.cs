/*
 * Throwable gadget whose prefab path is fixed to Items/Gadgets/Pager instead of derived from
 * gadgetType; activation otherwise defers to the base class.
 */
using UnityEngine;

public class PagerGadget : PlayerGadget {

	public PagerGadget() {
		this.IsThrowable = true;
	}

	public override string GetCurrentPrefabString() {
		return PrefabString;
	}

	public static string PrefabString {
		get {
			return gadgetsPrefabPath + "Pager";
		}
	}

	public override void ActivateAction(GameObject gadget) {
		base.ActivateAction(gadget);
		if(gadget != null)
		{

		}
		else
		{
			Debug.LogError("Pager null ");
		}
	}
	
	void WaitAndActivatePager() {

	}
}
