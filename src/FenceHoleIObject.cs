/*
 * Lets a player cut a hole in a fence. The interacting peer marks the fence cut and runs Action,
 * then sends Action to the other peers. Action hides the blocking object, plays the cut sound and
 * fires the object's event. The cut state is saved and loaded. The master client sends the state
 * to players who join after the cut. They only hide the blocking object and get neither the sound
 * nor the event.
 */
using System;
using System.Text;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class FenceHoleIObject : InteractableObject
{
    public enum SaveFenceHole
    {
    	hasBeenCut
    }

    [Tooltip("The gameObject that should be removed when the triggers the object")] 
    public GameObject objectToRemove;
    
	private bool hasBeenCut = false;
	[SerializeField] private SECTR_AudioCue _fenceHoleCutSound;

    public override void FirstStart() {}

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;

        if(hasBeenCut)
        {
            photonView.RPC("RPC_SyncHasBeenCut", newPlayer, hasBeenCut);
        }
    }

	public override void InitAfterLoading() {
	}
	
	public override void TriggerActionFromMC()
	{
	}
	
	public override void TriggerAction(bool isholding = false)
	{
		hasBeenCut = true;
		Action();
		photonView.RPC("Action", PhotonTargets.Others, -1000);
	}
	
	[RPC]
	public override void Action(int aiViewID = -1000)
	{
		DisableGameObject();
		hasBeenCut = true;
        IsDeactivated = true;

		JallaTec.Factory.New(_fenceHoleCutSound, this.transform.position).
			SetAudioBus (AudioBusManager.GetLevelSFXBus ()).
			InstantiateAndPlay ();

		TriggerEvent();
	}
	
	private void DisableGameObject()
	{
		objectToRemove.SetActive(false);
	}
	
	public override void SendPromptMessage()
	{
		PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.CutOpen);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(this.gameObject);
	}
	
	public override void SaveData(ref MissionSaveData data)
	{
		base.SaveData(ref data);
		
		StringBuilder serializer = SaveSerialization.GetNewSerializer();
	 	
		SaveSerialization.Append(ref serializer, SaveFenceHole.hasBeenCut.ToString (), hasBeenCut );
	 	
	 	SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
	}
	 
	public override void LoadData(SaveDictionary infoIO)
	{
	 	// Convectly load all the basics of the IObject
		base.LoadData(infoIO);
	 	
	 	// bool.Parse throws on null or on any text other than True or False.
	 	hasBeenCut = bool.Parse(infoIO[SaveFenceHole.hasBeenCut.ToString ()]);
	 	
	 	if(hasBeenCut)
	 	{
	 		// Replaying the full interaction fires the event again after loading and sends Action
	 		// to the others. The sync RPC after it only hides the object there a second time.
	 		TriggerAction();
			photonView.RPC("RPC_SyncHasBeenCut", PhotonTargets.Others, hasBeenCut);
	 	}
	}

	[RPC]
	protected void RPC_SyncHasBeenCut(bool hasBeenCut)
	{
		this.hasBeenCut = hasBeenCut;
		
		if(hasBeenCut)
		{
			DisableGameObject();
		}
	}
}
