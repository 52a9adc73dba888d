/*
 * Base class for objects the player can pick up. A pickup starts in TriggerAction, which records
 * it with FootprintManager and shows a message. It then moves to Action, which fires the linked
 * event and the static OnObjectPickedUp, detaches any marker and destroys the object across the
 * network. Gadget subclasses use PickUpGadget instead, which adds the item to the inventory.
 * pickableType, set by each subclass's InitializePickableObject, chooses the message text and is
 * written by SaveData.
 */
using System;
using UnityEngine;
using EnumOptimization;

public class PickableIObject : InteractableObject
{
    public enum SavedPickableData {
        pickableType
    }

    /// <summary>
    /// Raised with the picked object just before it is network-destroyed, by both Action and
    /// PickUpGadget.
    /// </summary>
    public static Action<PickableIObject> OnObjectPickedUp;

    public string playerMessage = "has been picked up";

	[HideInInspector]
	public PickableObjectType pickableType;

	public ParticleSystem LootGlintParticles = null;

	private bool hasFirstStartRun = false;

	public virtual bool HasBeenThrown { get; set; }

	public PickableIObject()
	{
		HasBeenThrown = false;
	}

    protected override void Awake()
    {
        base.Awake();

        // An object without an existing GUID link registers one with DYNAMIC_GUID so that the save
        // system can find it.
        if (SaveManager.GetGuidLink (this) == null) {
            SaveManager.instance.GuidLinks.Add(new SaveManager.GuidLink { comp = this, guid = DYNAMIC_GUID });
        }
    }

    protected virtual string GetPlayerMessageText()
    {
        // AssetDossier and any type not listed keep the current playerMessage, which is "has been
        // picked up" by default.
        switch (pickableType)
        {
			case PickableObjectType.Ammo:
				playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Ammo);
				break;
			case PickableObjectType.Health:
				playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Health);
				break;
			case PickableObjectType.Weapon:
				playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Weapon);
				break;
			case PickableObjectType.Pager:
				playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Pager);
				break;
            case PickableObjectType.RemoteModem:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Modem);
                break;
            case PickableObjectType.Semtex:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Semtex);
                break;
            case PickableObjectType.FragGrenade:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.FragGrenade);
                break;
            case PickableObjectType.FlashbangGrenade:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.FlashbangGrenade);
                break;
            case PickableObjectType.KnockoutGrenade:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.KnockoutGasGrenade);
                break;
            case PickableObjectType.NervegasGrenade:
                playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.NerveGasGrenade);
                break;
			case PickableObjectType.Wrench:
				playerMessage = PromptManager.instance.GetPlayerMessage(GamePrompts.Wrench);
				break;
			case PickableObjectType.AssetDossier:
				break;                                                           
        }

        return playerMessage;
    }
   
    public override void FirstStart() //called from Start() - Virtual because it differs between pickables
    {
        InitializePickableObject();
        // On clients the interaction trigger collider is switched off, so the pickup cannot be
        // used from there.
        if (GameInfo.isClient)
        {
            var trigger = GetComponentInChildren<InteractableObjectTrigger>();
            trigger.collider.enabled = false;
        }

        hasFirstStartRun = true;
    }

	protected virtual void InitializePickableObject()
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
        FootprintAndPlayerMessage();
        Action();
    }

    protected void FootprintAndPlayerMessage()
    {
        // Health pickups count only when the local avatar is hurt: at health 75 the pickup is
        // recorded and announced, while at 100 nothing happens. All other types always go through.
        if (pickableType != PickableObjectType.Health ||
            GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>().health < 100f)
        {
            FootprintManager.instance.PickedupIObject(this);
            PlayerMessageManager.instance.ShowPlayerMessage(
                PlayerMessageManager.PlayerMessageType.Simple,
                PlayerMessageManager.PlayerMessageNotificationType.Positive,
                GetPlayerMessageText());
        }
    }

    public override void Action(int aiViewID = -1000)
    {
        TriggerEvent();

        if (OnObjectPickedUp != null)
            OnObjectPickedUp(this);

        var marker = GetComponentInChildren<MarkerHandler>();

        // Unparents the marker so that PhotonNetwork.Destroy of this object does not take the
        // marker along.
        if (marker)
            marker.gameObject.transform.parent = null;

        PhotonNetwork.Destroy(gameObject);
    }

    public override void SendPromptMessage()
    {
    }

    public override void RemovePromptMessage()
    {
    }
   
    protected void PickUpGadget(GadgetType gadgetType)
    {
        // With no room for a gadget nothing happens: no message is shown, no event fires, and the
        // object stays.
        if (!Inventory.instance.CanPickupGadget()) return;

        GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>().PickUpItem(transform.position);
        RemovePromptMessage();
        FootprintAndPlayerMessage();
        Inventory.instance.AddOrSwapGadget(gadgetType, transform);
        Inventory.instance.UpdateEquipmentHUD(gadgetType, true);

        if (OnObjectPickedUp != null)
            OnObjectPickedUp(this);
        
        PhotonNetwork.Destroy(gameObject);
    }

    public override void SaveData(ref MissionSaveData data) {
        base.SaveData(ref data);

        // If FirstStart has not run, pickableType may still be unset, so the subclass
        // initialisation runs before the value is written.
        if (!hasFirstStartRun) InitializePickableObject();

        var serializer = SaveSerialization.GetNewSerializer();

        SaveSerialization.Append(ref serializer, SavedPickableData.pickableType.ToString(), pickableType);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
     }
}
