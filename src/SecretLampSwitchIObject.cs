/*
 * A hidden switch that turns a lamp by a set rotation. The interacting peer sets the turned flag,
 * runs Action and sends Action to the others. Action rotates the lamp, disables interaction and
 * fires the event. The flag is saved and reloaded, and the master client sends it to each player
 * who joins, whether it is true or false.
 */
using System;
using System.Text;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SecretLampSwitchIObject : InteractableObject
{
    public enum SaveSecretLampSwitchData
    {
        hasBeenTurned
    }
    public GameObject lamp;

    [Tooltip("The rotation with which the lamp should end up when it opens, in local space")]
    public Vector3 turnedPosition;

    private bool hasBeenTurned = false;
    public bool HasBeenTurned { get { return hasBeenTurned; } }
    
    public override void FirstStart() { }

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;

        // Both false and true are sent; a false value only sets the flag on the new peer.
        photonView.RPC("RPC_SyncHasBeenTurned", newPlayer, hasBeenTurned);
    }

    public override void InitAfterLoading()
    {
    }
    public override void TriggerActionFromMC()
    {
    }
    public override void TriggerAction(bool isholding = false)
    {
        hasBeenTurned = true;
        Action();
        photonView.RPC("Action", PhotonTargets.Others, (int)0);
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        hasBeenTurned = true;
        TurnLamp();
        IsDeactivated = true;
        TriggerEvent();
    }

    void TurnLamp()
    {
        // RotateAdd adds turnedPosition to the lamp's current rotation, so every call turns it
        // further. For example, an amount of (0, 90, 0) applied twice ends 180 degrees from the
        // start.
        iTween.RotateAdd(lamp, iTween.Hash("amount", turnedPosition, "time", 1f, "easetype", iTween.EaseType.easeInOutCirc));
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

        SaveSerialization.Append(ref serializer, SaveSecretLampSwitchData.hasBeenTurned.ToString(), HasBeenTurned);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        // Convectly load all the basics of the IObject
        base.LoadData(infoIO);

        // bool.Parse throws on null or on any text other than True or False.
        hasBeenTurned = bool.Parse(infoIO[SaveSecretLampSwitchData.hasBeenTurned.ToString()]);

        if (HasBeenTurned)
        {
            TriggerAction();
        }
        else
        {
            // Sent only when false, since TriggerAction has already sent Action to others.
            photonView.RPC("RPC_SyncHasBeenTurned", PhotonTargets.Others, hasBeenTurned);
        }
    }

    [RPC]
    protected void RPC_SyncHasBeenTurned(bool hasBeenBugged)
    {
        this.hasBeenTurned = hasBeenBugged;

        if (hasBeenBugged)
        {
            TurnLamp();
        }
    }
}
