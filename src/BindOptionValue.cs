/*
 * Binds one UI control to one GameOptions setting through reflection, selected by index rather
 * than by direct reference. GetSection takes the public property declared on GameOptions at
 * sectionIndex whose type derives from OptionsSection, and reads that section from
 * GameOptions.instance. GetSetting then does the same inside the section's type with settingIndex
 * to reach a GameOptions.Setting object. Get and Set read or write that object's "Value" property,
 * so subclasses only pass plain objects.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class BindOptionValue : MonoBehaviour
{
	public struct SectionTuple
	{
		public PropertyInfo propertyInfo;
		public GameOptions.OptionsSection optionsSection;

		public SectionTuple(PropertyInfo propertyInfo, GameOptions.OptionsSection optionsSection)
		{
			this.propertyInfo = propertyInfo;
			this.optionsSection = optionsSection;
		}
	}

	public struct SettingTuple
	{
		public PropertyInfo propertyInfo;
		public GameOptions.Setting optionsSetting;

		public SettingTuple(PropertyInfo propertyInfo, GameOptions.Setting optionsSetting)
		{
			this.propertyInfo = propertyInfo;
			this.optionsSetting = optionsSetting;
		}
	}

	/// <summary>
	/// Positions in the arrays returned by GetSectionProperties and GetSettingProperties; both are
	/// resolved again on every Get or Set.
	/// </summary>
	public int sectionIndex;
	public string sectionName;
	
	public int settingIndex;
	public string settingName;

	public int controllerIndex;
	public string controllerName;

	/// <summary>
	/// Only properties declared directly on GameOptions are counted, and sectionIndex indexes the
	/// returned array, so an index past its end throws IndexOutOfRangeException.
	/// </summary>
	public static PropertyInfo[] GetSectionProperties()
	{
		return typeof(GameOptions).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
			.Where(property => property.PropertyType.IsSubclassOf(typeof(GameOptions.OptionsSection))).ToArray();
	}

	public static PropertyInfo[] GetSettingProperties(PropertyInfo sectionProperty)
	{
		return sectionProperty.PropertyType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
			.Where(property => property.PropertyType.IsSubclassOf(typeof(GameOptions.Setting))).ToArray();
	}

	public static MethodInfo[] GetControllerMethods()
	{
		return typeof (OptionsMenuController).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
	}

	protected void Set(object value)
	{
		SectionTuple section = GetSection();
		SettingTuple setting = GetSetting(section);

		//Set the Value
		PropertyInfo settingValueProperty = setting.propertyInfo.PropertyType.GetProperty("Value");
		// Convert.ChangeType coerces the argument to the Value property's type; for example, the
		// string "true" passed to a bool setting becomes true, and a value that cannot convert
		// throws.
		settingValueProperty.SetValue(setting.optionsSetting, Convert.ChangeType(value, settingValueProperty.PropertyType), null);
	}

	protected object Get()
	{
		SectionTuple section = GetSection();
		SettingTuple setting = GetSetting(section);

		//Get the Value
		PropertyInfo settingValueProperty = setting.propertyInfo.PropertyType.GetProperty("Value");
		return settingValueProperty.GetValue(setting.optionsSetting, null);
	}

	protected virtual void Start()
	{

	}

	public SectionTuple GetSection()
	{
		//Fetching the section
		PropertyInfo[] sectionProperties = GetSectionProperties();
		PropertyInfo sectionProperty = sectionProperties[sectionIndex];
		GameOptions.OptionsSection section =
			(GameOptions.OptionsSection)
				typeof (GameOptions).GetProperty(sectionProperty.Name).GetValue(GameOptions.instance, null);

		return new SectionTuple(sectionProperty, section);
	}

	public SettingTuple GetSetting(SectionTuple sectionTuple)
	{
		//Fetching the setting
		PropertyInfo[] settingProperties = GetSettingProperties(sectionTuple.propertyInfo);
		PropertyInfo settingProperty = settingProperties[settingIndex];
		GameOptions.Setting setting =
			(GameOptions.Setting)
				sectionTuple.optionsSection.GetType().GetProperty(settingProperty.Name).GetValue(sectionTuple.optionsSection, null);

		return new SettingTuple(settingProperty, setting);
	}
}
