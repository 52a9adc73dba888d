/*
 * Semtex pickup that plays the pickup animation and then uses the base Action to fire events and
 * destroy itself. It can also be shown or hidden for everyone in the room.
 */
using UnityEngine;

public class SemtexIObject : PickableIObject
{
	private void Start()
	{
		// FirstStart initialises the pickable and disables the trigger collider on clients.
		FirstStart();
	}

	protected override void InitializePickableObject()
	{
		base.InitializePickableObject();
		
		pickableType = PickableObjectType.Semtex;
	}

	public override void Action(int aiViewID = -1000)
	{
		var agentAnimationController = GameInfoHelper.GetMyAvatar().GetComponent<AgentAnimationController>();
        agentAnimationController.PickUpItem(transform.position);
        RemovePromptMessage();
        base.Action();
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.PickableSemtex, false);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(gameObject);
    }

	public void SetActive(bool isactive)
	{
		gameObject.SetActive(isactive);
		// PhotonTargets.Others is not buffered, so players who join later do not receive this
		// change.
		photonView.RPC("SetActiveRPC", PhotonTargets.Others, isactive);
	}

	[RPC]
	public void SetActiveRPC(bool isactive)
	{
		gameObject.SetActive(isactive);
	}
}
