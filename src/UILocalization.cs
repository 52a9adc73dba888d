/*
 * Looks a key up in the GUI localization data. It returns false with a null result when the system
 * is missing, the key is empty or the key is not found, and it logs the last two cases.
 */
using UnityEngine;

public static class UILocalization
{
	public static bool TryGetLocalizedString(string localizationString, out string localizedString)
	{
		localizedString = null;
		if(LocalizationGUI.instance == null)
		{
			return false;
		}

		if(localizationString == string.Empty)
		{
			Debug.LogError("The localization string passed down to the localization system was empty"); //log
			ProdLog.Log("The localization string passed down to the localization system was empty");
			return false;
		}
		
		if( LocalizationGUI.instance.Localized_Data.TryGetValue( localizationString, out localizedString ) )
		{
			return true;
		}
		else
		{
			string error = "Couldn't find localization for XML tag: " + localizationString + " in the GUI localization";
			Debug.LogError(error); //log
			ProdLog.Log(error);
			return false;
		}
	}
}
