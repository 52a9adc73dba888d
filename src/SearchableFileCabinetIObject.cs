/*
 * A file cabinet whose drawer slides out when searched. The interacting peer sets the searched
 * flag, runs Action and sends Action to the others. Action moves the drawer, disables further
 * interaction, plays the sound at the cabinet and fires the event. The flag is saved and reloaded
 * by replaying the interaction, and the master client sends it to players who join after a search
 * so their drawer opens too.
 */
using System;
using System.Text;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SearchableFileCabinetIObject : InteractableObject
{
    public enum SaveFileCabinetData
    {
        hasBeenSearched
    }

    public GameObject drawer;

    [Tooltip("The position in which the drawer should end up when it opens, in local space")]
    public Vector3 drawerOpenPosition;

	[SerializeField] private SECTR_AudioCue _searchableFileCabinetSound;

    private bool hasBeenSearched = false;
    
    public override void FirstStart() { }

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;

        if (hasBeenSearched)
        {
            photonView.RPC("RPC_SyncHasBeenSearched", newPlayer, hasBeenSearched);
        }
    }

    public override void InitAfterLoading()
    {
    }
    public override void TriggerActionFromMC()
    {
    }
    public override void TriggerAction(bool isholding = false)
    {
        hasBeenSearched = true;
        Action();
        photonView.RPC("Action", PhotonTargets.Others, -1000);
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        hasBeenSearched = true;
        PlayAnimation();
        IsDeactivated = true;

        // The sound is created at the origin and then placed at the cabinet by SetPosition.
        JallaTec.Factory.New(_searchableFileCabinetSound, Vector3.zero).
            SetAudioBus (AudioBusManager.GetLevelSFXBus ()).
            SetPosition (transform.position).
            InstantiateAndPlay ();

        TriggerEvent();
    }

    void PlayAnimation()
    {
        // The drawer moves to a fixed local target, so a repeated call from both Action and a sync
        // ends in the same place.
        iTween.MoveTo(drawer, iTween.Hash("position", drawerOpenPosition, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutBack));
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

        SaveSerialization.Append(ref serializer, SaveFileCabinetData.hasBeenSearched.ToString(), hasBeenSearched);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        // Convectly load all the basics of the IObject
        base.LoadData(infoIO);

        // bool.Parse throws on null or on any text other than True or False.
        hasBeenSearched = bool.Parse(infoIO[SaveFileCabinetData.hasBeenSearched.ToString()]);

        if (hasBeenSearched)
        {
            // TriggerAction already sends Action to others, so the sync RPC after it only repeats
            // the drawer move there.
            TriggerAction();
            photonView.RPC("RPC_SyncHasBeenSearched", PhotonTargets.Others, hasBeenSearched);
        }
    }

    [RPC]
    protected void RPC_SyncHasBeenSearched(bool hasBeenSearched)
    {
        this.hasBeenSearched = hasBeenSearched;
        if (hasBeenSearched)
        {
            PlayAnimation();
        }
    }
}
