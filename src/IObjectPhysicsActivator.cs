/*
 * An interactable that adds a Rigidbody when triggered, so the object falls under physics, and
 * that can hold a security keypad locked until then. FirstStart disables the keypad named by
 * eventTag. Action turns off the prompt trigger, applies physics here and on other clients, and
 * then re-enables the keypad. The master client replays applied physics to late joiners, and the
 * state is saved together with the position so that loading restores it.
 */
using System.Linq;
using System.Text;
using EnumOptimization.Generics;
using UnityEngine;

public class IObjectPhysicsActivator : InteractableObject
{
    public enum SavedData
    {
        PhysicsActivatorState,
        position
    }

    /// <summary>
    /// Only a loaded save sets the state back to Default.
    /// </summary>
    private enum State
    {
        Default,
        PhysicsApplied,
    }

    public GameObject interactableTrigger;
    private State state;

    /// <summary>
    /// The cast is guarded by the SecurityKeyPad component check; an event object that is not a
    /// keypad is left untouched.
    /// </summary>
    public override void FirstStart()
    {
        //  if the eventTag is not null at first start
        if(eventTag != string.Empty)
        {
            //  disabling the keypad if triggered by the security keypad at the start
            InteractableObject eventObject = GetEventObject();
            if (eventObject.gameObject.GetComponent<SecurityKeyPad>() != null)
            (eventObject as SecurityKeyPad).keypadtrigger.enabled = false;
        }
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding=false)
    {
        Action();
    }

    /// <summary>
    /// The aiViewID argument is ignored. ApplyPhysics runs locally first, then the RPC repeats it
    /// on every other client.
    /// </summary>
    public override void Action(int aiViewID = -1000)
    {
        if (interactableTrigger != null)
        {
            interactableTrigger.collider.enabled = false;
            PromptManager.instance.DequeuePrompt(gameObject, false, true);
        }
        ApplyPhysics();
        photonView.RPC("ApplyPhysics", PhotonTargets.Others);
        //  If the event tag is not empty, enable the keypad
        if (eventTag != string.Empty)
        {
            InteractableObject eventObject = GetEventObject();
            if (eventObject.gameObject.GetComponent<SecurityKeyPad>() != null)
            (eventObject as SecurityKeyPad).keypadtrigger.enabled = true;
        }
    }

    /// <summary>
    /// Records the state so that SaveData and OnPhotonPlayerConnected can replay it.
    /// </summary>
    [RPC]
    void ApplyPhysics()
    {
        gameObject.AddComponent<Rigidbody>();
        state = State.PhysicsApplied;
    }

    /// <summary>
    /// Unlike the base version, this triggers only the first object found with eventTag, and logs
    /// an error when none is found or the tag is empty.
    /// </summary>
    public override void TriggerEvent()
    {
        if (eventTag != string.Empty)
        {
            InteractableObject eventObject = GetEventObject();
            if (eventObject != null)
            {
                eventObject.TriggerAction();
            }
            else
            {
                Debug.LogError("Interactable Object not found: " + eventTag);
            }
        }
        else
        {
            Debug.LogError("Event Tag not found");
        }
    }

    public override void SendPromptMessage()
    {
         PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.ExamineObject);
    }

    public override void RemovePromptMessage()
    {
       PromptManager.instance.DequeuePrompt(gameObject, false, true);
    }

    /// <summary>
    /// Only the master client replays physics, and only to the joining player; the base catch-up
    /// for the destroyed and deactivated flags is not called here.
    /// </summary>
    protected override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }


        if (state == State.PhysicsApplied)
        {
            photonView.RPC("ApplyPhysics", newPlayer);
        }

    }

    public override void SaveData(ref MissionSaveData data)
    {
        base.SaveData(ref data);
        StringBuilder ser = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref ser, Enum<SavedData>.ToString(SavedData.PhysicsActivatorState), state);
        SaveManager.AppendToLastListItem(ref data, ref data.ioInfo, ser.ToString());
    }

    /// <summary>
    /// Position comes from the base pos key. A saved PhysicsApplied then runs the full Action,
    /// which also dequeues the prompt, sends the RPC and re-enables the keypad.
    /// </summary>
    public override void LoadData(SaveDictionary infoIO)
    {
        base.LoadData(infoIO);
        state = Enum<State>.Parse(infoIO[Enum<SavedData>.ToString(SavedData.PhysicsActivatorState)], false, true);
        this.transform.position = SaveSerialization.DecodeVec3(infoIO[Enum<SavedIOData>.ToString(SavedIOData.pos)]);
        if (state == State.PhysicsApplied)
        {
           Action();
        }
    }




}
