/*
 * Sets the sibling UILabel to the GUI string keyed by localizedText on the first frame, and again
 * whenever the selected language changes.
 */
using UnityEngine;

public class LocalizeLabel : MonoBehaviour
{
    public string localizedText;
    GameLanguage currentLanguage;
    bool isLanguageSet = false;

    void Update()
    {
        SetLocalizationText();
    }

    void SetLocalizationText()
    {
        if (!isLanguageSet || currentLanguage != LocalizationManager.instance.CurrentLanguageSelected)
        {
            currentLanguage = LocalizationManager.instance.CurrentLanguageSelected;
            isLanguageSet = true;
            // A key missing from the GUI map throws here.
            GetComponent<UILabel>().text = LocalizationGUI.instance.Localized_Data[localizedText];
        }
    }
}
