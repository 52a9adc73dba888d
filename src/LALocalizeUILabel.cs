/*
 * Sets the UILabel on this object to a localized string, wrapped in untranslated prefix and suffix
 * text and uppercased by default. Awake tries first; if the localization system is not yet
 * present, Start tries once more.
 */
using UnityEngine;

public class LALocalizeUILabel : MonoBehaviour
{
	public string localizationString;
	public bool convertToUpperCase = true;
	public string prefixNotTranslated = string.Empty;
	public string suffixNotTranslated = string.Empty;

	private UILabel uiLabel;
	private bool hasBeenLocalized = false;

	private void Awake()
	{
		uiLabel = GetComponent<UILabel>();
		if (uiLabel == null)
		{
			Debug.LogError("This component requires a UILabel to work!");
		}
		Localize();
	}
	
	private void Start()
	{
		if (!hasBeenLocalized)
		{
			Localize();
		}
	}
		
	public void Localize()
	{
		if(LocalizationGUI.instance == null)
		{
			return;
		}

		string localized;
		if (UILocalization.TryGetLocalizedString(localizationString, out localized))
		{
			// Uppercasing comes after wrapping, so it also applies to the prefix and suffix:
			// prefix "< " and "Back" give "< BACK".
			localized = prefixNotTranslated + localized + suffixNotTranslated;
			if(convertToUpperCase)
			{
				localized = localized.ToUpperInvariant();
			}
			uiLabel.text = localized;
			hasBeenLocalized = true;
		}
		else
		{
			string logMessage = "Couldn't find localization for " + gameObject.name + " in " + Application.loadedLevelName + ", XML tag was " + localizationString;
			Debug.LogError(logMessage, this);
			ProdLog.Log( logMessage );
		}
	}
}
