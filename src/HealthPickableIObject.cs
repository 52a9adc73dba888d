/*
 * Health pickup that refills the local player's health when it is below 100, then runs the base
 * class pickup, which destroys it. At full health it stays in place and posts an error message
 * instead.
 */
using UnityEngine;


public class HealthPickableIObject : PickableIObject
{
    void Start()
    {
        FirstStart();
    }

    protected override void InitializePickableObject()
    {
        base.InitializePickableObject();
        pickableType = PickableObjectType.Health;
    }

    public override void Action(int aiViewID = -1000)
    {
        // A health of 99 takes the refill branch. A health of 100 or more falls through to the
        // error message, and the pickup remains.
        if (GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>().health < 100)
        {
            GameInfoHelper.GetMyAvatar().GetComponent<PlayerHealth>().ReplenishHealth();
            RemovePromptMessage();
            AgentAnimationController characterAnimations = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
            characterAnimations.PickUpItem(transform.position);

            // We have to destroy the pickable (done by base class method)
            base.Action();
        }
        else
        {
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_AlreadyFullHealth");
        }
    }

    /// <summary>
    /// RPC entry that destroys this pickable's GameObject on the receiving client.
    /// </summary>
    [RPC]
    private void DestroyPickableObject()
    {
        DestroyObject(gameObject);
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableHealth);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
