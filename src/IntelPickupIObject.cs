/*
 * Intel pickup that announces itself with a collected/total count when taken. It is hidden rather
 * than destroyed, on this client and on every other one through a buffered Photon RPC. Its type
 * comes from SetIntelObjType, which the spawner calls, and that type picks the message text.
 * SaveData writes the type, and LoadData shows the object again after the base load.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using EnumOptimization;

public class IntelPickupIObject : PickableIObject
{
    public enum SavedIntelData
    {
        overwriteFloor,
        manualSetFloor,
        intelObjectType
    }

	public IntelObject intelObjectType;
    
    private string playerMessageText;

    private void Start()
    {
        // Sets type to IntelPickup and pickableType to Intel, then makes sure a FloorZoneActor is
        // attached.
        InitializePickableObject();

        FloorZoneActor floor = GetComponent<FloorZoneActor>();
        if (floor == null)
        {
            floor = gameObject.AddComponent<FloorZoneActor>();
        }
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
 
		type = InteractableObjectType.IntelPickup;
		pickableType = PickableObjectType.Intel;
    }

    public void SetIntelObjType(IntelObject type)
    {
        intelObjectType = type;
    }

    /// <summary>
    /// Overrides the base FirstStart, so it neither reinitialises the pickable nor disables the
    /// client trigger collider; it only sets type.
    /// </summary>
    public override void FirstStart() //called from Start() - Virtual because it differs between pickables
    {
        type = InteractableObjectType.IntelPickup;
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
        // Skips the base call to FootprintAndPlayerMessage because Action makes that call itself.
        Action();
    }

    /// <summary>
    /// The object is deactivated instead of network-destroyed, which lets LoadData bring it back
    /// through the same RPC.
    /// </summary>
    public override void Action(int aiViewID = -1000)
    {
        FootprintAndPlayerMessage();
        
        string text = GetPlayerMessageText();

        ConsoleWindow.instance.PostNewLineText(text,
            ConsoleColors.ConsoleColor.IntelAcquired, true);

        RemovePromptMessage();
        SetIntelIOActive(false);
    }

    [RPC]
    private void SetActiveOnMc(bool active)
    {
        gameObject.SetActive(active);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.IntelPickup, false);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }

    /// <summary>
    /// Any type other than the five devices leaves playerMessageText as it was, and a null there
    /// concatenates as empty. With 3 intel obtained out of 7, the result is "&lt;message&gt;
    /// (3/7)".
    /// </summary>
    protected override string GetPlayerMessageText()
    {
        switch (intelObjectType)
        {
            case IntelObject.InfoDeviceCD:
                playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.CD);
                break;
            case IntelObject.InfoDeviceCasette:
                playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Cassette);
                break;
            case IntelObject.InfoDeviceMD:
                playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.MD);
                break;
            case IntelObject.InfoDeviceVHS:
                playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.VHS);
                break;
            case IntelObject.InfoDeviceFloppy:
                playerMessageText = PromptManager.instance.GetPlayerMessage(GamePrompts.Floppy);
                break;
        }

        return playerMessageText + " " + "(" + FootprintManager.instance.IntelObtainedInLevel + "/" +
                             InfoLevel.instance.CollectibleIntelInScene + ")";
    }

    /// <summary>
    /// Sets the state locally and on all other clients by buffered RPC, so players who join later also get it.
    /// </summary>
    private void SetIntelIOActive(bool active)
    {
        photonView.RPC("SetActiveOnMc", PhotonTargets.OthersBuffered, active);
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Hidden state reaches later joiners through the RPC buffer; a hidden intel object is
    /// inactive and gets no Photon callbacks, so this sends only while it is shown.
    /// </summary>
    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);
        // Only the master client sends, so the new player receives the hide from a single sender.
        if (!PhotonNetwork.isMasterClient) return;
        if (!gameObject.activeSelf)
        {
            photonView.RPC("SetActiveOnMc", newPlayer, false);
        }
    }

    public override void SaveData(ref MissionSaveData data) {
        base.SaveData(ref data);

         var serializer = SaveSerialization.GetNewSerializer();

         // The key is the enum member's name, "intelObjectType". It is appended to the ioInfo
         // entry that the base SaveData added last.
         SaveSerialization.Append(ref serializer, SavedIntelData.intelObjectType.ToString(), intelObjectType);
         
         SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
     }

    public override void LoadData(SaveDictionary infoIO) {
		base.LoadData(infoIO);
        // Reactivates the object locally and, through the buffered RPC, on the other clients after
        // loading.
        SetIntelIOActive(true);
    }
}
