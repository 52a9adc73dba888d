/*
 * Order subtype that adds no state of its own.
 */
using UnityEngine;

[System.Serializable]
public class HeatMapInvestigationOrder : Order
{
	/// <summary>
	/// Passes null to Order, so no follow-up order is given.
	/// </summary>
	public HeatMapInvestigationOrder()
		: base(null)
	{
	}

	public HeatMapInvestigationOrder(SaveDictionary saveDictionary, string prefix)
		: base(saveDictionary, prefix)
	{
	}
}
