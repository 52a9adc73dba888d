/*
 * Lets several breakable panes under one parent share a single photon view: a step is sent with
 * the pane's save GUID, and receivers step the matching child.
 */
using UnityEngine;

public class BreakableGlassIObjectNetSender : Photon.MonoBehaviour 
{
    public void SwitchAndReplicateStateNetSender(BreakableGlassIObject breakableGlassIObject)
    {
        var guid = SaveManager.GetGuid(breakableGlassIObject.GetComponent<BreakableGlassIObject>());
        if (guid != string.Empty)
        {
            photonView.RPC("SwitchAndReplicateState", PhotonTargets.Others, guid);
        }
        else
        {
            Debug.LogError("No GUID assign to this breakable object. Please run in the editor EvraDex/Assign guid to InteractableObjects");
        }
    }

    [RPC]
    public void SwitchAndReplicateState(string iObjectGuid)
    {
        // Only the first child whose GUID matches is stepped; if nothing matches, nothing happens.
        foreach (var breakableGlassIObject in GetComponentsInChildren<BreakableGlassIObject>())
        {
            if (SaveManager.GetGuid(breakableGlassIObject) == iObjectGuid)
            {
                breakableGlassIObject.SwitchAndReplicateState();
                break;
            }
        }
    }

}
