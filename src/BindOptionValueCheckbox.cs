/*
 * Keeps a bool setting and the child LACheckbox in step both ways. User toggles write the setting
 * and invoke the OptionsMenuController method named by controllerName. The setting's ValueChanged
 * event updates the checkbox.
 */
using System.Linq;
using UnityEngine;

public class BindOptionValueCheckbox : BindOptionValue
{
	private LACheckbox checkbox;
	private bool initialized = false;
	private bool isForceUpdating;

	protected void Start()
	{
		//Base call
		base.Start();

		//Get Checkbox
		checkbox = GetComponentInChildren<LACheckbox>();
		checkbox.Set(bool.Parse(Get().ToString()));
		checkbox.CheckboxStateChanged += SaveCheckboxValue;

		initialized = true;

		//Register Eventhandler
		SectionTuple section = GetSection();
		((GameOptions.SettingBool)GetSetting(section).optionsSetting).ValueChanged += OnValueChanged;
	}

	private void OnDestroy()
	{
		if (!initialized)
			return;

		SectionTuple section = GetSection();
		((GameOptions.SettingBool)GetSetting(section).optionsSetting).ValueChanged -= OnValueChanged;
	}

	public void SaveCheckboxValue(bool newState)
	{
		// OnValueChanged sets this flag, so the next call returns without writing the setting or
		// calling the controller a second time.
		if (isForceUpdating)
		{
			isForceUpdating = false;
			return;
		}

		if (initialized)
		{
			Set(checkbox.value);

			//Call the connected method
			var method =
					GetControllerMethods()
						.Where(controllerMethod => controllerMethod.Name == controllerName)
						.FirstOrDefault();
			method.Invoke(OptionsMenuController.instance, new object[] { checkbox.value });
		}
	}

	//Eventhandler for short time ui adjustments while setting is changed.
	private void OnValueChanged(bool value)
	{
		isForceUpdating = true;
		checkbox.Set(value);
	}
}
