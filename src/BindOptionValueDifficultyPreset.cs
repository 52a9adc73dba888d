/*
 * Binds the difficulty preset dropdown to the difficulty setting and keeps its label matching the
 * individual difficulty values. Start selects the stored preset unless it is Custom, then
 * subscribes to the dropdown, to the preset's ValueChanged and to five DifficultyOptions values. A
 * dropdown pick writes the preset and invokes the OptionsMenuController method named by
 * controllerName. A change to any single value reruns UpdateDropdownList. OnDestroy removes the
 * same handlers only if Start completed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class BindOptionValueDifficultyPreset : BindOptionValue
{
    private bool initialized;
    private DropdownList dropdownList;

    protected void Start()
    {
        // Base call
        base.Start();

        // Get dropdownList
        dropdownList = GetComponentsInChildren<DropdownList>(true).FirstOrDefault();
        var difficulty = (int)Get();
        // Custom has no dropdown item, so nothing is selected here and the label is left to
        // UpdateDropdownList.
        if (difficulty != (int)DifficultyLevel.Custom)
        {
            dropdownList.SelectItem(difficulty);
        }

        dropdownList.DropdownChanged += SetDropdownValue;

        initialized = true;

        // Register event handler
        var section = GetSection();
        ((GameOptions.SettingDifficulty)GetSetting(section).optionsSetting).ValueChanged += OnPresetValueChanged;

        GameOptions.instance.DifficultyOptions.PlayerHealth.ValueChanged += OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemyHealth.ValueChanged += OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemyAwareness.ValueChanged += OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemySightRange.ValueChanged += OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.AdminSpeed.ValueChanged += OnADifficultyValueChanged;

        // The label update waits one frame; the coroutine is started by its name string, so
        // renaming PostponeNameUpdateByFrame breaks this call without a compile error.
        StartCoroutine("PostponeNameUpdateByFrame");
	}

    private void OnDestroy()
    {
        if (!initialized) return;

        // Unregister event handlers
        var section = GetSection();
        ((GameOptions.SettingDifficulty)GetSetting(section).optionsSetting).ValueChanged -= OnPresetValueChanged;

        GameOptions.instance.DifficultyOptions.PlayerHealth.ValueChanged -= OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemyHealth.ValueChanged -= OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemyAwareness.ValueChanged -= OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.EnemySightRange.ValueChanged -= OnADifficultyValueChanged;
        GameOptions.instance.DifficultyOptions.AdminSpeed.ValueChanged -= OnADifficultyValueChanged;
    }

    private IEnumerator PostponeNameUpdateByFrame()
    {
        yield return null;
        UpdateDropdownList();
    }

    //Eventhandler for short time ui adjustments while setting is changed.
    private void OnPresetValueChanged(DifficultyLevel value)
    {
        // If the difficulty is custom, leave the preset dropdown list untouched and let the change handler do the rest
        if (value == DifficultyLevel.Custom) return;

        // Otherwise select the according dropdown preset
        dropdownList.UpdateSelectedItemTo((int)value);
    }

    public void SetDropdownValue(int val)
    {
        if (initialized)
        {
            Set((DifficultyLevel)val);

            //Call the connected method
            var method =
                GetControllerMethods()
                                     .FirstOrDefault(controllerMethod => controllerMethod.Name == controllerName);
            method.Invoke(OptionsMenuController.instance, new object[] {val});
        }
    }

    private void OnADifficultyValueChanged(DifficultyLevel value)
    {
        UpdateDropdownList();
    }

    private void UpdateDropdownList()
    {
        // AppliedCustomSetting runs before CurrentDifficultyPreset is read, and only a Custom
        // result changes the label.
        LADifficultySettings.AppliedCustomSetting();

        if (LADifficultySettings.CurrentDifficultyPreset == DifficultyLevel.Custom)
        {
            dropdownList.DefaultLabel.text = GetCustomDescriptionString();
        }
    }

    private string GetCustomDescriptionString()
    {
        var lowestPreset = LADifficultySettings.GetLowestDifficulty();
        return LocalizationGUI.instance.GetLocalizedText("OptionsNameDifficultyCustom") +
               " (" + LocalizationGUI.instance.GetLocalizedText("OptionsNameDifficulty" + lowestPreset) + ")";
    }
}
