/*
 * Runs the four difficulty entries of the mission selection screen and the tick marks that show
 * the highest difficulty reached. Init labels each entry with its level and preselects the entry
 * that matches the difficulty preset in the options. A custom preset is shown on its lowest
 * difficulty, with that entry flagged as custom. SelectedDifficultyLevel swaps the highlighted
 * entry and applies the matching preset. CheckDifficulty updates the tick marks each time a
 * mission is chosen.
 */
using System;
using EnumOptimization.Generics;
using Lda.Common;
using UnityEngine;

public class MissionSelectionDifficulty : MonoBehaviour
{

	public MissionEntryDifficulty easyDifficultyEntry;
	public MissionEntryDifficulty normalDifficultyEntry;
	public MissionEntryDifficulty hardDifficultyEntry;
	public MissionEntryDifficulty insaneDifficultyEntry;

    public UISprite easyDifficultyCheckbox;
    public UISprite normalDifficultyCheckbox;
    public UISprite hardDifficultyCheckbox;
    public UISprite insaneDifficultyCheckbox;

	
	private MissionEntryDifficulty _currentEntryDifficulty;
    
	public  MissionEntryDifficulty CurrentEntryDifficulty
	{
		get
		{
			return _currentEntryDifficulty;
		}
	}
	
	/// <summary>
	/// Returns early, doing nothing, when GameOptions.instance is null. Otherwise every entry's
	/// DifficultyLevel is set again on each call, so the inspector values for it do not matter.
	/// </summary>
	public void Init()
	{
		if (GameOptions.instance == null)
			return;

		easyDifficultyEntry.DifficultyLevel 	= DifficultyLevel.Easy;
		normalDifficultyEntry.DifficultyLevel 	= DifficultyLevel.Normal;
		hardDifficultyEntry.DifficultyLevel 	= DifficultyLevel.Hard;
		insaneDifficultyEntry.DifficultyLevel 	= DifficultyLevel.Insane;

        MissionEntryDifficulty mainEntryDifficulty = null;

        DifficultyLevel difficultyOption = GameOptions.instance.DifficultyOptions.DifficultyPreset.Value;
        DifficultyLevel? customDifficultyLevel = null;

        if (difficultyOption == DifficultyLevel.Custom)
        {
            // Example: a custom preset whose lowest difficulty is Normal selects the Normal entry
            // and marks it as custom. The label then uses the custom name.
            difficultyOption = LADifficultySettings.GetLowestDifficulty();
            customDifficultyLevel = difficultyOption;
        }
        switch (difficultyOption)
        {
            case DifficultyLevel.Easy:
                mainEntryDifficulty = easyDifficultyEntry;
                break;

            case DifficultyLevel.Normal:
                mainEntryDifficulty = normalDifficultyEntry;
                break;

            case DifficultyLevel.Hard:
                mainEntryDifficulty = hardDifficultyEntry;
                break;

            case DifficultyLevel.Insane:
                mainEntryDifficulty = insaneDifficultyEntry;
                break;

            default:
                break;
        }
        // The custom flag is cleared on all four entries before one is set, so at most one entry
        // is flagged after Init.
        ClearCustomValue();
        if (customDifficultyLevel != null)
        {
            mainEntryDifficulty.IsCustomDifficulty = true;
        }

        // The names are updated after the custom flag is settled, because the label text depends
        // on that flag.
        UpdateDifficultyNames();
        mainEntryDifficulty.SelectEntry();
	}

    public void ClearCustomValue()
    {
        easyDifficultyEntry.IsCustomDifficulty = false;
        normalDifficultyEntry.IsCustomDifficulty = false;
        hardDifficultyEntry.IsCustomDifficulty = false;
        insaneDifficultyEntry.IsCustomDifficulty = false;
    }
    public bool HasCustomDifficultyValue()
    {
        return easyDifficultyEntry.IsCustomDifficulty || normalDifficultyEntry.IsCustomDifficulty ||
               hardDifficultyEntry.IsCustomDifficulty || insaneDifficultyEntry.IsCustomDifficulty;
    }

    public void UpdateDifficultyNames()
    {

        LocalizeDifficulty(easyDifficultyEntry);
        LocalizeDifficulty(normalDifficultyEntry);
        LocalizeDifficulty(hardDifficultyEntry);
        LocalizeDifficulty(insaneDifficultyEntry);

    }
    private void LocalizeDifficulty(MissionEntryDifficulty difficultyEntry)
    {
        UILabel labelDifficulty = difficultyEntry.GetComponent<UILabel>();
        if (labelDifficulty != null && LocalizationGUI.instance != null)
        {
            // The label is built from two localization keys. One is the descriptor key,
            // OptionsNameDifficulty followed by the level. The other is the name key, that text
            // plus Name, or the custom key when the entry is flagged. The label reads as the name
            // followed by the descriptor in brackets.
            string difficultyDescriptor = LocalizationGUI.instance.GetLocalizedText("OptionsNameDifficulty" + difficultyEntry.DifficultyLevel);
            string difficultyText = difficultyEntry.IsCustomDifficulty ? LocalizationGUI.instance.GetLocalizedText("OptionsNameDifficultyCustom") : LocalizationGUI.instance.GetLocalizedText("OptionsNameDifficulty" + difficultyEntry.DifficultyLevel + "Name");

            labelDifficulty.text = difficultyText + " (" + difficultyDescriptor + ")";
        }
    }


	/// <summary>
	/// The previous entry is deselected first. The preset is applied only when it differs from
	/// LADifficultySettings.CurrentDifficultyPreset, so selecting the same entry again does not
	/// apply it a second time.
	/// </summary>
	public void SelectedDifficultyLevel(MissionEntryDifficulty missionEntryDifficulty)
	{
		if (_currentEntryDifficulty != null)
		{
			_currentEntryDifficulty.DeselectEntry();
		}

		_currentEntryDifficulty = missionEntryDifficulty;
		_currentEntryDifficulty.SelectEntry();
        LocalizeDifficulty(_currentEntryDifficulty);

        //Set custom preset if the entry is custom, else the entry's own preset
        DifficultyLevel chosenEntryDifficulty = (DifficultyLevel)(_currentEntryDifficulty.IsCustomDifficulty 
            ? (int)DifficultyLevel.Custom
            : (int)_currentEntryDifficulty.DifficultyLevel);

        if (chosenEntryDifficulty != LADifficultySettings.CurrentDifficultyPreset)
        {
            LADifficultySettings.ApplyNewPreset(chosenEntryDifficulty);
        }
	}

	/// <summary>
	/// The scene name must match a GameLevels name. The tick marks add up: each level up to the one
	/// reached gets a tick. They compare the enum values as integers, so Insane reached ticks all
	/// four boxes. When no difficulty has been reached, all four stay cleared.
	/// </summary>
	public void CheckDifficulty(string selectedSceneName)
	{

		GameLevels selectedLevel = Enum<GameLevels>.Parse(selectedSceneName, false, true);
        DifficultyLevel? difficultyAchieved = MissionObjectiveManager.instance.DifficultyTracker.GetHighestAchievedDifficulty(selectedLevel);
        
        easyDifficultyCheckbox.enabled = false;
        normalDifficultyCheckbox.enabled = false;
        hardDifficultyCheckbox.enabled = false;
        insaneDifficultyCheckbox.enabled = false;
        
		if(difficultyAchieved != null)
		{
            if((int)difficultyAchieved >= (int)DifficultyLevel.Easy)
    			easyDifficultyCheckbox.enabled = true;
            if ((int)difficultyAchieved >= (int)DifficultyLevel.Normal)
                normalDifficultyCheckbox.enabled = true;
            if ((int)difficultyAchieved >= (int)DifficultyLevel.Hard)
                hardDifficultyCheckbox.enabled = true;
            if ((int)difficultyAchieved >= (int)DifficultyLevel.Insane)
                insaneDifficultyCheckbox.enabled = true;
		}
	}
}
