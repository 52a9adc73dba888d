/*
 * Moves the participant bound as "Player" to the player position object of the conversation's
 * scene trigger, copying that object's position and rotation. When there is no trigger or no such
 * object, the logged error names the node structure and nothing moves.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using UnityEngine;

    [CNodeLogicBinding(NodeType = CName.TeleportToPlayerPosition)]
    public class CNodeLogicTeleportToplayerPosition : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {
            GameObject waypoint = null;
            var sceneTrigger = PlaybackContext.Conversation.SceneTrigger;
            if (sceneTrigger != null)
            {
                waypoint = sceneTrigger.PlayerPositionGameObject;
            }

            if (waypoint == null)
            {
                Debug.LogError(PlaybackContext.NodeStructure.Name + " cannot teleport to player position, as no player position object is defined.");
                return;
            }

            var player = ConversationBindNames.Instance.GetParticipantFromBindName("Player");
            var agent = player.NavMeshAgent;
            if (agent && agent.enabled)
            {
                agent.Warp(waypoint.transform.position);

                // When the agent updates rotation, that setting is switched off while the rotation
                // is assigned and then switched back on, so the flag ends as it started.
                if (agent.updateRotation)
                {
                    agent.updateRotation = false;
                    player.Transform.rotation = waypoint.transform.rotation;
                    agent.updateRotation = true;
                }
                else
                {
                    player.Transform.rotation = waypoint.transform.rotation;
                }
            }
            else
            {
                player.Transform.position = waypoint.transform.position;
                player.Transform.rotation = waypoint.transform.rotation;
            }
        }
    }
}
