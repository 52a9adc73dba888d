/*
 * Runs the mission selection panel: the mission list, the game type entries, and the overview text
 * and image for the chosen mission. SelectedMission is the main path. It highlights the entry,
 * picks a game type that suits the mission, and tells LevelTransition about the scene. It then
 * fills the overview from the dictionary parsed by MissionSelectionLoadoutHandler. Last, it
 * updates the lobby mission type, the play style checks and the difficulty checks. The difficulty
 * controller is set up again each time the object is enabled.
 */
using System;
using UnityEngine;
using Lda.Common;
using System.Collections.Generic;


/// <summary>
/// This struct contains the info shown on the mission overview screen.
/// </summary>
public struct MissionInfo
{
    public string missionName;
    public string missionCategory;
    public string missionScene;
    public List<string> missionOutfits;
    public string missionHair;
    public string missionLocation;
    public string missionDate;
    public string missionTime;
    public string missionDescription;

    public MissionInfo(string missionName, string missionCategory, string missionScene, List<string> missionOutfits, string missionHair, string missionLocation, string missionDate, string missionTime, string missionDescription)
    {
        this.missionName = missionName;
        this.missionCategory = missionCategory;
        this.missionScene = missionScene;
        this.missionOutfits = missionOutfits;
        this.missionHair = missionHair;
        this.missionLocation = missionLocation;
        this.missionDate = missionDate;
        this.missionTime = missionTime;
        this.missionDescription = missionDescription;
    }
}

public class MissionSelectionManager : MonoBehaviour 
{

    public static MissionSelectionManager instance;

	/// <summary>
	/// Reading MissionSelected needs this to be set, because it calls GetComponent on it directly.
	/// </summary>
	private MissionEntry		_currentSelectedMission;
	private MissionEntryGameType _currentEntryGameType;

    public MissionEntry CurrentSelectedMission
    {
        get
        {
            return _currentSelectedMission;
        }
    }

	public MissionEntryGameType CurrentSelectedEntryGameType
    {
        get
        {
			return _currentEntryGameType;
        } 
    }

    public UISprite missionImage;
    public UILabel missionName;
    public UILabel missionLocation;
    public UILabel missionTime;
    public UILabel missionDescription;

	public MissionEntry				DefaultInitialEntry;
	/// <summary>
	/// These fields are declared as MissionEntry but are cast to MissionEntryGameType with 'as'
	/// when used. An object of another type would give null.
	/// </summary>
	public MissionEntry				DefaultInitialGameType;
	public MissionEntry				DefaultStoryGameType;
	public MissionEntry				DefaultInitialDifficulty;
	[SerializeField]
	private MissionSelectionPlayerStyle playStyleUIScript;
	[SerializeField]
	private MissionSelectionDifficulty  difficultyController;

    public MissionSelectionDifficulty DifficultyController
    {
        get
        {
            return difficultyController;
        }
    }
    
    /// <summary>
    /// Dictionary containing mission overview info.
    /// </summary>
    private Dictionary<GameLevels, MissionSelectionData> missionSelectionData;

    /// <summary>
    /// Returns the name of the selected scene/level.
    /// </summary>
    public string MissionSelected
    {
        get
        {
            return _currentSelectedMission.GetComponent<LevelSelector>().GetSelectedSceneName();
        }
    }

    void Awake()
    {
        instance = this;
    }

	void OnEnable()
	{
		if (difficultyController != null)
		{
			difficultyController.Init();
		}
		else
		{
			Debug.LogError("Difficulty tracker is null, not assigned");
		}
	}
    // Use this for initialization
    void Start()
    {
        // This reads the dictionary filled in MissionSelectionLoadoutHandler.Awake, which has run
        // by Start for active objects.
        missionSelectionData = MissionSelectionLoadoutHandler.instance.MissionSelectionDataDictionary;
        _currentSelectedMission = DefaultInitialEntry;
		SelectedMission(_currentSelectedMission);
        _currentSelectedMission.SelectEntry(true);
    }

    /// <summary>
    /// Each selection changes the highlight, the game type, the level chosen in LevelTransition,
    /// the overview, GameInfo.LobbyMissionType, the play style checks and the difficulty checks.
    /// </summary>
    public void SelectedMission(MissionEntry missionEntry)
    {
		if (_currentSelectedMission != null)
        {
			_currentSelectedMission.DeselectEntry();
        }

        _currentSelectedMission = missionEntry;
		_currentSelectedMission.SelectEntry();

	    //Show entry types if they are available (there are story missions that don't have game types)
	    var levelSelector = _currentSelectedMission.GetComponent<LevelSelector>();
	    // A forced story mission hides the game type entries and uses the default story type.
	    // Otherwise the current game type is kept, unless none is set yet or it is still the story
	    // default; then the initial default replaces it.
	    SetMissionTypesActive(!(levelSelector.forceStory));
	    if (levelSelector.forceStory)
	    {
            _currentEntryGameType = DefaultStoryGameType as MissionEntryGameType;
        }
	    else if (_currentEntryGameType == null || _currentEntryGameType == DefaultStoryGameType)
	    {
		    _currentEntryGameType = DefaultInitialGameType as MissionEntryGameType;    
	    }
		// _currentEntryGameType has already been assigned, so this call deselects that same entry
		// and then selects it again.
		SelectedGameType(_currentEntryGameType);

        string missionInfo = levelSelector.GetSelectedSceneName();

        LevelTransition.instance.SelectNewLevel(missionInfo);
        ShowCurrentMissionInfo(missionInfo);

        //Update GameInfo's Lobby Mission Type
        GameInfo.LobbyMissionType = GetMissionType(missionInfo);
        playStyleUIScript.CheckPlayerStyle(missionInfo);
        difficultyController.CheckDifficulty(missionInfo);

    }

    private LobbyCoopMenu.MissionType GetMissionType(string selectedMissionType)
    {
        LobbyCoopMenu.MissionType missionType;

        // Challenge maps are checked first. The two headquarters scene names come next, and every
        // other scene counts as a storyline mission.
        if (GameInfo.IsChallengeMap(selectedMissionType))
            missionType = LobbyCoopMenu.MissionType.CHALLENGE;
        else if (selectedMissionType.Equals(GameInfo.KBEHQName) || selectedMissionType.Equals(GameInfo.SafehouseName))
            missionType = LobbyCoopMenu.MissionType.HEADQUARTERS;
        else
            missionType = LobbyCoopMenu.MissionType.STORYLINE;

        Debug.Log("Selected mission is of type: " + missionType);
        return missionType;
    }

	public void SelectedGameType(MissionEntryGameType missionEntryGameType)
    {
		_currentEntryGameType.DeselectEntry();

		_currentEntryGameType = missionEntryGameType;
		_currentEntryGameType.SelectEntry();
    }

    /// <summary>
    /// When no level name is given, the scene of the current mission is used. The name must parse
    /// as a GameLevels value and must have a row in the parsed CSV, or the lookup throws. Example:
    /// Mission02_London sets the image to PreviewMission02_London.
    /// </summary>
    public void ShowCurrentMissionInfo(string levelName ="")
    {

        if(levelName == string.Empty && _currentSelectedMission != null)
        {
            levelName = _currentSelectedMission.GetComponent<LevelSelector>().GetSelectedSceneName();
        }

        missionImage.spriteName = "Preview" + levelName;

        GameLevels missionLevel = (GameLevels)Enum.Parse(typeof(GameLevels), levelName);

        missionName.text = missionSelectionData[missionLevel].Name.ToUpper();
        missionLocation.text = missionSelectionData[missionLevel].Location.ToUpper();
        missionTime.text = missionSelectionData[missionLevel].Time.ToUpper();

        //replace the string text marker with a newline character
        string descriptionText = missionSelectionData[missionLevel].Description.Replace("|n", "\n");
        missionDescription.text = descriptionText;
    }

    /// <summary>
    /// The search includes inactive children, so entries that are hidden are still found and
    /// switched.
    /// </summary>
    private void SetMissionTypesActive(bool areActive)
    {
        MissionEntryGameType[] missionEntryGameTypes = GetComponentsInChildren<MissionEntryGameType>(true);
        for (int i = 0; i < missionEntryGameTypes.Length; i++)
        {
            if(areActive)
            {
                missionEntryGameTypes[i].EnableEntry();
            }
            else
            {
                missionEntryGameTypes[i].DisableEntry();
            }

        }
    }

   
}
