/*
 * Spawns the UI prefab through the base class, hands the configured item list to its DropdownList,
 * then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class InstantiateDropdownListPrefab : InstantiateUIPrefab
{
	public List<string> dropdownListItems;
	protected DropdownList dropdownList;

    protected override void Awake ()
	{
		base.Awake();
		dropdownList = child.GetComponentInChildren<DropdownList>();
		dropdownList.DropdownListItems = dropdownListItems;
        Destroy(this);
	}	
}
