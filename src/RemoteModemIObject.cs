/*
 * Remote modem pickup. Action checks for inventory room, plays the pickup animation, stores
 * GadgetRemoteModem and updates the HUD. It then network-destroys the object and runs the base
 * Action for the event and OnObjectPickedUp.
 */
using UnityEngine;

public class RemoteModemIObject : PickableIObject
{
	protected void Start()
	{
		InitializePickableObject();
	}

	protected override void InitializePickableObject()
	{
		base.InitializePickableObject();
		
		pickableType = PickableObjectType.RemoteModem;
	}

	public override void Action(int aiViewID = -1000)
	{
        // Without gadget room the method returns and the modem stays in place.
        if (!Inventory.instance.CanPickupGadget()) return;

        GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>().PickUpItem(transform.position);
        RemovePromptMessage();
        Inventory.instance.AddOrSwapGadget(GadgetType.GadgetRemoteModem, transform);
		Inventory.instance.UpdateEquipmentHUD(GadgetType.GadgetRemoteModem, true);
		PhotonNetwork.Destroy(gameObject);
		base.Action();
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableRemoteModem, false);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
