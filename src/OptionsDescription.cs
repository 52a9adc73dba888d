/*
 * Single label that shows a localized, uppercased description for the hovered option. Awake
 * registers the latest instance as the shared one and clears the text. Start loads the fallback
 * text used when a key has no entry.
 */
using UnityEngine;

public class OptionsDescription : MonoBehaviour 
{
	public static OptionsDescription instance;
	private const string OptionsDescriptionLocalizationPrefix = "OptionsDescription";
	private const string OptionsDescriptionLocalizationEmpty = "OptionsDescriptionEmpty";
	
	private UILabel description;
	private string missingDescriptionText = string.Empty;
	

	private void Awake()
	{
		instance = this;
		description = GetComponent<UILabel>();
		SetDescriptionText(string.Empty);
	}

	private void Start()
	{
		if(!LocalizationGUI.instance.Localized_Data.TryGetValue(OptionsDescriptionLocalizationEmpty, out missingDescriptionText))
		{
			Debug.LogError("Couldn't find default description text!");
		}
	}

	/// <summary>
	/// Null clears the label and an empty string shows the fallback. Any other key is looked up
	/// with the prefix, e.g. "Bloom" becomes "OptionsDescriptionBloom", and falls back to the
	/// fallback text when absent.
	/// </summary>
	public void ChangeDescription(string changeTo)
	{
		if(changeTo == string.Empty)
		{
			SetDescriptionText(missingDescriptionText);
		}
		else if(changeTo == null)
		{
			SetDescriptionText(string.Empty);
		}
		else
		{
			string descriptionString = null;
			if(LocalizationGUI.instance.Localized_Data.TryGetValue(OptionsDescriptionLocalizationPrefix+changeTo, out descriptionString))
			{
				SetDescriptionText(descriptionString);
			}
			else
			{
				SetDescriptionText(missingDescriptionText);
			}					 
		}	
	}
	
	private void SetDescriptionText(string val)
	{
		description.text = string.IsNullOrEmpty(val) ? string.Empty : val.ToUpperInvariant();
	}
}
