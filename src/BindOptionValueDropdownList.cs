/*
 * Binds an int setting to the child DropdownList by item index. User picks write the setting and
 * invoke the OptionsMenuController method named by controllerName. The setting's ValueChanged
 * event moves the selection.
 */
using System.Linq;
using UnityEngine;

public class BindOptionValueDropdownList : BindOptionValue
{
	private DropdownList dropdownList;
	private bool initialized = false;

	protected void Start()
	{
		//Base call
		base.Start();

		//Get dropdownList
		dropdownList = GetComponentInChildren<DropdownList>();
		// The stored value passes through ToString and int.Parse, so it must print as an integer.
		dropdownList.SelectItem(int.Parse(Get().ToString()));
		dropdownList.DropdownChanged += SetDropdownValue;

		initialized = true;

		//Register Eventhandler
		SectionTuple section = GetSection();
		((GameOptions.SettingInt)GetSetting(section).optionsSetting).ValueChanged += OnValueChanged;
	}

	private void OnDestroy()
	{
		if (!initialized)
			return;

		SectionTuple section = GetSection();
		((GameOptions.SettingInt)GetSetting(section).optionsSetting).ValueChanged -= OnValueChanged;
	}

	//Eventhandler for short time ui adjustments while setting is changed.
	private void OnValueChanged(int value)
	{
		dropdownList.UpdateSelectedItemTo(value);
	}
	
	public void SetDropdownValue(int val)
	{
		if (initialized)
		{
			Set(val);

			//Call the connected method
			var method =
					GetControllerMethods()
						.FirstOrDefault(controllerMethod => controllerMethod.Name == controllerName);
			method.Invoke(OptionsMenuController.instance, new object[] {val});
		}
	}
}
