/*
 * Runs mission script hooks. TriggerMissionScript calls the named function on the
 * MissionObjectiveManager, and TriggerGameObject passes an object tag to the current objective
 * script.
 */
using UnityEngine;
using Assets.Resources.Scripts.Internal.Playback;

[CNodeLogicBinding(NodeType = CName.TriggerMissionScript)]
[CNodeLogicBinding(NodeType = CName.TriggerGameObject)]
public class CNodeLogicMissionScript : CNodeLogic {
	public override void Start(float elapsedTime) {
		// Any exception from the mission script is caught and logged, so conversation playback
		// goes on.
		try {
			switch(Node.TypeName) {
				case CName.TriggerMissionScript:
					var function = Node.GetParameter(CName.Function).StringValue;
					MissionObjectiveManager.instance.ExecuteScriptFunction(function);
					break;
				case CName.TriggerGameObject:
					var tag = Node.GetParameter(CName.ObjectTag).StringValue;
					MissionObjectiveManager.instance.GetCurrentObjectiveScript().TriggerGameObject(tag);
					break;
			}
		} catch(System.Exception e) {
			Debug.LogError("ROBIN!!!! The mission script threw an exception!!!! DAMN YOU!!!!");
			Debug.LogError(e);
		}
	}
}
