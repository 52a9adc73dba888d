/*
 * Fills the spawned dropdown with untranslated lines for each screen resolution of at least 1024
 * by 768, replacing the inspector item list.
 */
using UnityEngine;

public class InstantiateResolutionPrefab : InstantiateDropdownListPrefab
{
	protected new void Awake ()
	{
		base.Awake();		
		
		dropdownList.DropdownListItems.Clear();
		dropdownList.translateItems = false;
		for(int i = 0; i < Screen.resolutions.Length; i++)
		{
			if(Screen.resolutions[i].width >= 1024 && Screen.resolutions[i].height >= 768){
				dropdownList.DropdownListItems.Add(ResolutionINI.ToOptionsLine( Screen.resolutions[i]));
			}
		}
        Destroy(this);
	}	
}
