/*
 * A wardrobe that slides to a set local position when used. The interacting peer marks it moved,
 * runs Action locally and sends Action to the others. Action starts the move, plays a pausable
 * sound attached to the wardrobe and fires the event. The moved state is saved and reloaded by
 * replaying the interaction, and the master client sends it to later joiners, who only replay the
 * movement.
 */
using Photon;
using UnityEngine;
using System;
using System.Text;

[RequireComponent(typeof(PhotonView))]
public class MovableWardrobe : InteractableObject {
	
	public enum SaveMovableWardrobeData
	{
		hasBeenMoved
	}
    
    [Tooltip("The position in which the cabinet should end up when it opens, in local space")] 
    public Vector3 movedPosition;
    
	private bool hasBeenMoved = false;
	[SerializeField] private SECTR_AudioCue _moveWardrobeSound;
	
	public override void FirstStart(){}

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;

        if(hasBeenMoved)
        {
            photonView.RPC("RPC_SyncHasBeenMoved", newPlayer, hasBeenMoved);
        }
    }

	public override void InitAfterLoading() {
	}
	
	public override void TriggerActionFromMC()
	{
	}
	
	public override void TriggerAction(bool isholding = false)
	{
		hasBeenMoved = true;
	 	Action();
	 	photonView.RPC("Action", PhotonTargets.Others, -1000);
	}
	
	[RPC]
	public override void Action(int aiViewID = -1000)
	{
		hasBeenMoved = true;
		PlayAnimation();

		// SetParent(transform) attaches the sound to the wardrobe so it travels with it.
		JallaTec.Factory.New(_moveWardrobeSound, Vector3.zero).
			SetAudioBus (AudioBusManager.GetLevelSFXBus ()).
			SetPausable (true).
			SetParent (transform).
			InstantiateAndPlay ();
		
		IsDeactivated = true;
		TriggerEvent();
	}

	void PlayAnimation()
	{
		Debug.LogError("Moving movable wardrobe... hopefully");
		// MoveTo with islocal treats movedPosition as a fixed local target, so a repeated call on
		// a wardrobe that has already moved leaves it in place.
		iTween.MoveTo(this.gameObject, iTween.Hash("position", movedPosition, "islocal", true, "time", 3f, "easetype", iTween.EaseType.easeInOutCubic));
	}

	public override void SendPromptMessage()
	{
		PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.Interact);
	}

	public override void RemovePromptMessage()
	{
		PromptManager.instance.DequeuePrompt(this.gameObject);
	}
	
  	public override void SaveData(ref MissionSaveData data)
  	{
		base.SaveData(ref data);
		
		StringBuilder serializer = SaveSerialization.GetNewSerializer();
	 	
		SaveSerialization.Append(ref serializer, SaveMovableWardrobeData.hasBeenMoved.ToString (), hasBeenMoved );
	 	
	 	SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
  	}
  
  	public override void LoadData(SaveDictionary infoIO)
  	{
	 	// Convectly load all the basics of the IObject
	 	base.LoadData(infoIO);
	 	
	 	// bool.Parse throws on null or on any text other than True or False.
	 	hasBeenMoved = bool.Parse(infoIO[SaveMovableWardrobeData.hasBeenMoved.ToString ()]);
	 	
	 	if(hasBeenMoved)
	 	{
	 		// Replaying the interaction fires the event again and sends Action to others before
	 		// the sync RPC is sent.
	 		TriggerAction();
			photonView.RPC("RPC_SyncHasBeenMoved", PhotonTargets.Others, hasBeenMoved);
	 	}
	}

	[RPC]
	protected void RPC_SyncHasBeenMoved(bool hasBeenMoved)
	{
		this.hasBeenMoved = hasBeenMoved;
		
		if(hasBeenMoved)
		{
			PlayAnimation();
		}
	}
}
