/*
 * Networked PC that players can log into. By holding the interact key, a player can also connect
 * it to the network with a rootkit or with a remote modem from their inventory. Each client
 * applies a state change locally through ChangePCState, which updates the network view, inventory
 * and prompts. The client then tells the others through RPC_SyncPCState, which only stores the
 * state, and the master client reports each new connection to the mission objectives. The master
 * also pushes non-default states to joining players, and both states plus the home node flag are
 * saved and restored.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Pellatia.Common;

public class PCInteractableObject : InteractableObject
{
    #region PC States
    /// <summary>
    /// RootkitPlaced is reached only when AllowRootkit is set. ModemPlaced consumes a remote modem
    /// gadget.
    /// </summary>
    public enum PCStates
    {
        Normal,
        ModemPlaced,
        RootkitPlaced,
    }

    public GameObject brokenPCModel = null;
    public PCStates pcState = PCStates.Normal;

    public PCHackStates HackState
    {
        get
        {
            return hackState;
        }
        // The setter updates this client and sends the new value to the others. Assigning
        // hackState directly changes only this client.
        set
        {
            hackState = value;
            photonView.RPC("RPC_SyncPCHackState", PhotonTargets.Others, (int)hackState);
        }
    }
    public PCHackStates hackState = PCHackStates.Normal;
    public enum PCHackStates 
    {
        Normal,     // any state where the password has not been hacked yet
        Hacked,     // any state where the current password has been hacked
    }

    [RPC]
    protected void RPC_SyncPCHackState(int hackState)
    {
        this.hackState = (PCHackStates)hackState;
    }

    #endregion

    #region PC Sounds
    private Dictionary<PCStates, AudioClip> alarmSounds;
    private Dictionary<PCStates, AudioClip> pcSounds;
    public AudioClip pcHackedSound = null;
    public SECTR_AudioCue pcHackedAudioCue = null;
    #endregion

    public bool isHomeNode = false;                    // The PC serves as the home node of the mission.

    AddNetworkAccessPoint accessPoint;

    public bool AllowRootkit;
    public string HashRipperPassword = string.Empty;

    /// <summary>
    /// Awaking the script.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Needs an object tagged NetworkviewLogic that carries AddNetworkAccessPoint.
        // ChangePCState uses it to add this PC to the network view and remove it again.
        accessPoint = GameObject.FindGameObjectWithTag("NetworkviewLogic").GetComponent<AddNetworkAccessPoint>();
        type = InteractableObjectType.PC;

        pcSounds = new Dictionary<PCStates, AudioClip>();

        switch (pcState)
        {
            case PCStates.Normal:
            {

            }
            break;

            case PCStates.ModemPlaced:
            {

            }
            break;
        }

        // Just anticipate basic down state.  We will set the actual state before we start the mission.
        pcState = PCStates.Normal;
    }

    public override void InitAfterLoading()
    {
    }

    [RPC]
    public override void Action(int aiViewID = -1000)
    {
        // Enable PC log-in and option menu.
        if (!PCLoginHUD.instance.IsEnabled)
        {
            // Nothing happens while the login HUD is already enabled. The HUD receives this PC's
            // tag.
            PCLoginHUD.instance.EnableHUD(this.tag);
        }
    }

    public override void FirstStart()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isHolding)
    {
        // Interaction with the player
        if (!isHolding) // Tap the key
        {
            // A tap opens the login menu and never changes the connection state.
            Action();
            return;
        }

        // Hold the key to interact with the PC
        if (pcState == PCStates.Normal)
        {
            // A rootkit takes priority over a modem and needs no gadget. With neither available,
            // holding on a normal PC does nothing.
            if (AllowRootkit)
            {
                SetNewPCState(PCStates.RootkitPlaced);
            }
            else if (GameInfoHelper.GetMyAvatar().GetComponent<Inventory>().GetAmountGadget(GadgetType.GadgetRemoteModem) > 0)
            {
                SetNewPCState(PCStates.ModemPlaced);
                // The achievement unlocks when a modem placement brings the recorded gadget uses
                // to exactly 5. The count is checked only here.
                Inventory.instance.GadgetsUsed.Add(GadgetType.GadgetRemoteModem);
                if (Inventory.instance.GadgetsUsed.Count == 5)
                {
                    GameAchievements.instance.Unlock(SteamStatsAndAchievements.Achievement.FirstEchelon);
                }
            }
        }
        else if (pcState == PCStates.ModemPlaced)
        {
            // Holding on a PC with a modem takes the modem back out. A PC with a rootkit has no
            // hold action.
            SetNewPCState(PCStates.Normal);

            string playerMessages = PromptManager.instance.GetPlayerMessage(GamePrompts.Modem);
            PlayerMessageManager.instance.ShowPlayerMessage(PlayerMessageManager.PlayerMessageType.Simple, PlayerMessageManager.PlayerMessageNotificationType.Positive, playerMessages);
        }
    }

    private void SetNewPCState(PCStates newState)
    {
        // The state is applied locally first, then the same int is sent to the other clients so
        // all of them agree.
        ChangePCState((int)newState);

        photonView.RPC("RPC_SyncPCState", PhotonTargets.Others, (int)newState);

        // Only the master reports here. When another client places a connection, the master
        // reports it from RPC_SyncPCState instead. Since that RPC targets only the others, the
        // master never reports twice.
        if (PhotonNetwork.isMasterClient)
        {
            if (newState == PCStates.ModemPlaced || newState == PCStates.RootkitPlaced)
            {
                MissionObjectiveManager.instance.ModemConnected(this.tag);
            }
        }
    }
    #region X: OnPhotonPlayerConnected

    protected void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        // Only the master sends these. Default states are skipped because a new client already
        // holds Normal for both after Awake.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (pcState != PCStates.Normal)
        {
            photonView.RPC("RPC_SyncPCState", PhotonTargets.Others, (int)pcState);
        }

        if (hackState != PCHackStates.Normal)
        {
            photonView.RPC("RPC_SyncPCHackState", PhotonTargets.Others, (int)hackState);
        }
    }
    #endregion

    [RPC]
    public void ChangePCState(int newState)
    {
        pcState = (PCStates)newState;
        Debug.Log("ChangePCState to: " + pcState);
        if (pcState == PCStates.ModemPlaced || pcState == PCStates.RootkitPlaced)
        {
            // Entering either connected state plays the hacked cue at the origin with highest
            // priority and registers this PC with the network access point.
            var handle = JallaTec.Factory.NewWithHighestPriority(pcHackedAudioCue, Vector3.zero).SetAudioBus(AudioBusManager.GetSFXBus()).InstantiateAndPlay();
            accessPoint.SetRemoteModemToNetworkView(this);
            RemovePromptMessage();

            // Only a modem placement takes a gadget from the inventory. A rootkit leaves the
            // inventory alone.
            if (pcState.Equals(PCStates.ModemPlaced))
            {
                Inventory.instance.RemoveGadget(GadgetType.GadgetRemoteModem);
                HotbarManager.instance.SelectGadgetAfterThrow();
            }
        }
        else
        {
            // A return to Normal unregisters the PC and gives a remote modem back to the local
            // inventory, updating the equipment HUD.
            accessPoint.RemoveRemoteModemToNetworkView(this);
            RemovePromptMessage();
            Inventory.instance.AddOrSwapGadget(GadgetType.GadgetRemoteModem);
            Inventory.instance.UpdateEquipmentHUD(GadgetType.GadgetRemoteModem, true);
        }

        // The prompts were dequeued above, so enqueuing again here rebuilds them from the new
        // state.
        SendPromptMessage();
    }

    public override void SendPromptMessage()
    {
        // Once the password is hacked, the PC offers email reading instead of login.
        if (hackState == PCHackStates.Normal)
        {
            PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.LogIn_PC);
        }
        else
        {
            PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.ReadEmail);
        }

        switch(pcState)
        {
            case PCStates.Normal:
            {
                // Mirrors TriggerAction: the rootkit comes first, then the modem, which needs at
                // least one in the inventory. A RootkitPlaced PC gets no hold prompt.
                if (AllowRootkit)
                {
                    PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.InstallRootkit, true);
                }
                else if (Inventory.instance.GetAmountGadget(GadgetType.GadgetRemoteModem) > 0)
                {
                    PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.AddRemoteModem, true);
                }
            }
            break;
            
            case PCStates.ModemPlaced:
            {
                PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.RemoveRemoteModem, true);
            }
            break;
        }
    }

    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(this.gameObject);
    }


    #region Save/Load
    /// <summary>
    /// Saves the data.
    /// </summary>
    /// <returns>The data.</returns>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        
        // Appends three keys, named after the SavedPCIOData members, to the last ioInfo entry
        // after the base data. LoadData reads them back under those names.
        StringBuilder serializer = SaveSerialization.GetNewSerializer();

        SaveSerialization.Append(ref serializer, EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.pcState), pcState);
        SaveSerialization.Append(ref serializer, EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.hackState), hackState);   // Save the hacking state.
        SaveSerialization.Append(ref serializer, EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.isHomeNode), isHomeNode);

        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, serializer.ToString());
    }

    /// <summary>
    /// Loads the saved data.
    /// </summary>
    /// <param name="data">Data saved.</param>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);

        // The state is restored without calling ChangePCState, so no sound, network view or
        // inventory change runs on load. The RPC only sets the state on the other clients.
        pcState = EnumOptimization.Generics.Enum<PCStates>.Parse(infoIO[EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.pcState)], false, true);
        photonView.RPC("RPC_SyncPCState", PhotonTargets.Others, (int)pcState);

        // Assigning through HackState also syncs the loaded hack state to the other clients.
        // isHomeNode is restored on this client only.
        HackState = EnumOptimization.Generics.Enum<PCHackStates>.Parse(infoIO[EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.hackState)], false, true);   // Load the hacking state.
        isHomeNode = bool.Parse(infoIO[EnumOptimization.Generics.Enum<SavedPCIOData>.ToString(SavedPCIOData.isHomeNode)]);
    }

    [RPC]
    protected void RPC_SyncPCState(int pcState)
    {
        // Stores the state without any of the side effects of ChangePCState.
        this.pcState = (PCStates)pcState;

        // The master reports connections placed by other clients.
        if (PhotonNetwork.isMasterClient && (this.pcState == PCStates.ModemPlaced || this.pcState == PCStates.RootkitPlaced))
        {
            MissionObjectiveManager.instance.ModemConnected(this.tag);
        }
    }

    /// PC object saved data enum.
    public enum SavedPCIOData : int
    {
        pcState,
        hackState,
        isHomeNode,
    }
    #endregion
}
