/*
 * Nerve gas grenade pickup: Action hands GadgetType.GrenadeNerveGas to PickUpGadget, which checks
 * for inventory room, plays the pickup animation, stores the gadget and network-destroys this
 * object.
 */
using UnityEngine;

public class NerveGasGrenadeIObject : PickableIObject
{
    private void Start()
    {
        InitializePickableObject();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();

        pickableType = PickableObjectType.NervegasGrenade;
    }

    public override void TriggerAction(bool isholding = false)
    {
        // Bypasses the base TriggerAction so that the message is shown only once, from
        // PickUpGadget.
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        PickUpGadget(GadgetType.GrenadeNerveGas);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableGrenadeNerveGas, false);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
