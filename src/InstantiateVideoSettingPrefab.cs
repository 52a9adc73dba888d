/*
 * Replaces the dropdown items with one localization key per Unity quality level, made of the
 * prefix plus the level name, and attaches OptionsVideoSettings to the dropdown.
 */
using UnityEngine;

public class InstantiateVideoSettingPrefab : InstantiateDropdownListPrefab
{
	private const string LocalizationPrefix = "OptionsValueQualityPreset";

	protected new void Awake ()
	{
		base.Awake();		
				
		// Clear dropdownlist and add our options
		dropdownList.DropdownListItems.Clear();		
		for(int i = 0; i < QualitySettings.names.Length; i++)
		{
			dropdownList.DropdownListItems.Add(LocalizationPrefix+QualitySettings.names[i]);
		}
		dropdownList.gameObject.AddComponent<OptionsVideoSettings>();		
	}	
}
