using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Binds the resolution dropdown, whose items are "widthxheight at rateHz" lines.
/// </summary>
public class BindOptionValueResolution : BindOptionValue
{
	private DropdownList dropdownList;
	private bool initialized = false;
	
	private void Start()
	{
		dropdownList = GetComponentInChildren<DropdownList>();

		var resolutionToSelect = (Resolution)Get();

		int i;
		bool foundIndex = TryGetResolutionDropdownIndex(out i, resolutionToSelect);
		//if the previously used resolution is not in the list (may have changed due to an update)
		//try to use the current one, if that exists
		if (!foundIndex)
		{
			foundIndex = TryGetResolutionDropdownIndex(out i, Screen.currentResolution);
			if (foundIndex)
			{
				// The fallback is written to the setting and applied right away, before
				// initialized is set.
				SetDropdownValueInternal(i);
			}
		}

		if(foundIndex)
		{
			dropdownList.SelectItem(i);
		}

		//if even the current resolution is not in the list (may happen in some odd cases)
		//say the resolution is custom. If the user clicks into the list, it will properly show 
		//the current resolution
		if(dropdownList.DropdownListItems.Count > 0 && !foundIndex)
		{
			dropdownList.DefaultLabel.text = LocalizationGUI.instance.Localized_Data["DropdownListCustom"];
		}
		
		dropdownList.DropdownChanged += SetDropdownValue;

		initialized = true;
	}
 
 	/// <summary>
 	/// Tries to get the resolution dropdown index.
	/// </summary>
	/// <returns><c>true</c>, if resolution dropdown index was gotten, <c>false</c> otherwise.</returns>
	/// <param name="i">The found index.</param>
	/// <param name="resolutionToSelect">The resolution to find the dropdown item for.</param>
	private bool TryGetResolutionDropdownIndex(out int i, Resolution resolutionToSelect)
	{
		i = 0;
		// Matches width, height and refresh rate; on failure i ends equal to the item count.
		while (i < dropdownList.DropdownListItems.Count)
		{
			var resolution = ResolutionINI.ParseOptionsLine(dropdownList.DropdownListItems[i]);
			if (resolution.width == resolutionToSelect.width &&
				resolution.height == resolutionToSelect.height &&
				resolution.refreshRate == resolutionToSelect.refreshRate)
			{
				return true;
			}

			++i;
		}

		return false;
	}

	//Eventhandler for short time ui adjustments while setting is changed.
	private void OnValueChanged(int value)
	{
		dropdownList.UpdateSelectedItemTo(value);
	}
	
	/// <summary>
	/// Sets the resolution to use. Will not be called when the component is initializing.
	/// </summary>
	/// <param name="val">The dropdown index into the DropdownListItems</param>
	public void SetDropdownValue(int val)
	{
		if (initialized)
		{
			SetDropdownValueInternal(val);
		}
	}

	/// <summary>
	/// Sets the resolution to use.
	/// </summary>
	/// <param name="val">The dropdown index into the DropdownListItems</param>
	private void SetDropdownValueInternal(int val)
	{
			string resString = dropdownList.DropdownListItems[val];
			var resolution = ResolutionINI.ParseOptionsLine(resString);
			Set(resolution);

			//Call the connected method
			var method =
					GetControllerMethods()
						.Where(controllerMethod => controllerMethod.Name == controllerName)
						.FirstOrDefault();
			method.Invoke(OptionsMenuController.instance, new object[] {resolution});
	}
}
