/*
 * When a BeginPatrol node starts, hands a bound participant back to its AI by clearing the
 * waiting-for-conversation and ignore-curious-investigation flags. If a waypoint name is given, it
 * also switches the participant to that waypoint's patrol path.
 */
using System.Linq;
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.BeginPatrol)]
public class CNodeLogicBeginPatrol : CNodeLogic {
	public override void Start(float elapsedTime) {
		var bindName = Node.GetParameter(CName.Character).EnumStringValue;
		var waypointName = Node.GetParameter(CName.WaypointName).StringValue;
		var participant = ConversationBindNames.Instance.GetParticipantFromBindName(bindName);
		
		if (participant != null && participant.AIKnowledge != null)
		{
			participant.AIKnowledge.waitingForConversation = false;
			participant.AIKnowledge.ignoreCuriousInvestigations = false;

			// With an empty waypoint name the current patrol path stays; only the flags are reset.
			if (!string.IsNullOrEmpty(waypointName))
			{
				// Takes the first object tagged "Waypoint" with that exact name; if the object or
				// its Waypoint component is missing, it logs and returns, and the flags stay
				// cleared.
				var waypoint = GameObject.FindGameObjectsWithTag("Waypoint").FirstOrDefault(wp => wp.name == waypointName);
				if (waypoint == null)
				{
					Debug.LogError("Waypoint not found: " + waypointName);
					return;
				}
				var waypointController = waypoint.GetComponent<Waypoint>();
				if (waypointController == null)
				{
					Debug.LogError("Waypoint not found: " + waypointName);
					return;
				}
				participant.WaypointController.SetNewPatrolPath(waypointController);
			}
		}
	}
}
