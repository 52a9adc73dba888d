/*
 * Holds the raw XML text for each localization area of the chosen language and pushes it to the
 * sibling loader components. ToggleLanguage picks the language, and UpdateLanguage loads six text
 * resources, stores their text and then has each loader on the same GameObject parse it back
 * through the read-only properties here. The text fields must therefore be filled before any
 * loader runs, and every loader must live on this GameObject.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

    GameLanguage currentLanguageSelected;
    string currentLocalizedConvXML;
    string currentLocalizedKBEXML;
    string currentLocalizedPromptXML;
    string currentLocalizedNetworkViewXML;
    string currentLocalizedGUIXML;
    string currentLocalizedTutorialXML;

    public static LocalizationManager instance;
	void Awake () {
        instance = this;
        // Runs after instance is set, because the loaders called from here read their XML through
        // LocalizationManager.instance.
        ToggleLanguage(GameLanguage.English);
	}

    /// <summary>
    /// Changes the language.
    /// </summary>
    /// <param name="newlanguage">Valid input: English, Spanish</param>
    public void ToggleLanguage(GameLanguage newlanguage)
    {
         switch(newlanguage)
        {
            case GameLanguage.English:
                UpdateLanguage(newlanguage);
                break;
            case GameLanguage.Spanish:
                UpdateLanguage(newlanguage);
                break;
            // Any value other than English or Spanish logs an error and loads English instead.
            default:
                Debug.LogError("Language not recognized. Default to English");
                UpdateLanguage(GameLanguage.English);
                break;
        }
    }

    public static TextAsset GetNetworkXML()
    {
        // Loads the same resource UpdateLanguage uses for the network view, and needs no instance
        // to do it.
        return (Resources.Load("Localisation/" + "NetworkViewEnglish")) as TextAsset;
    }    
    /// <summary>
    /// Changes the language given to parameter.
    /// </summary>
    /// <param name="newlanguage">New language.</param>
    void UpdateLanguage(GameLanguage newlanguage)
    {
        currentLanguageSelected = newlanguage;
        

        // Dialogue and network-view text come from fixed English-named resources whatever the
        // language. The KBE file comes from the language's folder but has an English file name.
        TextAsset dialogueKBE = (Resources.Load("Localisation/" + "DialogueEnglish")) as TextAsset;
        TextAsset networkViewKBE = (Resources.Load("Localisation/" + "NetworkViewEnglish")) as TextAsset;
        TextAsset languageKBE = (Resources.Load("XMLdataLocalization/" + newlanguage.ToString() + "/KBEDatabase_localized_" + "English")) as TextAsset;
        TextAsset promptLoc = (Resources.Load("XMLdataLocalization/" + newlanguage.ToString() + "/Prompts_Localization")) as TextAsset;
        // For Spanish this resolves to XMLdataLocalization/Spanish/GUI_Localization. A missing
        // resource makes the as-cast yield null, and reading its text below then throws.
        TextAsset guiLoc = (Resources.Load("XMLdataLocalization/" + newlanguage.ToString() + "/GUI_Localization")) as TextAsset;
        TextAsset tutorialLoc = (Resources.Load("XMLdataLocalization/" + newlanguage.ToString() + "/Tutorial_Localization")) as TextAsset;


        currentLocalizedNetworkViewXML = networkViewKBE.text;
        currentLocalizedConvXML = dialogueKBE.text;
        currentLocalizedKBEXML = languageKBE.text;
        currentLocalizedPromptXML = promptLoc.text;
        currentLocalizedGUIXML = guiLoc.text;
        currentLocalizedTutorialXML = tutorialLoc.text;
        // Each loader reads the text stored just above, so these calls must stay after the
        // assignments.
        GetComponent<LocalizationNetworkViewIcons>().LoadDictionary();
        GetComponent<LocalizationConversation>().LoadSource();
        GetComponent<LocalizationKBE_Backend>().LoadKBELanguageDictionary();
        GetComponent<LocalizationPrompts>().LoadDictionary();
        GetComponent<LocalizationGUI>().LoadDictionary();
        GetComponent<LocalizationTutorial>().LoadDictionary();
    }

    public GameLanguage CurrentLanguageSelected
    {
        get { return currentLanguageSelected; }
    }

    public string CurrentLocalizedConvXML
    {
        get { return currentLocalizedConvXML; }
    }

    public string CurrentLocalizedKBEXML
    {
        get { return currentLocalizedKBEXML; }
    }

    public string CurrentLocalizedPromptXML
    {
        get { return currentLocalizedPromptXML; }
    }

    public string CurrentLocalizedNetworkViewXML
    {
        get { return currentLocalizedNetworkViewXML; }
    }

    public string CurrentLocalizedGUIXML
    {
        get { return currentLocalizedGUIXML; }
        // Replacing this text leaves the loaded strings unchanged until the matching loader's
        // LoadDictionary runs again.
        set { currentLocalizedGUIXML = value; }
    }

    public string CurrentLocalizedTutorialXML
    {
        get { return currentLocalizedTutorialXML; }
        set { currentLocalizedTutorialXML = value; }
    }
}
