using System;
using System.Text;
using UnityEngine;

/// <summary>
/// A breaker box whose bugged state is saved, loaded and pushed to players who join later.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class BuggableCircuitBreakerIObject : InteractableObject
{
    public delegate void CircuitBuggedHandler (BuggableCircuitBreakerIObject sender);
    public event CircuitBuggedHandler CircuitBugged;

    public GameObject lid;
    [Tooltip ("The rotation with which the lid should end up when it opens, in local space")]
    public Vector3 lidOpenPosition;
    [SerializeField] private SECTR_AudioCue _lidOpenSound;
    public enum SaveBuggableCicuitData
    {
        hasBeenBugged
    }

    private bool hasBeenBugged = false;
    public bool HasBeenBugged { get { return hasBeenBugged; } }

    public override void FirstStart() { }

    protected void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;

        // Sent even when false, so a joining player always gets an explicit value.
        photonView.RPC("RPC_SyncHasBeenBugged", newPlayer, hasBeenBugged);
    }

    public override void InitAfterLoading()
    {
    }
    public override void TriggerActionFromMC()
    {
    }
    public override void TriggerAction(bool isholding = false)
    {
        // The flag is set here and in Action, so remote peers that run Action through the RPC
        // also keep it.
        hasBeenBugged = true;
        Action();
        photonView.RPC("Action", PhotonTargets.Others, (int)0);
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        hasBeenBugged = true;
        if(null != CircuitBugged)
        {
            CircuitBugged(this);
        }

        OpenTheLid();
        
        JallaTec.Factory.New(_lidOpenSound, this.transform.position).
            SetAudioBus (AudioBusManager.GetLevelSFXBus ()).
            InstantiateAndPlay ();
        
        IsDeactivated = true;
        // Before the mission starts, loading replays TriggerAction to restore the open lid without
        // firing the linked event again.
        if (MissionFlowManager.gameHasStarted) {
            TriggerEvent();
        }
    }
    
    void OpenTheLid()
    {
        // RotateAdd is relative, so each call turns the lid again by the same amount;
        // RPC_SyncHasBeenBugged therefore opens it only on a peer that was not yet bugged.
        iTween.RotateAdd(lid, iTween.Hash("amount", lidOpenPosition, "time", 1f, "easetype", iTween.EaseType.easeInOutCirc));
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

        SaveSerialization.Append(ref serializer, SaveBuggableCicuitData.hasBeenBugged.ToString (), HasBeenBugged );

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        // Convectly load all the basics of the IObject
        base.LoadData(infoIO);

        // A save without this key loads as not bugged; bool.Parse still throws on a value other
        // than "True" or "False".
        string bugged = infoIO[SaveBuggableCicuitData.hasBeenBugged.ToString ()];
        hasBeenBugged = bugged != null && bool.Parse(bugged);

        if(HasBeenBugged)
        {
            TriggerAction();
        }

        // Sent after the local replay so that other peers also get the restored flag.
        photonView.RPC("RPC_SyncHasBeenBugged", PhotonTargets.Others, hasBeenBugged);
    }

    [RPC]
    protected void RPC_SyncHasBeenBugged(bool hasBeenBugged)
    {
        bool wasBugged = this.hasBeenBugged;
        this.hasBeenBugged = hasBeenBugged;

        if(hasBeenBugged && !wasBugged)
        {
            OpenTheLid();
        }
    }
}
