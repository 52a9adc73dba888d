using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loadout picked in mission selection: the chosen weapons, magazines and gadgets, each list
/// in the order the items were added.
/// </summary>
public class ItemSelectionManager : MonoBehaviour
{
	public List<ItemEntry> WeaponsList = new List<ItemEntry>();
	public List<ItemEntry> AmmunitionList = new List<ItemEntry>();
	public List<ItemEntry> GadgetList = new List<ItemEntry>();

	public event Action<ItemSelectionManager, ItemEntry> OnItemAdded;
	public event Action<ItemSelectionManager, ItemEntry> OnItemRemoved;

	public void AddItem(ItemEntry itemEntry)
	{
		GetList(itemEntry).Add(itemEntry);
		if (OnItemAdded != null)
		{
			OnItemAdded(this, itemEntry);
		}
	}

	public void RemoveItem(ItemEntry itemEntry)
	{
		if (GetList(itemEntry).Remove(itemEntry) && OnItemRemoved != null)
		{
			OnItemRemoved(this, itemEntry);
		}
	}

	private List<ItemEntry> GetList(ItemEntry itemEntry)
	{
		if (itemEntry is WeaponEntry)
		{
			return WeaponsList;
		}
		if (itemEntry is AmmoEntry)
		{
			return AmmunitionList;
		}
		return GadgetList;
	}
}
