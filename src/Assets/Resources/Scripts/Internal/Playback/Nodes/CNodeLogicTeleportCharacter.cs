/*
 * Moves a bound participant to the Waypoint-tagged object whose name equals WaypointName, copying
 * the waypoint's position and rotation. A missing participant or waypoint is logged, and nothing
 * moves.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using System.Linq;

    using UnityEngine;

    [CNodeLogicBinding(NodeType = CName.TeleportCharacter)]
    public class CNodeLogicTeleportCharacter : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {
            var tagName = Node.GetParameter(CName.WaypointName).StringValue;
            // Takes the first tagged object with a matching name; the tag alone does not select a
            // waypoint.
            var waypoint = GameObject.FindGameObjectsWithTag("Waypoint").FirstOrDefault(wp => wp.name == tagName);
            var charName = Node.GetParameter(CName.Character).EnumStringValue;
            var participant = ConversationBindNames.Instance.GetParticipantFromBindName(charName);
            if (participant == null)
            {
                Debug.LogError("Could not find character: " + charName);
                return;
            }

            if (waypoint == null)
            {
                Debug.LogError("Could not find waypoint: " + tagName);
                return;
            }

            var agent = participant.NavMeshAgent;
            // An enabled NavMeshAgent is moved with Warp so the agent and the transform stay
            // together; otherwise the transform's position is set directly. The rotation is copied
            // in both branches.
            if (agent && agent.enabled)
            {
                agent.Warp(waypoint.transform.position);
                participant.Transform.rotation = waypoint.transform.rotation;
            }
            else
            {
                participant.Transform.position = waypoint.transform.position;
                participant.Transform.rotation = waypoint.transform.rotation;
            }
        }
    }
}
