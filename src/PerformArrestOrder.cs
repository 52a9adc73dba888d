/*
 * Order subtype with no state of its own.
 */
using UnityEngine;

[System.Serializable]
public class PerformArrestOrder : Order
{
	/// <summary>
	/// Passes null to Order, so no follow-up order is chained.
	/// </summary>
	public PerformArrestOrder()
		: base(null)
	{
	}

	public PerformArrestOrder(SaveDictionary saveDictionary, string prefix)
		: base(saveDictionary, prefix)
	{
	}
}
