/*
 * Guides the hacker to a fixed node whose id the constructor finds by name. The prompt is held
 * back until the tagged PC reaches ModemPlaced. The base CreatePrompt then announces the step and
 * starts the node highlight, and reaching the node finishes the step through the base class.
 */
using UnityEngine;

public class Tutorial_Hacker_MoveToHomeNode : Tutorial_Hacker_MoveToNode {

	private readonly string nodeId;
	private readonly PCInteractableObject pc;
	/// <summary>
	/// Keeps the deferred prompt from being created again on later ticks.
	/// </summary>
	private bool hasCreatePrompt;

	public Tutorial_Hacker_MoveToHomeNode( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		pc = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject>( "NewWarehouseDomain" );

		var allButtons = NetworkViewLayout.instance.GetNetworkViewButtonsList();
		if( allButtons != null ) {
			for( int i = 0; i < allButtons.Count; i++ ) {
				// The last button with this name supplies the id; if none matches, nodeId stays
				// null.
				if( allButtons[ i ].nodeName == "AzTel Van" ) {
					nodeId = allButtons[ i ].id;
				}
			}
		}
	}

	public override string NodeId { get { return nodeId; } }

	protected override void RunTimer() {
		base.RunTimer();

		if( ! hasCreatePrompt && pc.pcState == PCInteractableObject.PCStates.ModemPlaced ) {
			CreatePrompt( PopupButton.None, "PromptHackerMoveToHomeNode", "PCHomenode", string.Empty, 
			              PopupBackgroundTutorial.BackgroundWidth.Normal, 
			              currentCounterNr, maxCounterNr );

			hasCreatePrompt = true;
		}
	}
}
