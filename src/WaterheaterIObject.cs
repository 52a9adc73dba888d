/*
 * A water heater that is rigged by opening its valve. The interacting peer sets the rigged flag,
 * runs Action and sends Action to the others. Action plays the valve sound, turns the valve,
 * starts the particles and a looped level sound, disables interaction and fires the event. The
 * flag is saved and reloaded, and the master client sends it to every joining player. Their sync
 * turns the valve without the sound cue or the event.
 */
using System;
using System.Text;
using Photon;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class WaterheaterIObject : InteractableObject
{
    public enum SaveWaterheaterData
    {
        hasBeenRigged
    }

    public ParticleSystem particles;
    public GameObject valve;
    [Tooltip("The rotation with which the handle should end up when it opens, in local space")]
    public Vector3 valveOpenPosition;
    [SerializeField] private SECTR_AudioCue _openValueSound;
    /// <summary>
    /// This names the level audio source that TurnTheValve looks up and plays once the valve opens.
    /// </summary>
    [SerializeField] private string _openedLoopLevelAudioSourceId;

    private bool hasBeenRigged = false;
    public bool HasBeenRigged { get { return hasBeenRigged; } }

    public override void FirstStart() {}

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        if (!PhotonNetwork.isMasterClient) return;
        
        photonView.RPC("RPC_SyncHasBeenRigged", newPlayer, hasBeenRigged);
    }

    public override void InitAfterLoading()
    {
    }
    public override void TriggerActionFromMC()
    {
    }
    public override void TriggerAction(bool isholding = false)
    {
        hasBeenRigged = true;
        Action();
        photonView.RPC("Action", PhotonTargets.Others, (int)0);
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        JallaTec.Factory.New(_openValueSound, this.transform.position).
        SetAudioBus (AudioBusManager.GetLevelSFXBus ()).
        InstantiateAndPlay ();

        hasBeenRigged = true;
        TurnTheValve();
        IsDeactivated = true;
        TriggerEvent();
    }
    
    public void TurnTheValve()
    {
        // RotateAdd is relative, so each call adds valveOpenPosition again to the valve's current
        // rotation.
        iTween.RotateAdd(valve, iTween.Hash("amount", valveOpenPosition, "time", 1f, "easetype", iTween.EaseType.easeInOutCirc));
        particles.Play();
        // Only a non-negative index is played; a negative one skips the loop sound.
        var id = Audio.Level.LevelAudioSource.GetLevelSoundIndex(_openedLoopLevelAudioSourceId);
        if(id >= 0)
        {
            Audio.Level.LevelAudioSource.PlayLevelSoundAtIndex(id);			
        }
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

        SaveSerialization.Append(ref serializer, SaveWaterheaterData.hasBeenRigged.ToString(), HasBeenRigged);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    public override void LoadData(SaveDictionary infoIO)
    {
        // Convectly load all the basics of the IObject
        base.LoadData(infoIO);

        // bool.Parse throws on null or on any text other than True or False.
        hasBeenRigged = bool.Parse(infoIO[SaveWaterheaterData.hasBeenRigged.ToString()]);

        if (HasBeenRigged)
        {
            // On load this reruns the full action, including the sound cue and the event, and
            // sends Action to the others.
            TriggerAction();
        }
        else
        {
            // Sent when false; when rigged, the Action sent by TriggerAction sets the state on others.
            photonView.RPC("RPC_SyncHasBeenRigged", PhotonTargets.Others, hasBeenRigged);
        }
    }

    [RPC]
    protected void RPC_SyncHasBeenRigged(bool hasBeenRigged)
    {
        this.hasBeenRigged = hasBeenRigged;

        if (hasBeenRigged)
        {
            TurnTheValve();
        }
    }
}
