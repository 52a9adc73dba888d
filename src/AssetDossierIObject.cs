/*
 * Pickup dossier that gives the local hacker a local asset of the type stored in localAssetType,
 * then removes itself from the network. Picking it up grants the asset and shows a positive
 * message, destroys the networked object, dequeues the prompt, raises OnObjectPickedUp and bumps
 * an achievement stat. The asset type can be set before pickup through SetIntelObjType. It
 * survives save and load as a single key, after which the dossier is made active again.
 */
using EnumOptimization.Generics;
using System;
using System.Text;

public class AssetDossierIObject : PickableIObject
{
    public const string PrefabPath = "Items/Pickups/AssetDossierPickup";
    public LocalAssetType localAssetType = LocalAssetType.Ammo;
    private string playerMessageText;

    /// Pickable object Saved data enum.
    public enum SavedDossierData : int
    {
        localAssetType,
    }

	// Use this for initialization
	void Start () 
    {
        // Start also sets pickableType directly after InitializePickableObject. It makes sure a
        // FloorZoneActor exists, adding one when the GameObject has none.
        InitializePickableObject();
        pickableType = PickableObjectType.AssetDossier;
        var asset = GetComponent<FloorZoneActor>();

        if(asset == null)
        {
            asset = gameObject.AddComponent<FloorZoneActor>();
        }
	}

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
        pickableType = PickableObjectType.AssetDossier;
    }

    public void SetIntelObjType(LocalAssetType assetType)
    {
        localAssetType = assetType;
    }

    /// <summary>
    /// Replaces the base version with only the interactable type assignment.
    /// </summary>
    public override void FirstStart()
    {
        type = InteractableObjectType.PickableObject;
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        // The grant passes 0 as the second argument of AddLocalAsset, alongside the stored type.
        AddAssetAndPlayerMessage();
        SetDossierIOActive(false);
        RemovePromptMessage();

        // Listeners receive this dossier after its network destruction has already been requested.
        if (OnObjectPickedUp != null)
        {
            OnObjectPickedUp(this);
        }

        GameAchievements.instance.IncreaseSteamDossierStat();
    }

    private void AddAssetAndPlayerMessage()
    {
        HackerController.instance.AddLocalAsset(localAssetType, 0);
        PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, GetPlayerMessageText());
    }


    protected override string GetPlayerMessageText()
    {
        // Each listed asset type maps to its own dossier message. A type that is not covered
        // leaves playerMessage holding whatever value it had before.
        switch (localAssetType)
        {
            case LocalAssetType.Ammo:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.DossierAmmo);
                break;

            case LocalAssetType.Bribe:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.DossierBribe);
                break;

            case LocalAssetType.Cleaner:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.DossierCleaner);
                break;

            case LocalAssetType.HealthKit:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.DossierHealth);
                break;

            case LocalAssetType.SocialEngineer:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.DossierSocEng);
                break;
        }
        return playerMessage;
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.DossierPickup);
    }

    public override void RemovePromptMessage()
    {
        // Checks that the prompt manager still exists before dequeuing.
        if (PromptManager.instance)
        {
            PromptManager.instance.DequeuePrompt(gameObject);
        }
    }

    private void SetDossierIOActive(bool active)
    {
        // Passing true only reactivates the GameObject. Passing false destroys it across the
        // network through its PhotonView instead of deactivating it.
        if (active == true)
            gameObject.SetActive(active);
        else
            PhotonNetwork.Destroy(photonView);
    }

    #region Save/Load

    /// <summary>
    /// Saves the data.
    /// </summary>
    /// <returns>The data.</returns>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        
        // Runs after the base data is written. It appends one key, named after
        // SavedDossierData.localAssetType, to the last ioInfo entry, and LoadData reads it back
        // under the same name.
        StringBuilder serializer = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref serializer, SavedDossierData.localAssetType.ToString(), localAssetType);
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    /// <summary>
    /// Loads the saved data.
    /// </summary>
    /// <param name="data">Data saved.</param>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        localAssetType = Enum<LocalAssetType>.Parse(infoIO[SavedDossierData.localAssetType.ToString()], false, true);
        // After loading, the dossier is made active again, so a saved dossier reappears.
        SetDossierIOActive(true);
    }

    #endregion
}
