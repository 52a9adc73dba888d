/*
 * Wrench pickup: Start runs FirstStart, and Action plays the pickup animation, removes the prompt
 * and lets the base Action fire events and network-destroy the object.
 */
using UnityEngine;

public class WrenchIObject : PickableIObject
{
	private void Start()
	{
		FirstStart();
	}

	protected override void InitializePickableObject()
	{
		base.InitializePickableObject();
		
		pickableType = PickableObjectType.Wrench;
	}

	public override void Action(int aiViewID = -1000)
	{
		AgentAnimationController agentAnimationController;

		agentAnimationController = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
		agentAnimationController.PickUpItem(transform.position);
		// Dequeued here, before base.Action destroys the object.
		RemovePromptMessage();

		base.Action();
	}

	public override void SendPromptMessage()
	{
		PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableWrench, false);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(gameObject);
	}
}
