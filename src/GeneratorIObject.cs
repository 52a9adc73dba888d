/*
 * A generator interaction that only fires the object's event, here and on the other peers. TurnOn
 * is a separate call that starts the particle effect on this and the other peers. Neither path is
 * saved or replayed for players who join later.
 */
using System;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class GeneratorIObject : InteractableObject
{
    public ParticleSystem particles;

    public override void FirstStart() 
    {

    }

    public override void InitAfterLoading()
    {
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
        TriggerEvent();
    }

    public void TurnOn()
    {
        TurnOnRPC();
        photonView.RPC("TurnOnRPC", PhotonTargets.Others);
    }

   [RPC]
    public void TurnOnRPC()
    {
        particles.Play();
    }

    public override void SendPromptMessage()
    {
        PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.Interact);
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(this.gameObject);
    }
}
