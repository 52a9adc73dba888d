/*
 * Order subtype with no own state; its constructors forward either a follow-up order or saved data
 * to Order.
 */
using System;
using UnityEngine;

[System.Serializable]
public class OverwatchOrder : Order
{
	public OverwatchOrder(Order followUpOrder)
		: base(followUpOrder)
	{
	}

	public OverwatchOrder(SaveDictionary saveDictionary, string prefix)
		: base(saveDictionary, prefix)
	{
	}
}
