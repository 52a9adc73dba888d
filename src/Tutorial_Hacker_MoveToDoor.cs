/*
 * Targets the node named "Door_Trailer_1". The constructor scans the network view buttons for that
 * name and keeps its id for NodeId, and OnStart shows the door prompt after the base has resolved
 * the icon.
 */
using UnityEngine;

public class Tutorial_Hacker_MoveToDoor : Tutorial_Hacker_MoveToNode {

	private readonly string nodeId;

	public Tutorial_Hacker_MoveToDoor( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		var allButtons = NetworkViewLayout.instance.GetNetworkViewButtonsList();
		if( allButtons != null ) {
			// If several buttons share the name, the last match wins; if there is no match or the
			// list is null, nodeId stays null.
			for( int i = 0; i < allButtons.Count; i++ ) {
				if( allButtons[ i ].nodeName == "Door_Trailer_1" ) {
					nodeId = allButtons[ i ].id;
				}
			}
		}
	}

	public override string NodeId { get { return nodeId; } }

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerMoveToDoor", string.Empty, string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              currentCounterNr, maxCounterNr );
	}

}
