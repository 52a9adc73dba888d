/*
 * Passes the node's NodeTag text to the MissionControllerManager on the object tagged
 * "MissionControllerManager", which highlights the matching icon.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.HighlightNetworkNode)]
public class CNodeLogicHighlightNetworkNode : CNodeLogic {
	public override void Start(float elapsedTime) {
		var nodeTag = Node.GetParameter(CName.NodeTag).StringValue;

		var managerInstance = GameObject.FindGameObjectWithTag ("MissionControllerManager").GetComponent<MissionControllerManager> ();
		if (managerInstance != null) {
			managerInstance.HighlightIconFromConversation(nodeTag);
		}
	}
}
