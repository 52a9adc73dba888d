/*
 * A spot for placing semtex that starts hidden and non-interactive. Appear shows the indicator and
 * enables interaction. Using the spot, here and through Action on the other peers, swaps the
 * indicator for the semtex prop and fires the event.
 */
using UnityEngine;
using Photon;
using System;

[RequireComponent(typeof(PhotonView))]
public class SemtexPlacementIObject : InteractableObject
{
    public GameObject placementIndicator;
    public GameObject semtexProp;
    
    public override void FirstStart()
    {
        semtexProp.SetActive(false);
        placementIndicator.SetActive(false);

        IsDeactivated = true;
    }
    
    /// <summary>
    /// Appear acts only on this peer and sends nothing to others.
    /// </summary>
    public void Appear()
    {
        IsDeactivated = false;
        placementIndicator.SetActive(true);
    }
    
    public override void InitAfterLoading() {
    }
    
    public override void TriggerActionFromMC()
    {
    }
    
    public override void TriggerAction(bool isholding = false)
    {
        Action();
        photonView.RPC("Action", PhotonTargets.Others, -1000);
    }
    
    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        placementIndicator.SetActive(false);
        semtexProp.SetActive(true);
        
        IsDeactivated = true;
        TriggerEvent();
    }
    
    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.PlaceSemtex);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(this.gameObject);
    }
}
