/*
 * Knockout gas grenade lying in the level. Taking it adds a GrenadeKnockoutGas gadget to the
 * inventory through PickUpGadget, which then destroys the object over the network.
 */
using UnityEngine;

public class KnockoutGasGrenadeIObject : PickableIObject
{
    private void Start()
    {
        InitializePickableObject();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();

        pickableType = PickableObjectType.KnockoutGrenade;
    }

    public override void TriggerAction(bool isholding = false)
    {
        // Calls Action directly because PickUpGadget shows the pickup message itself, after the
        // inventory check.
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        PickUpGadget(GadgetType.GrenadeKnockoutGas);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableGrenadeKnockoutGas, false);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
   
}
