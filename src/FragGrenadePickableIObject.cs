/*
 * Fragmentation grenade pickup. A tap or hold passes a fragmentation gadget to the base class
 * pickup routine, and the pickup queues and dequeues its own prompt per GameObject.
 */
using UnityEngine;

public class FragGrenadePickableIObject : PickableIObject
{
    void Start()
    {
        InitializePickableObject();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
        // Assigned after base initialization so this type is the one that remains.
        pickableType = PickableObjectType.FragGrenade;
    }

    public override void TriggerAction(bool isholding = false)
    {
        Action();
    }

    public override void Action(int aiViewID = -1000)
    {
        PickUpGadget(GadgetType.GrenadeFragmentation);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableGrenadeFrag);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
