/*
 * Shows or hides an objective icon sprite over a node, kept in sync across all clients. Enabling
 * records the objective type and id on the calling client and sends a buffered RPC to everyone, so
 * late joiners get the same icon. Disabling is sent the same buffered way, so a later disable
 * overrides an earlier enable for new players.
 */
using UnityEngine;
using Pellatia.Common;

public class NodeObjectiveMarker : Photon.MonoBehaviour
{
    private const string objectiveMakerPrimary = "HackerObjectivePrimary";
    private const string objectiveMakerSecondary = "HackerObjectiveSecondary";

    public UISprite objectiveMarkerSprite = null;

    private MarkerHandler.ObjectiveType objectiveType = MarkerHandler.ObjectiveType.Primary;
    private string objectiveId;    // the id of the objective mission element

    // Use this for initialization
    void Awake()
    {
        // The icon starts hidden at depth 1 until an enable RPC arrives.
        objectiveMarkerSprite.enabled = false;
        objectiveMarkerSprite.depth = 1;
    }

    public MarkerHandler.ObjectiveType ObjectiveType
    {
        get
        {
            return objectiveType;
        }
    }

    public string ObjectiveId
    {
        get
        {
            return objectiveId;
        }
    }

    public void EnableObjectiveMarker(MarkerHandler.ObjectiveType type, string goalId)
    {
        objectiveType = type;
        // Type and id are stored only on the caller. Other clients keep the defaults and only see
        // the sprite change.
        objectiveId = goalId;
        photonView.RPC("EnableObjectiveMarkerRPC", PhotonTargets.AllBuffered, type.ToString());
    }

    [RPC]
    private void EnableObjectiveMarkerRPC(string typeObjective)
    {
        // The enum travels as its name and is parsed back here. Primary and Secondary each pick
        // their sprite. Any other value shows the sprite without changing its name.
        MarkerHandler.ObjectiveType type = (MarkerHandler.ObjectiveType)System.Enum.Parse(typeof(MarkerHandler.ObjectiveType), typeObjective);
        objectiveMarkerSprite.enabled = true;
        switch(type)
        {
            case MarkerHandler.ObjectiveType.Primary:
                objectiveMarkerSprite.spriteName = objectiveMakerPrimary;
                break;
            case MarkerHandler.ObjectiveType.Secondary:
                {
                    objectiveMarkerSprite.spriteName = objectiveMakerSecondary;
                }
                break;
        }
    }

    public void DisableObjectiveMarker()
    {
        photonView.RPC("DisableObjectiveMarkerRPC", PhotonTargets.AllBuffered);
    }

    [RPC]
    private void DisableObjectiveMarkerRPC()
    {
        objectiveMarkerSprite.enabled = false;
    }
}
