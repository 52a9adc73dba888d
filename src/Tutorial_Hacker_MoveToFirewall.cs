/*
 * Targets the firewall lock connected to the "Domain_Courtyard" node; the constructor takes that
 * node's first FirewallLock connection and uses its id as NodeId. The step ends when the hacker
 * reaches the lock, through the base class, or immediately once the firewall is already hacked.
 */
using System.Linq;
using UnityEngine;

public class Tutorial_Hacker_MoveToFirewall : Tutorial_Hacker_MoveToNode {

	private readonly string nodeId;

	public Tutorial_Hacker_MoveToFirewall( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		var allButtons = NetworkViewLayout.instance.GetNetworkViewButtonsList();
		if( allButtons != null ) {
			for( int i = 0; i < allButtons.Count; i++ ) {
				if( allButtons[ i ].nodeName == "Domain_Courtyard" ) {
					// Only a connection of type FirewallLock counts; if there is none, nodeId
					// stays null.
					var maybeFirewallLock = allButtons[ i ].connections.FirstOrDefault( x => x.type == NetWorkViewTypeIcons.FirewallLock );
					if( maybeFirewallLock != null ) {
						nodeId = maybeFirewallLock.id;
					}
				}
			}
		}
	}

	public override string NodeId { get { return nodeId; } }

	protected override void RunTimer() {
		base.RunTimer();

		if( Tutorial_Hacker_HackFirewall.CanFinishCondition() ) {
			// Finish is called without a fade, so hacking the firewall ends this step on the same
			// tick.
			Finish();
		}
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerMoveToFirewall", "FirewallLockHover", string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              currentCounterNr, maxCounterNr );
	}
}
