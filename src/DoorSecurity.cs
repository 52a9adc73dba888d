/*
 * Adds a networked lock state to a DoorManager door. In Start the door collects the scene keypads
 * whose eventTag equals its own tag. Lock toggles are applied by the master client and replayed on
 * other clients through a buffered RPC, and the MC role mirrors each toggle onto the primary
 * keypad. TriggerAction opens or closes the door only when it is unlocked or already open;
 * otherwise it reports an error if no related keypad is hacked. The lock state is saved into the
 * mission save string and, after loading, pushed to the other clients.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EnumOptimization.Generics;
using System.Text;

public class DoorSecurity : DoorManager
{
    #region Delegates and Events

    public delegate void ChangedDoorSecurityStateEventHandler(object sender, DoorSecurityState newDoorSecurityState);

    /// <summary>
    /// Raised at the end of every SwitchDoorSecurityState call with the state current at that
    /// moment, including when a destroyed keypad left the state unchanged.
    /// </summary>
    public event ChangedDoorSecurityStateEventHandler ChangedDoorSecurityState;

    #endregion

    #region References to self set in inspector
    /// <summary>
    /// Starting value comes from the inspector. It is changed by SwitchDoorSecurityState, LoadData
    /// and RPC_SyncSecurityStateEvent.
    /// </summary>
    public DoorSecurityState currentDoorSecurityState;

    /// <summary>
    /// Primary keypad, set to the first match found in Start. TriggerAction returns early while it
    /// is null, and UpdateRelatedKeyPad searches again when it is null.
    /// </summary>
    public SecurityKeyPad securityKeyPad;

    /// <summary>
    /// All matching non-alarm keypads. TriggerAction accepts any one of them being hacked, not just
    /// the primary.
    /// </summary>
    public List<SecurityKeyPad> allDoorKeypads; 
    #endregion

	protected override void Awake()
	{
		base.Awake();
        // Assigned after base.Awake returns, so this value is the one in place by the time Start
        // runs.
        type = InteractableObjectType.SecurityDoor;
	}

    // GetComponentInChildren does not work when called from Awake.
    protected override void Start()
    {
        base.Start();
        // An empty result only logs an error and leaves securityKeyPad unset.
        allDoorKeypads = GetAllRelatedKeyPads();
        if (allDoorKeypads.Count == 0)
        {
            Debug.LogError("The Security door: " + transform.parent.gameObject.name + " does not have a securitykeypad event tag or it couldn't be found");
        }
        else
        {
            // Which keypad becomes primary depends on the order in which FindGameObjectsWithTag
            // returns objects.
            securityKeyPad = allDoorKeypads[0].GetComponent<SecurityKeyPad>();
            if (allDoorKeypads.Count > 1)
            {
                // With several keypads, the marker icon under the primary keypad's mission-control
                // elements is turned off.
                SetSecurityDoorIcon secDoorIcon = securityKeyPad.missionCtrlElements_GO.GetComponentInChildren<SetSecurityDoorIcon>();
                secDoorIcon.DisableMarker();
            }
        }

    }

    /// <summary>
    /// Puts the keypad back to Normal with a fresh code and, if the door was unlocked, relocks it.
    /// Nothing changes when the keypad is destroyed.
    /// </summary>
    public void ResetSecDoorState()
    {
        if (securityKeyPad.currentKeyPadState != SecurityKeyPad.SecurityKeyPadStates.Destroyed)
        {
			// TriggerEvent toggles only on the master client, which then forwards the toggle to
			// the other clients.
			if (currentDoorSecurityState == DoorSecurityState.Unlocked)
				TriggerEvent();
            securityKeyPad.currentKeyPadState = SecurityKeyPad.SecurityKeyPadStates.Normal;
            securityKeyPad.ResetKeyPadCode();
            // SendPromptMessage enqueues a prompt only if the player is in range.
            SendPromptMessage();
        }
        else
        {
            Debug.LogError("Door cannot be reset as the keypad has been destroyed");
        }

    }
	/// <summary>
	/// Toggles rather than sets the state. It runs locally on the master and through the buffered
	/// RPC on the other clients, so every peer flips from its own value, and peers that join later
	/// replay every toggle in order.
	/// </summary>
	[RPC]
    public void SwitchDoorSecurityState()
    {
        if (securityKeyPad.currentKeyPadState != SecurityKeyPad.SecurityKeyPadStates.Destroyed)
        {
            if (currentDoorSecurityState == DoorSecurityState.Locked)
            {
                currentDoorSecurityState = DoorSecurityState.Unlocked;
                KeyPadNumHUDHandler.instance.PlaySecurityDoorUnlockedCue(this);
                // Only the MC role pushes the change to the keypad: Hacked on unlock, Normal on
                // relock.
                if (GameInfo.gameRole == GameRole.MC)
                    UpdateRelatedKeyPad(SecurityKeyPad.SecurityKeyPadStates.Hacked);

            }
            else
            {
                Debug.LogError("SwitchDoorSecurityState: Locked ");
                currentDoorSecurityState = DoorSecurityState.Locked;
                if (GameInfo.gameRole == GameRole.MC)
                    UpdateRelatedKeyPad(SecurityKeyPad.SecurityKeyPadStates.Normal);
            }
        }
        // The owning agent in range gets a refreshed prompt, because the prompt choice depends on
        // the new state.
        if (GameInfo.gameRole == GameRole.Agent && photonView.isMine && isPlayerInRange)
        {
            SendPromptMessage();
        }
        if (ChangedDoorSecurityState != null)
        {
            ChangedDoorSecurityState(this, currentDoorSecurityState);
        }
    }

    /// <summary>
    /// When the primary keypad is unset, runs one scene search and caches the first match. If that
    /// also finds nothing, the state change is dropped.
    /// </summary>
    private void UpdateRelatedKeyPad(SecurityKeyPad.SecurityKeyPadStates state)
    {
        if (securityKeyPad != null)
        {
            securityKeyPad.currentKeyPadState = state;
            securityKeyPad.TriggerActionFromMC();
        }
        else
        {
            Debug.LogError("SECURITY KEYPAD IS NULL");
            securityKeyPad = GetRelatedKeyPad();
            if (securityKeyPad != null)
            {
                securityKeyPad.currentKeyPadState = state;
                securityKeyPad.TriggerActionFromMC();
            }
        }
    }

    /// <summary>
    /// Scans objects tagged InteractableObject for a SecurityKeyPad with the keypad type and an
    /// eventTag equal to this door's tag.
    /// </summary>
    private List<SecurityKeyPad> GetAllRelatedKeyPads()
    {
        var allGameObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        List<SecurityKeyPad> allKeyPads = new List<SecurityKeyPad>();
        for (int i = 0; i < allGameObjects.Length; i++)
        {
            SecurityKeyPad tmpKeyPad = allGameObjects[i].GetComponent<SecurityKeyPad>();

            if (tmpKeyPad != null) // THIS HAPPENS ON PRODUCTION FOR SOME REASON
            {
                // GetType compares the exact runtime type, so only AlarmInteractable itself is
                // excluded, not classes derived from it.
                if ((tmpKeyPad.GetType() != typeof(AlarmInteractable))&&
                    tmpKeyPad.type == InteractableObjectType.SecurityKeyPad &&
                    tmpKeyPad.eventTag == tag)
                {
                    allKeyPads.Add(allGameObjects[i].GetComponent<SecurityKeyPad>());
                }
            }
            
        }
        return allKeyPads;
    }
    /// <summary>
    /// Same filter as GetAllRelatedKeyPads, but it returns the first match or null.
    /// </summary>
    private SecurityKeyPad GetRelatedKeyPad()
    {
        var allGameObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        for (int i = 0; i < allGameObjects.Length; i++)
        {
            SecurityKeyPad tmpKeyPad = allGameObjects[i].GetComponent<SecurityKeyPad>();

            if (tmpKeyPad != null) // THIS HAPPENS ON PRODUCTION FOR SOME REASON
            {
                if ((tmpKeyPad.GetType() != typeof(AlarmInteractable)) &&
                    tmpKeyPad.type == InteractableObjectType.SecurityKeyPad &&
                    tmpKeyPad.eventTag == tag)
                {
                    return allGameObjects[i].GetComponent<SecurityKeyPad>();
                }
            }

        }
        return null;
    }

    public override void TriggerActionFromMC()
    {
        base.TriggerActionFromMC();
    }

    public override void TriggerEvent()
    {
        Debug.LogError("TriggerEvent");
        // On any other client this call does nothing.
        if (PhotonNetwork.isMasterClient)
        {
            SwitchDoorSecurityState();
            // OthersBuffered keeps the call in the room buffer, so clients that join later replay
            // it.
            photonView.RPC("SwitchDoorSecurityState", PhotonTargets.OthersBuffered);
        }
    }

    public override void TriggerAction(bool isHolding)
    {
        // Door is unlocked, or locked but open: toggle it open or closed.
        if (currentDoorSecurityState == DoorSecurityState.Unlocked ||
            (currentDoorSecurityState == DoorSecurityState.Locked && CurrentDoorState == DoorState.Opened))
        {
            base.TriggerAction(isHolding);
            return;
        }
        // A keypad really shouldn't be null neither here nor in the script it reverts to.
        if (securityKeyPad == null)
        {
            return;
        }

        // An empty keypad list gives false here.
        bool hasOneHackedKeypad = allDoorKeypads.Any(keypad => keypad.currentKeyPadState == SecurityKeyPad.SecurityKeyPadStates.Hacked);
        // Only a closed, locked door with no hacked keypad posts the error. A locked, closed door
        // with a hacked keypad falls through without doing anything.
        if (!hasOneHackedKeypad && currentDoorSecurityState == DoorSecurityState.Locked && CurrentDoorState == DoorState.Closed)
        {
            AgentHUDManager.instance.FuckUpMessages.LocalizeAndPostMessage("Error_CantOpenLockedDoor");
        }
    }


    /// <summary>
    /// Picks the prompt only while the player is in range: open or close for an unlocked door,
    /// close for an opened locked door, and the locked notice otherwise. Any other security state
    /// enqueues nothing.
    /// </summary>
    public override void SendPromptMessage()
    {
        switch (currentDoorSecurityState)
        {
            case DoorSecurityState.Unlocked:
                if (isPlayerInRange)
                {
                    if (CurrentDoorState == DoorState.Closed)
                    {
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Open_Door, hasToHoldButton);
                    }
                    else
                    {
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Close_Door, hasToHoldButton);
                    }
                }
                break;
            case DoorSecurityState.Locked:
                if (isPlayerInRange)
                {
                    if (CurrentDoorState == DoorState.Opened)
                    {
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Close_Door, hasToHoldButton);
                    }
                    else
                    {
                        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.Door_Locked, hasToHoldButton);
                    }
                }
                break;
        }
    }

    #region Save / Load Data methods

    /// <summary>
    /// Keys used to store the security state of the door.
    /// </summary>
    private enum SavedSecDoorIOData { currentDoorSecurityState };

    /// <summary>
    /// After the base data is written, the state is appended to the last ioInfo item as text such
    /// as currentDoorSecurityState=Locked; using the enum name as the value.
    /// </summary>
    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);

        StringBuilder sb = new StringBuilder();

        SaveSerialization.Append(ref sb, SavedSecDoorIOData.currentDoorSecurityState.ToString(), currentDoorSecurityState);

		SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, sb.ToString());
    }
    
    /// <summary>
    /// Reads back the enum name that SaveData wrote.
    /// </summary>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);
        
        currentDoorSecurityState = Enum<DoorSecurityState>.Parse(
                            infoIO[SavedSecDoorIOData.currentDoorSecurityState.ToString()], false, true);

        // This RPC sets the state instead of toggling it, and it is not buffered, so the other
        // clients match the loaded value whatever their previous state was.
        photonView.RPC("RPC_SyncSecurityStateEvent", PhotonTargets.Others, (int)currentDoorSecurityState);
    }

    /// <summary>
    /// Overwrites the state directly. It raises no event and touches no keypad or prompt.
    /// </summary>
    [RPC]
    protected void RPC_SyncSecurityStateEvent(int currentDoorSecurityState)
    {
        Debug.Log("RPC_SyncSecurityStateEvent");
        this.currentDoorSecurityState = (DoorSecurityState)currentDoorSecurityState;
    }

    #endregion
}
