/*
 * A trigger volume that reacts when a collider tagged Player enters. It reacts if that player has
 * a weapon controller with a current weapon, or has a weapon controller and an inventory with a
 * holster. It notifies OnMetalDetectorTriggered listeners and, on a non-client peer, calls
 * TriggerAction on the event object.
 */
using System;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class MetalDetectorTriggerIObject : InteractableObject
{
    public Action<MetalDetectorTriggerIObject, bool> OnMetalDetectorTriggered;
    public override void FirstStart()
    {
        // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts pass through this volume.
        gameObject.layer = 2;
    }

    public override void InitAfterLoading()
    {
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        if (collider.tag.Equals("Player"))
        {
            AgentWeaponController awc = collider.gameObject.GetComponentInChildren<AgentWeaponController>();
			Inventory inventory = collider.gameObject.GetComponent<Inventory>();
            if (awc != null)
            {
                if (awc.currentWeapon != null)
                {
                    TriggerAction();
                }
                else if (inventory != null && inventory.holster != null )
                {
                	TriggerAction();
                }
            }
        }
    }
    
	public override void TriggerActionFromMC()
	{
	}

	public override void TriggerAction(bool isholding = false)
	{
        if (OnMetalDetectorTriggered != null)
        {
            // The bool tells listeners whether this peer also runs Action.
            OnMetalDetectorTriggered(this, !GameInfo.isClient);
        }

		if (!GameInfo.isClient)
		{
			Action();	
		}
	}

    [RPC]
	public override void Action(int aiViewID = -1000)
	{
		InteractableObject currentInteractableObject = GetEventObject();
		if (currentInteractableObject != null)
		{
			currentInteractableObject.TriggerAction();
		}
	}

	public override void SendPromptMessage()
	{
	}

	public override void RemovePromptMessage()
	{
	}
}
