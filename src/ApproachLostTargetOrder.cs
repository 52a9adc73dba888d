/*
 * Order subtype with no state of its own; both constructors only forward their arguments to Order.
 */
using UnityEngine;

[System.Serializable]
public class ApproachLostTargetOrder : Order
{
	public ApproachLostTargetOrder(Order followUpOrder)
		: base(followUpOrder)
	{
	}

	public ApproachLostTargetOrder(SaveDictionary saveDictionary, string prefix)
		: base(saveDictionary, prefix)
	{
	}
}
