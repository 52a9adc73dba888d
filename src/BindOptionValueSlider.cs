/*
 * Binds an NGUI slider to one stored game option in both directions. On Start it loads the stored
 * value, maps it onto the slider and subscribes to the matching setting's ValueChanged event, so
 * changes made elsewhere move the slider. Slider changes call a controller method found by
 * reflection, and the value is written back through Set only when a drag finishes. The optional
 * SliderTextValue decides the mapping: a numeric Range or an index into StringValues; without it,
 * slider and stored values are used unmapped.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class BindOptionValueSlider : BindOptionValue
{
    private UISlider uiSlider;
    private SliderTextValue sliderTextValue;

    /// <summary>
    /// Gates UpdateSliderValue until Start has restored the saved value and attached the handlers.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// When true, the next change notification is swallowed and the flag is cleared.
    /// </summary>
    private bool isForceUpdating;

    private SectionTuple sectionTuple;
    private SettingTuple settingTuple;

    // Use this for initialization
    protected void Start()
    {
        base.Start();

        uiSlider = GetComponentInChildren<UISlider>();
        // Searches inactive children too; this is null when there is none, and then every mapping
        // step below is skipped.
        sliderTextValue = GetComponentsInChildren<SliderTextValue>(true).FirstOrDefault();
        
        var savedValue = GetSavedSliderValue();
        uiSlider.value = savedValue;
        uiSlider.onChange.Add(new EventDelegate(UpdateSliderValue));
        uiSlider.onDragFinished = OnDragFinished;
        initialized = true;

        sectionTuple = GetSection();
        settingTuple = GetSetting(sectionTuple);

        // An int setting's handler passes its int as a float, so it reaches the float overload of
        // SaveSliderValue; difficulty and float settings bind to their own overloads directly.
        if (settingTuple.optionsSetting is GameOptions.SettingInt)
            ((GameOptions.SettingInt)settingTuple.optionsSetting).ValueChanged += val => SaveSliderValue(Mathf.RoundToInt(val));
        else if (settingTuple.optionsSetting is GameOptions.SettingDifficulty)
            ((GameOptions.SettingDifficulty)settingTuple.optionsSetting).ValueChanged += SaveSliderValue;
        else if (settingTuple.optionsSetting is GameOptions.SettingFloat)
            ((GameOptions.SettingFloat) settingTuple.optionsSetting).ValueChanged += SaveSliderValue;
    }


    // Update is called once per frame
    private void Update()
    {
    }

    private float GetSavedSliderValue()
    {
        var savedValue = Get();

        // Enum values are turned into their integer first, so the string parse below sees a number
        // rather than the enum member's name.
        if (savedValue is Enum) // For DifficultyLevel enum
            savedValue = (float) Convert.ToInt32(savedValue);

        var savedValueFloat = float.Parse(savedValue.ToString());

        return SavedValueToSliderValue(savedValueFloat);
    }

    /// <summary>
    /// With a Range of (0, 10), a stored 12 is clamped to 10 before FromRangeToSlider maps it; with
    /// StringValues, the stored value is rounded to the nearest index instead.
    /// </summary>
    private float SavedValueToSliderValue(float savedValue)
    {
        if (sliderTextValue != null)
        {
            if (sliderTextValue.Range.HasValue)
            {
                if (savedValue < sliderTextValue.Range.Value.x)
                    savedValue = sliderTextValue.Range.Value.x;
                if (savedValue > sliderTextValue.Range.Value.y)
                    savedValue = sliderTextValue.Range.Value.y;

                savedValue = sliderTextValue.FromRangeToSlider(savedValue);
            }
            else if (sliderTextValue.StringValues != null)
                savedValue = sliderTextValue.FromStringValueIndexToSlider(Mathf.RoundToInt(savedValue));
        }

        return savedValue;
    }

    private void UpdateSliderValue()
    {
        if (isForceUpdating)
        {
            isForceUpdating = false;
            return;
        }

        if (initialized)
        {
            // Looks up the OptionsMenuController method whose name equals controllerName and
            // passes it the mapped current value, so the controller is called on every change,
            // while Set runs only from OnDragFinished.
            MethodInfo info = GetControllerMethods().FirstOrDefault(method => method.Name == controllerName);
            info.Invoke(OptionsMenuController.instance, new object[] { GetCurrentValue() });
        }
    }

    public void OnDragFinished()
    {
        // The controller is told about the finished drag before the value is persisted through
        // Set.
        OptionsMenuController.instance.OnDragFinished(sectionTuple, settingTuple);
        SaveSliderValue();
    }

    private void SaveSliderValue()
    {
        object val = GetCurrentValue();
        // Difficulty options must be stored as the enum, so the mapped number is converted; when
        // it is a float, Convert.ToInt32 rounds it to the nearest integer, e.g. 1.6 becomes 2.
        if(settingTuple.optionsSetting is GameOptions.SettingDifficulty)
            val = (DifficultyLevel)Convert.ToInt32(val);
        
        Set(val); 
    }

    /// <summary>
    /// Despite the name, this overload copies a setting's new value onto the slider and refreshes
    /// the label; it does not call Set.
    /// </summary>
    private void SaveSliderValue(float val)
    {
        uiSlider.value = SavedValueToSliderValue(val);
        if (sliderTextValue != null)
            sliderTextValue.UpdateValue();
    }

    private void SaveSliderValue(DifficultyLevel val)
    {
        uiSlider.value = SavedValueToSliderValue((int)val);
        if (sliderTextValue != null)
            sliderTextValue.UpdateValue();
    }

    private object GetCurrentValue()
    {
        // The float casts in the mapping calls below rely on this holding the boxed slider value.
        object val = uiSlider.value;

        if (sliderTextValue != null)
        {
            if (sliderTextValue.Range.HasValue)
                val = sliderTextValue.FromSliderToRange((float) val);
            else if (sliderTextValue.StringValues != null)
                val = sliderTextValue.FromSliderToStringValueIndex((float)val);
        }

        return val;
    }
}
