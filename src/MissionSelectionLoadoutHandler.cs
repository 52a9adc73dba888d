/*
 * Runs the two-panel menu before a mission: mission selection, then loadout. It also builds the
 * carrier that takes the chosen gear into the level. Awake parses the mission overview CSV into a
 * dictionary keyed by level, which MissionSelectionManager reads in its Start. In normal use
 * ActivateHUD opens the mission selection panel. ForceLoadoutMenu switches to a mode that skips
 * mission selection. In that mode startFromLoadout makes SwicthToMenu show the forced menu and
 * makes Escape close the whole HUD. CreateInfoCarrier spawns a new MissionInfoCarrier filled from
 * the item selection and outfit UI.
 */
using System;
using System.Collections.Generic;
using Lda.Common;
using UnityEngine;

using Action = System.Action;

public class MissionSelectionLoadoutHandler : MonoBehaviour
{

    public UIPanel MissionSelectionPanel;
    public UIPanel LoadoutSelectionPanel;
    public GameObject LoadoutBackButton;
    /// <summary>
    /// Shown only while the loadout panel is active.
    /// </summary>
    public GameObject KatyaModel;

    public ItemSelectionManager itemselectionManager;
    /// <summary>
    /// Used as the template for Instantiate in CreateInfoCarrier.
    /// </summary>
    public MissionInfoCarrier missioninfoCarrier;
    public OutfitUI outfitUI;

    public static MissionSelectionLoadoutHandler instance;

    public bool AllLevelsAvailableCheat;

    public bool IsEnabled { get; set; }

    //keep cached ok mission overview information 
    private Dictionary<GameLevels, MissionSelectionData> missionSelectionDataDictionary;
    public Dictionary<GameLevels, MissionSelectionData> MissionSelectionDataDictionary
    {
        get
        {
            return missionSelectionDataDictionary;
        }
    }


    /// <summary>
    /// Set by ForceLoadoutMenu and cleared by ActivateHUD. While it is set, mission selection is
    /// skipped.
    /// </summary>
    private bool startFromLoadout = false;

    public bool StartFromLoadout
    {
        get { return startFromLoadout; }
    }

    private MissionSelectionMenu forcedMenuType;
    public MissionSelectionMenu ForcedMenuType
    {
        get { return forcedMenuType; }
    }

    private string forcedMissionSelectionLevel;
    public string ForcedMissionSelectionLevel
    {
        get { return forcedMissionSelectionLevel; }
    }

    public enum MissionSelectionMenu
    {
        MissionSelection,
        Loadout
    }

    /// <summary>
    /// Both panels start hidden. A panel is shown later by SwicthToMenu.
    /// </summary>
    void Awake()
    {
        instance = this;

        missionSelectionDataDictionary = new Dictionary<GameLevels, MissionSelectionData>();
        
        NGUITools.SetActive(MissionSelectionPanel.gameObject, false);
        NGUITools.SetActive(LoadoutSelectionPanel.gameObject, false);

        missionSelectionDataDictionary = ParseMissionSelectionCSV();

        
    }

    void Start()
    {
        // The handler is subscribed here but never unsubscribed in this class.
        PlayerControls.instance.EscapeKeyPressedEvent += InstanceOnEscapeKeyPressedEvent;
    }

    /// <summary>
    /// Parses the CSV containing mission overview data and puts it into the dictionary.
    /// </summary>
    public static Dictionary<GameLevels, MissionSelectionData> ParseMissionSelectionCSV()
    {
        var newMissionSelectionData = new Dictionary<GameLevels, MissionSelectionData>();
        CsvReader csvMissionSelectionData = new CsvReader();
        // Each returned row holds nine fields split on ';'. They are, in order: the level enum
        // name, name, category, a comma-separated list of outfits, intel, location, date, time and
        // description.
        List<string> parsedCsvMissionSelectionData = csvMissionSelectionData.ParsedFile("MissionSelectionData", true);

        List<string[]> missionList = new List<string[]>();
        for (int i = 0; i < parsedCsvMissionSelectionData.Count; i++)
        {
            string[] stringSplitter = parsedCsvMissionSelectionData[i].Split(';');
            missionList.Add(stringSplitter);

        }

        for (int i = 0; i < missionList.Count; i++)
        {
            string[] mission = missionList[i];
            // A row that fails is logged and skipped, and the other rows still load. It fails when
            // the level or an outfit is not a valid enum name, or when the row has fewer than nine
            // fields. A level repeated in a later row also makes Add throw, so the first row for
            // that level is kept.
            try
            {
                GameLevels missionLevel = (GameLevels)Enum.Parse(typeof(GameLevels), mission[0]);
                // Example: an outfit field of A,B gives two AgentEnum values, in that order. Both
                // names must parse, or the whole row is dropped.
                string[] outfitsChosen = mission[3].Split(',');
                List<AgentEnum> missionOutfitsEnum = new List<AgentEnum>();

                for (int j = 0; j < outfitsChosen.Length; j++)
                {
                    AgentEnum kle = (AgentEnum)Enum.Parse(typeof(AgentEnum), outfitsChosen[j]);
                    missionOutfitsEnum.Add(kle);
                }

                newMissionSelectionData.Add(missionLevel, new MissionSelectionData(mission[1], mission[2], missionOutfitsEnum, mission[4], mission[5], mission[6], mission[7], mission[8]));
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        return newMissionSelectionData;
    }

    /// <summary>
    /// Escape does nothing while the HUD is disabled. In forced mode it closes the HUD, because
    /// there is no mission selection to go back to. Otherwise it goes from loadout back to mission
    /// selection, or closes the HUD from mission selection.
    /// </summary>
    void InstanceOnEscapeKeyPressedEvent()
    {
        if (!IsEnabled)
            return;

        if(startFromLoadout)
        {
            DeactivateHUD();
        }
        else if(LoadoutSelectionPanel.gameObject.activeSelf)
        {
            SwicthToMenu(MissionSelectionMenu.MissionSelection);
        }
        else if (MissionSelectionPanel.gameObject.activeSelf)
        {
            DeactivateHUD();
        }
    }

    public void SwicthToMenu(MissionSelectionMenu showMenu)
    {
        //if we're skipping the mission selection screen we want forced menu type
        if (startFromLoadout)
        {
            // In forced mode the requested menu is ignored, so even a request for mission
            // selection shows the forced menu.
            showMenu = forcedMenuType;
        }

        switch (showMenu)
        {
            case MissionSelectionMenu.Loadout:
                KatyaModel.SetActive(true);
                NGUITools.SetActive(LoadoutSelectionPanel.gameObject, true);
                NGUITools.SetActive(MissionSelectionPanel.gameObject, false);

                if (startFromLoadout)
                {
                    NGUITools.SetActive(LoadoutBackButton, false);

                    // In forced mode the level is also chosen here, since no mission entry was
                    // clicked to choose it.
                    LevelTransition.instance.SelectNewLevel(forcedMissionSelectionLevel);
                }
                break;

            case MissionSelectionMenu.MissionSelection:
                KatyaModel.SetActive(false);
                NGUITools.SetActive(LoadoutSelectionPanel.gameObject, false);
                NGUITools.SetActive(MissionSelectionPanel.gameObject, true);

                break;

            default:
                break;
        }
    }

    public void ButtonLoadMenu_Click()
    {
        //Do nothing if there is a popup window up, popup windows have their own logic for handling button presses
        if(GameObject.FindGameObjectWithTag("PopupWindow") == null)
        {
            // The Mexico mission starts the game straight away and skips the loadout panel.
            if (MissionSelectionManager.instance.MissionSelected == GameLevels.Mission00_Mexico.ToString())
            {
                LobbyNetworkLogic.instance.StartGameFromLoadoutHUD();
            }
            else
            {
                SwicthToMenu(MissionSelectionMenu.Loadout);
            }
        }
    }

    public void ButtonSelectMission_Click()
    {
        //Do nothing if there is a popup window up, popup windows have their own logic for handling button presses
        if (GameObject.FindGameObjectWithTag("PopupWindow") == null)
        {
            SwicthToMenu(MissionSelectionMenu.MissionSelection);
        }
    }

    public void DeactivateHUD()
    {
        //destroy popupwindow if there's one
        GameObject popupWindow = GameObject.FindGameObjectWithTag("PopupWindow");
        if (popupWindow != null)
        {
            Destroy(popupWindow);
        }

        IsEnabled = false;

        // This hides the handler's own GameObject together with its panels. ActivateHUD or
        // ForceLoadoutMenu turns it on again.
        NGUITools.SetActive(gameObject, false);
    }

    public void ActivateHUD()
    {
        IsEnabled = true;
        // Leaves forced mode and shows the back button that forced mode had hidden.
        startFromLoadout = false;
        NGUITools.SetActive(LoadoutBackButton, true);

        NGUITools.SetActive(gameObject, true);

        SwicthToMenu(MissionSelectionMenu.MissionSelection);     

    }

    public void CreateInfoCarrier()
    {
        GameObject missionInfoCarrier = GameObject.FindGameObjectWithTag("MissionInfoCarrier");

        if (missionInfoCarrier != null)
        {
            // Destroy takes effect at the end of the frame, so the old and new carriers exist
            // together for that frame. The new carrier's Awake still sets
            // MissionInfoCarrier.instance to itself.
            Destroy(missionInfoCarrier);
            Debug.LogError("Destroying mission info carrier but why it hasn't been destroyed earlier???");
        }
        if (startFromLoadout)
        {
            // In forced mode no mission entry has been picked, so the mission type is always
            // Story.
            var spawnMissionInfoCarrier = (GameObject)Instantiate(this.missioninfoCarrier.gameObject);
            MissionInfoCarrier missionInfoCarrierComponent = spawnMissionInfoCarrier.GetComponent<MissionInfoCarrier>();
            
            missionInfoCarrierComponent.SetGear(itemselectionManager.WeaponsList,
                                            itemselectionManager.AmmunitionList,
                                            itemselectionManager.GadgetList,
                                            outfitUI.SelectedOutFit,
                                            Objective.MissionType.Story);
        }
        else
        {
            var spawnMissionInfoCarrier = (GameObject)Instantiate(this.missioninfoCarrier.gameObject);
            MissionInfoCarrier missionInfoCarrierComponent = spawnMissionInfoCarrier.GetComponent<MissionInfoCarrier>();
            
            missionInfoCarrierComponent.SetGear(itemselectionManager.WeaponsList,
                                            itemselectionManager.AmmunitionList,
                                            itemselectionManager.GadgetList,
                                            outfitUI.SelectedOutFit,
                                            MissionSelectionManager.instance.CurrentSelectedEntryGameType.MissionType);
        }
        

    }

    #region Availability rules
    /// <summary>
    /// Story missions unlock as a chain: each one needs the level listed for it in LevelTransition
    /// to be completed. Mexico and the four CM levels are always available. Any level not listed
    /// here is unavailable.
    /// </summary>
    public bool IsLevelAvailable(GameLevels gameLevel)
    {
        switch (gameLevel)
        {
            case GameLevels.Mission00_Mexico:
                return true;
            case GameLevels.Mission01_ConstructionSite:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission00_Mexico);
            case GameLevels.Mission02_London:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission01_Christiansborg);
            case GameLevels.Mission03_VatkovMansion:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission02_London);
            case GameLevels.Mission05_CeruleanOffices:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission03_VatkovMansion);
            case GameLevels.Mission07_Paris:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission05_Spectrum);
            case GameLevels.Mission09_KBEHQ:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission07_Paris);
            case GameLevels.Mission10_Russia:
                return LevelTransition.HasCompletedLevel(GameLevels.Mission09_KBEHQSub);
            case GameLevels.CM_Loft:
            case GameLevels.CM_Corporate:
            case GameLevels.CM_ConstructionSite:
            case GameLevels.CM_Interpol:
                return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// This only stores the forced state and shows the HUD; it does not switch panels. A later
    /// SwicthToMenu call shows forcedMenuType and selects nextlevel.
    /// </summary>
    public void ForceLoadoutMenu(MissionSelectionMenu missionSelectionMenu, string nextlevel)
    {
        IsEnabled = true;
        NGUITools.SetActive(this.gameObject, true);
        forcedMissionSelectionLevel = nextlevel;
        startFromLoadout = true;
        forcedMenuType = missionSelectionMenu;
    }
}
