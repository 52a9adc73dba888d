/*
 * Tracks how many of each consumable asset the hacker player holds and which one is selected, and
 * keeps these counts in step across a Photon session. Each public count setter stores the value,
 * sends SyncHackerChargers to other clients in multiplayer and, except for AvailableDdos, raises
 * the change events through UpdatedLocalAsset. Received RPCs write the fields directly, so they
 * are not sent on again. UseSelectedLocalAsset and AddLocalAsset change counts through those
 * setters, and SaveData and LoadData copy the counts to and from mission save data. Other methods
 * order hacking-tool windows by moving their child UIPanels within hackerPanelDepthList, and the
 * server hides the virus and DDoS buttons when UnlockProgressionManager reports them locked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HackerController : Photon.MonoBehaviour
{
#region PublicVars
    public GameObject VirusButtonGO;
    public GameObject DDosButtonGO;
    //number of chances bribe deadrops
    private int availableBribes = 0;
    /// <summary>
    /// Set only through SelectLocalAsset, which also raises LocalAssetSelected, so assign it there
    /// rather than here.
    /// </summary>
    public LocalAssetType SelectedLocalAsssetType;
    [HideInInspector]
    public List<GameObject> hackingToolList;
#endregion

#region  EventDelegates
    public delegate void SelectedNewLocalAssetHandler(LocalAssetType localAssetType);
    /// <summary>
    /// Raised by SelectLocalAsset with the new type, including LocalAssetType.None when the
    /// selection is cleared.
    /// </summary>
    public event SelectedNewLocalAssetHandler LocalAssetSelected;

    public delegate void UsedSelectedAssetHandler();
    /// <summary>
    /// Raised by UseSelectedLocalAsset and also by UpdatedLocalAsset, so it fires on every count
    /// change that goes through UpdatedLocalAsset, not only on use.
    /// </summary>
    public event UsedSelectedAssetHandler UsedSelectedAsset;

    public delegate void AddedAssetHandler();
    public event AddedAssetHandler AddedAssetEvent;
#endregion

    /// <summary>
    /// Grows by Time.deltaTime every frame while this component is enabled and is never reset in
    /// this class.
    /// </summary>
    private float timeSpentInHackerView = 0;
    public enum SavedData
    {
        availableAmmo,
        availableHealth,
        availableBribes,
        availableViruses,
        availableDDOS
    };
    [SerializeField]
    private FuckUpMessagesController fuckUpMessages;
    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance is the one other code reaches.
    /// </summary>
    public static HackerController instance;
    private bool isVirusDisabled = false; 
    private bool isDdosDisabled = false;
    /// <summary>
    /// The two timeouts are only read through their getters; nothing in this class changes them.
    /// </summary>
    private float virusTimeOut = 30.0f;
    private float ddosTimeOut = 30.0f;
    private int availableAmmo = 1;
    private int availableHealth = 1;
    private int availableSocialEngineer = 3;
    private int availableCleaner = 3;
    private int availableViruses = 5;
    private int availableDDOS = 2;
    [HideInInspector]
    public List<UIPanel> hackerPanelDepthList = new List<UIPanel>();

    #region public_getters/setters
    /// <summary>
    /// Every count setter follows the same steps: store the value, send it to the other clients in
    /// multiplayer as (count, asset type, isVirus, isDdos), then raise the change events. Assigning
    /// the same value again still sends the RPC.
    /// </summary>
    public int AvailableAmmo 
    {
        get 
        { 
            return this.availableAmmo;
        }
        set 
        {
            this.availableAmmo = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, (int)LocalAssetType.Ammo, false, false);
            }
            UpdatedLocalAsset();
        }
    }
    public int AvailableHealthKit
    {
        get
        {
            return this.availableHealth;
        }
        set
        {
            this.availableHealth = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, (int)LocalAssetType.HealthKit, false, false);
            }
            UpdatedLocalAsset();
        }
    }
    public int AvailableBribes
    {
        get
        {
            return this.availableBribes;
        }
        set
        {
            this.availableBribes = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, (int)LocalAssetType.Bribe, false, false);
            }
            UpdatedLocalAsset();
        }
    }
    public int AvailableSocialEngineer
    {
        get
        {
            return this.availableSocialEngineer;
        }
        set
        {
            this.availableSocialEngineer = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, (int)LocalAssetType.SocialEngineer, false, false);
            }
            UpdatedLocalAsset();
        }
    }
    public int AvailableCleaner
    {
        get
        {
            return this.availableCleaner;
        }
        set
        {
            this.availableCleaner = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, (int)LocalAssetType.Cleaner, false, false);
            }
            UpdatedLocalAsset();
        }
    }
    /// <summary>
    /// Viruses and DDoS have no LocalAssetType case in SyncHackerChargers, so they are sent with
    /// asset 0 and one of the two flags set.
    /// </summary>
    public int AvailableViruses
    {
        get 
        { 
            return this.availableViruses;
        }
        set 
        {
            this.availableViruses = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, 0, true, false);
            }
            UpdatedLocalAsset();
        }
    }
    /// <summary>
    /// Unlike the other setters, this one raises no change events after syncing.
    /// </summary>
    public int AvailableDdos
    {
        get
        {
            return this.availableDDOS;
        }
        set
        {
            this.availableDDOS = value;
            if (GameInfo.IsMulti())
            {
                photonView.RPC("SyncHackerChargers", PhotonTargets.Others, value, 0, false, true);
            }
        }
    }
    /// <summary>
    /// Counts only ammo and health kits; bribes are left out. For example, 0 ammo and 1 health kit
    /// gives true.
    /// </summary>
    public bool HasDeadDropsLeft
    {
        get
        {
            return AvailableAmmo + AvailableHealthKit > 0;
        }
    }
    public float TimeSpentInHackerView
    {
        get 
        {
            return timeSpentInHackerView;
        }
    }
    public FuckUpMessagesController FuckUpMessages
    {
        get 
        {
            return fuckUpMessages;
        }
    }
    public float DdosTimeOut 
    { 
        get 
        {
            return ddosTimeOut;
        } 
    }
    public float VirusTimeOut 
    { 
        get 
        {
            return virusTimeOut;
        } 
    }
    #endregion

    #region priv_methods
    /// <summary>
    /// Runs before Start, so instance and hackingToolList exist before other components call in.
    /// </summary>
    void Awake()
    {
        instance = this;
        hackingToolList = new List<GameObject>();
    }

    void Start()
    {
        // Any switch of the hacker side clears the selection, whatever the value of viewActive.
        PlayerControls.instance.HackerSideSwitched += delegate(bool viewActive)
        {
            this.SelectLocalAsset(LocalAssetType.None);
        };

        // Only the server decides, and the level named GameLevels.Mission00_Mexico skips the
        // unlock check entirely, so both buttons stay shown there.
        if (GameInfo.isServer && GameInfo.GetLevelName() != GameLevels.Mission00_Mexico.ToString())
        {
            if (!UnlockProgressionManager.instance.IsVirusUnlocked())
                isVirusDisabled = true;

            if (!UnlockProgressionManager.instance.IsDDosUnlocked())
                isDdosDisabled = true;

            if (isVirusDisabled || isDdosDisabled)
            {
                DisableAsset(isVirusDisabled, isDdosDisabled);
                // Buffered, so players who join later also receive the call and hide the same
                // buttons.
                photonView.RPC("DisableAsset", PhotonTargets.OthersBuffered, isVirusDisabled, isDdosDisabled);
            }
        }    
    }

    /// <summary>
    /// Only hides buttons. A false flag leaves its button as it is and never shows it again.
    /// </summary>
    [RPC]
    void DisableAsset(bool isVirus, bool isDdos)
    {
        Debug.Log("Virus disabled: " + isVirus);
        Debug.Log("isDdosDisabled: " + isDdos);

        if (isVirus)
            NGUITools.SetActive(VirusButtonGO, false);
        if (isDdos)
            NGUITools.SetActive(DDosButtonGO, false);
    }

    void Update()
    {
        timeSpentInHackerView += Time.deltaTime;
    }


    /// <summary>
    /// Adds the panel's children to the panel depth order and activates the window
    /// see HackersToolWindow.cs for activate/deactivate code
    /// </summary>
    public void InitializeActiveWindow(GameObject panel)
    {
        // AddRange followed by Distinct keeps the first occurrence of each panel, so panels
        // already listed keep their place and new ones are appended. For example, [A,B] plus
        // children [B,C] gives [A,B,C].
        hackerPanelDepthList.AddRange(GetChildrenPanels(panel));
        this.hackerPanelDepthList = hackerPanelDepthList.Distinct().ToList<UIPanel>();
        if (panel.GetComponent<UpdateChildrenPanels> () != null)
        {
            panel.GetComponent<UpdateChildrenPanels>().SetPanelDepthOrder(hackerPanelDepthList);
        }
        if (panel.GetComponent<HackersToolWindow>() != null)
        {    
            panel.GetComponent<HackersToolWindow>().ActivateWindow();
        }
    }

    [RPC]
    public void SyncHackerChargers(int charges, int LocalAsset, bool isVirus, bool isDddos)
    {
        // The flags take priority over LocalAsset; with both false, the int is cast back to
        // LocalAssetType.
        if (isVirus)
        {
            availableViruses = charges;
        }
        else if (isDddos)
        {
            availableDDOS = charges;
        }
        else
        {
            // An asset value with no matching case changes nothing, but the events below still
            // fire.
            LocalAssetType asset = (LocalAssetType)LocalAsset;
            switch (asset)
            {
                case LocalAssetType.Ammo:
                    availableAmmo = charges;
                    break;
                case LocalAssetType.Bribe:
                    availableBribes = charges;
                    break;
                case LocalAssetType.Cleaner:
                    availableCleaner = charges;
                    break;
				case LocalAssetType.HealthKit:
					availableHealth = charges;
					break;
                case LocalAssetType.SocialEngineer:
                    availableSocialEngineer = charges;
                    break;
            }
        }

        // Fields are written directly rather than through the properties, which avoids sending the
        // received value back out over RPC.
        UpdatedLocalAsset();
    }

    /// <summary>
    /// Does nothing on clients. On the server, sends all seven current counts to the one new player
    /// only, one RPC per asset.
    /// </summary>
    public void Sync_OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (!GameInfo.isServer)
            return;

        photonView.RPC("SyncHackerChargers", newPlayer, availableAmmo, (int)LocalAssetType.Ammo, false, false);
        photonView.RPC("SyncHackerChargers", newPlayer, availableHealth, (int)LocalAssetType.HealthKit, false, false);
        photonView.RPC("SyncHackerChargers", newPlayer, availableBribes, (int)LocalAssetType.Bribe, false, false);
        photonView.RPC("SyncHackerChargers", newPlayer, availableViruses, 0, true, false);
        photonView.RPC("SyncHackerChargers", newPlayer, availableDDOS, 0, false, true);
        photonView.RPC("SyncHackerChargers", newPlayer, availableSocialEngineer, (int)LocalAssetType.SocialEngineer, false, false);
        photonView.RPC("SyncHackerChargers", newPlayer, availableCleaner, (int)LocalAssetType.Cleaner, false, false);
    }

    /// <summary>
    /// Get active hacking tool from hackingToolList
    /// </summary>
    public GameObject GetActiveHackingTool()
    {
        GameObject activeWindow = null;
        
        // Does not stop at the first match, so if several windows report isActivated, the last one
        // in list order is returned; returns null if none does.
        for (int i = 0; i < hackingToolList.Count; i++)
        {
            if (hackingToolList[i].GetComponent<HackersToolWindow>().isActivated)
            {
                activeWindow = hackingToolList[i];
            }
        }
        
        return activeWindow;
    }
    
    /// <summary>
    /// Update hackingToolList
    /// </summary>
    public void UpdateHackingToolList(GameObject hackingTool)
    {
        // Entries without a UIPanel are skipped, and duplicates are ignored.
        if (!hackingToolList.Contains(hackingTool) && hackingTool.GetComponent<UIPanel>() != null)
        {
            hackingToolList.Add(hackingTool);
        }
    }
    
    /// <summary>
    /// Set active window, used if hacking tool is not current in the foreground
    /// </summary>
    public void SetActiveWindow(GameObject panel)
    {
        // Every listed window that has a HackersToolWindow is deactivated first, so only the
        // chosen panel ends up active.
        for (int i = 0; i < hackingToolList.Count; i++)
        {
            HackersToolWindow hackingToolWindow = hackingToolList[i].GetComponent<HackersToolWindow>();
            if (hackingToolWindow)
            {
                hackingToolList[i].GetComponent<HackersToolWindow>().DeactivateWindow();
            }
        }
        
        List<UIPanel> panelDepthToRemove = new List<UIPanel>();
        panelDepthToRemove = GetChildrenPanels(panel);

        // Removing and then re-appending moves the panel's children to the end of the depth list.
        // For example, [A,B,C] with children [A] becomes [B,C,A].
        for (int i = 0; i < panelDepthToRemove.Count; i++)
        {
            hackerPanelDepthList.Remove(panelDepthToRemove[i]);  
        }

        hackerPanelDepthList.AddRange(panelDepthToRemove);
        panel.GetComponent<HackersToolWindow>().ActivateWindow();
        // Unlike InitializeActiveWindow, this does not check that the panel has HackersToolWindow
        // and UpdateChildrenPanels before using them.
        panel.GetComponent<UpdateChildrenPanels>().SetPanelDepthOrder(hackerPanelDepthList);
    }

    public List<UIPanel> GetChildrenPanels(GameObject panelGO)
    {
        List<UIPanel> aList = new List<UIPanel>();

        // GetComponentsInChildren includes a UIPanel on panelGO itself and, by default, only
        // active children.
        UIPanel[] childrenPanels = panelGO.GetComponentsInChildren<UIPanel>();

        for (int i = 0; i < childrenPanels.Length; i++)
        {
            aList.Add(childrenPanels[i]);
        }
        return aList;
    }
    
    /// <summary>
    /// Sets the selection even when it is unchanged and raises LocalAssetSelected each time.
    /// </summary>
    public void SelectLocalAsset(LocalAssetType localAssetType)
    {
        this.SelectedLocalAsssetType = localAssetType;
        if (this.LocalAssetSelected != null)
        {
            this.LocalAssetSelected(localAssetType);
        }
    }

    public void UseSelectedLocalAsset()
    {
        // Each case takes one charge through the property setter, so it syncs and raises events.
        // The selection is cleared only when the count lands exactly on 0, so a call at 0 goes to
        // -1 and keeps the selection. None and unlisted types change no count.
        switch (this.SelectedLocalAsssetType)
        {
            case LocalAssetType.Ammo:
                this.AvailableAmmo -= 1;
                if (this.AvailableAmmo == 0)
                {
                    this.SelectLocalAsset(LocalAssetType.None);
                }
                break;
            case LocalAssetType.HealthKit:
                this.AvailableHealthKit -= 1;
                if (this.AvailableHealthKit == 0)
                {
                    this.SelectLocalAsset(LocalAssetType.None);
                }
                break;
            case LocalAssetType.Bribe:
                this.AvailableBribes -= 1;
                if (this.AvailableBribes == 0)
                {
                    this.SelectLocalAsset(LocalAssetType.None);
                }
                break;
            case LocalAssetType.SocialEngineer:
                this.AvailableSocialEngineer -= 1;
                if (this.AvailableSocialEngineer == 0)
                {
                    this.SelectLocalAsset(LocalAssetType.None);
                }
                break;
            case LocalAssetType.Cleaner:
                this.AvailableCleaner -= 1;
                if (this.AvailableCleaner == 0)
                {
                    this.SelectLocalAsset(LocalAssetType.None);
                }
                // Adds to the removed-bodies stat only when an achievements object is returned.
                SteamStatsAndAchievements steamAch = GameAchievements.SteamAchievements();
                if (steamAch)
                {
                    steamAch.IncreaseRemovedBodiesStat();
                }
                break;
        }

        // Fires even when no count changed. After a decrement, subscribers get this event twice:
        // once from the setter's UpdatedLocalAsset and once here.
        if (this.UsedSelectedAsset != null)
        {
            this.UsedSelectedAsset();
        }
    }

    /// <summary>
    /// Clears the current asset selection if one is selected
    /// </summary>
    public void DeSelectAsset()
    {
        if (SelectedLocalAsssetType != LocalAssetType.None)
        {
            SelectLocalAsset(LocalAssetType.None);
        }
    }

    /// <summary>
    /// An amount of 0 means the default gain: 1 for ammo, health kits and bribes, and 3 for social
    /// engineer and cleaner. For example, AddLocalAsset(Cleaner) adds 3, and AddLocalAsset(Ammo, 2)
    /// adds 2. Viruses and DDoS have no case, so their counts are unchanged, but the events still
    /// fire.
    /// </summary>
    public void AddLocalAsset(LocalAssetType localAssetType, int amount = 0)
    {
        switch (localAssetType)
        {
            case LocalAssetType.Ammo:
                this.AvailableAmmo += (amount == 0 ? 1 : amount);
                ConsoleWindow.instance.PostNewLineText(PromptManager.instance.GetPlayerMessage(GamePrompts.DossierAmmo), ConsoleColors.ConsoleColor.AssetAcquired, true);
                break;
            case LocalAssetType.HealthKit:
                this.AvailableHealthKit += (amount == 0 ? 1 : amount);
                ConsoleWindow.instance.PostNewLineText(PromptManager.instance.GetPlayerMessage(GamePrompts.DossierHealth), ConsoleColors.ConsoleColor.AssetAcquired, true);      
                break;
            case LocalAssetType.Bribe:
                this.AvailableBribes += (amount == 0 ? 1 : amount);
                ConsoleWindow.instance.PostNewLineText(PromptManager.instance.GetPlayerMessage(GamePrompts.DossierBribe), ConsoleColors.ConsoleColor.AssetAcquired, true);
                break;
            case LocalAssetType.SocialEngineer:
                this.AvailableSocialEngineer += (amount == 0 ? 3 : amount);
                ConsoleWindow.instance.PostNewLineText(PromptManager.instance.GetPlayerMessage(GamePrompts.DossierSocEng), ConsoleColors.ConsoleColor.AssetAcquired, true);
                break;
            case LocalAssetType.Cleaner:
                this.AvailableCleaner += (amount == 0 ? 3 : amount);
                ConsoleWindow.instance.PostNewLineText(PromptManager.instance.GetPlayerMessage(GamePrompts.DossierCleaner), ConsoleColors.ConsoleColor.AssetAcquired, true);
                break;
        }
        // The setter has already raised the events once, so subscribers receive them a second time
        // here.
        this.UpdatedLocalAsset();
    }

    /// <summary>
    /// Raises both change events, each only if something is subscribed.
    /// </summary>
    private void UpdatedLocalAsset()
    {
        if (this.UsedSelectedAsset != null)
            this.UsedSelectedAsset();

        if (AddedAssetEvent != null)
            AddedAssetEvent();
    }

    /// <summary>
    /// Reads the fields directly, so saving sends no RPCs and raises no events.
    /// </summary>
    public void SaveData(ref MissionSaveData data)
    {
        data.hackerChargesAmmo = availableAmmo;
        data.hackerChargesHealthKit = availableHealth;
        data.hackerChargesBribe = availableBribes;
        data.hackerChargesVirus = availableViruses;
        data.hackerChargesDdos = availableDDOS;
        data.hackerChargesSocialEngineer = availableSocialEngineer;
        data.hackerChargesCleaner = availableCleaner;
    }

    public void LoadData(MissionSaveData data)
    {
        // Saves older than SAVE_7 leave every count at its current value. Newer saves load through
        // the setters, so in multiplayer each of the seven counts is also sent to the other
        // clients.
        if (GameVersionUtil.StringToGV(data.gameVersion) >= GameVersion.SAVE_7)
        {
            AvailableAmmo = data.hackerChargesAmmo;
            AvailableHealthKit = data.hackerChargesHealthKit;
            AvailableBribes = data.hackerChargesBribe;
            AvailableViruses = data.hackerChargesVirus;
            AvailableDdos = data.hackerChargesDdos;
            AvailableSocialEngineer = data.hackerChargesSocialEngineer;
            AvailableCleaner = data.hackerChargesCleaner;
        }
    }
    #endregion

}
