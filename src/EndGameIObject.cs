/*
 * Offers the end-mission prompt. Using it shows the end-mission HUD on this peer once and asks the
 * other peers to show it too. The request is buffered, so peers that join later also receive it.
 */
using Photon;
using UnityEngine;
using System;

[RequireComponent(typeof(PhotonView))]
public class EndGameIObject : InteractableObject
{
    public GameObject endMissionHUD;

    private bool showingEndMission = false;



    public override void FirstStart()
    {
    	type = InteractableObjectType.EndGame;

		// For the MC role the whole root object is switched off, so that role never
		// sees the exit.
		if (GameInfo.gameRole == GameRole.MC) {
			transform.root.gameObject.SetActive (false);
		}
    }
    
	public override void InitAfterLoading() {
	}

	public override void TriggerActionFromMC()
	{
	}

	public override void TriggerAction(bool isholding = false)
	{
		Action();
	}
    
	public override void Action(int aiViewID = -1000)
	{
        // showingEndMission is never cleared, so any later use on this peer does nothing.
        if (!showingEndMission)
        {
            showingEndMission = true;
            RemovePromptMessage();
            Instantiate(endMissionHUD);
            // OthersBuffered keeps the call in the room, so players joining later also instantiate
            // the HUD.
            photonView.RPC("TellMCEndMission", PhotonTargets.OthersBuffered);
        }
	}

    
    [RPC]
    void TellMCEndMission() {
        Instantiate(endMissionHUD);
    }
    

	public override void SendPromptMessage()
	{
		PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.EndMission);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(this.gameObject);
	}
}
