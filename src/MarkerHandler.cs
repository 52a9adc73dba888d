/*
 * An objective marker shown as a sprite with a tooltip and kept in step across peers. The owner
 * fixes its rotation each frame and streams its position and rotation, along with the objective
 * type and tooltip text, through OnPhotonSerializeView, and readers apply them. The master client
 * pushes type and tooltip to each player who joins. After the level starts, it also pushes type,
 * tooltip and transform to all others.
 */
using System;
using Photon;
using UnityEngine;

public class MarkerHandler : Photon.MonoBehaviour
{
    public enum ObjectiveType
    {
        Primary,
        Secondary
    }

    public UISprite sprite;

    public OnTooltipShow tooltipScript;

    private ObjectiveType _objectiveType;

    public ObjectiveType ObjectiveMarkerType
    {
        get
        {
            return _objectiveType;
        }
    }

    private bool isEnabled;

    string tooltipText = string.Empty;
    string objectiveTypeNetwork;

    Vector3 position;
    Quaternion rotation;

    public string ObjectiveId
    {
        get;
        set;
    }

    void Start()
    {
        GameObject parent = GameObject.FindGameObjectWithTag("ObjectiveMarkersParent");
        if(parent != null)
        {
            transform.parent = parent.transform;
        }
        if(photonView.isMine)
        {
	        // Only the owner subscribes, and the handler only sends when this peer is master
	        // client, so the resync comes from a peer that is both.
	        MissionFlowManager.instance.FinishLevelStartedEvent += SyncPositionAfterLevelStarted;
        }
    }

    public void DeactivateMarker()
    {
        isEnabled = false;
        EnableDisableMarker(false);
    }

    public void ActivateMarker()
    {
        isEnabled = true;
        EnableDisableMarker(true);
    }

    void EnableDisableMarker(bool activate)
    {
        renderer.enabled = activate;
    }

    public void UpdateToNewValues(ObjectiveType objectiveType, string tooltip, string goalId)
    {
        // This applies only locally; other peers pick up the new type and tooltip through
        // OnPhotonSerializeView.
        SwitchObjectiveType(objectiveType.ToString(), tooltip);
        // ObjectiveId is kept locally and is not part of any network sync here.
        ObjectiveId = goalId;
    }
    
    [RPC]
    void SwitchObjectiveType(string objectiveType, string tooltip) 
    {
        tooltipText = tooltip;
        objectiveTypeNetwork = objectiveType;
        // Enum.Parse throws on null or on any name other than Primary or Secondary.
        _objectiveType = (ObjectiveType)Enum.Parse(typeof(ObjectiveType), objectiveType);
        switch(_objectiveType)
        {
            case ObjectiveType.Primary:
                sprite.spriteName = "IconObjectivePrimary";
                break;
            case ObjectiveType.Secondary:
                sprite.spriteName = "IconObjectiveSecondary";
                break;
        }
		tooltipScript.tooltipText = tooltip;
    }

    protected void Update()
    {
        if (photonView.isMine)
        {
            // Ensure that the markers are on the correct plane
            transform.rotation = Quaternion.Euler (90f, 0f, 0f);
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Both strings are serialized before the direction check, so a writer sends them and a
        // reader receives them. The order of all four Serialize calls must be the same on both
        // sides.
        stream.Serialize(ref tooltipText);
        stream.Serialize(ref objectiveTypeNetwork);
        if(stream.isReading)
        {
            tooltipScript.tooltipText = tooltipText;
            SwitchObjectiveType(objectiveTypeNetwork, tooltipText);
        }
        if(stream.isWriting)
        {
            position = transform.position;
            rotation = transform.rotation;
            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
        }
        else
        {
            stream.Serialize(ref position);
            stream.Serialize(ref rotation);
            transform.position = position;
            transform.rotation = rotation;
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Keep the tooltips in sync in multiplayer
        if(PhotonNetwork.isMasterClient)
        {
            photonView.RPC("SwitchObjectiveType", newPlayer, objectiveTypeNetwork, tooltipText);
        }
    }

    public void SyncPositionAfterLevelStarted()
    {
        // openPosition and the openRotation markers are placed dynamically, 
        // so sync them again after Mission has started 
        // to ensure to catch up with a different generated openPosition dynamically
        if(PhotonNetwork.isMasterClient)
        {
			photonView.RPC("SwitchObjectiveTypeAndPosition", PhotonTargets.Others, objectiveTypeNetwork, tooltipText, transform.position, transform.rotation);
        }
    }

	[RPC]
	void SwitchObjectiveTypeAndPosition(string objectiveType, string tooltip, Vector3 position, Quaternion rotation)
	{
		Debug.Log("Sync objective marker: " + gameObject.name);
		tooltipScript.tooltipText = tooltip;
		SwitchObjectiveType(objectiveType, tooltip);
		transform.position = position;
		transform.rotation = rotation;
	}

}
