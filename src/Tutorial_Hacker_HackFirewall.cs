/*
 * Runs one tutorial step that completes once the network node named "Firewall_01" reports that its
 * firewall is hacked. RunTimer polls a shared static check on every tick and starts the fade-out
 * finish as soon as the check holds. The move-to-firewall step reuses the same check.
 */
using System.Linq;

public class Tutorial_Hacker_HackFirewall : TutorialObjectiveLogic {

	public Tutorial_Hacker_HackFirewall( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();
		
		CreatePrompt( PopupButton.None, "PromptHackerHackFirewall", "Firewall", string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              this.currentCounterNr, this.maxCounterNr );

		AnnounceLogicStarted();
	}

	/// <summary>
	/// Unlike RunTimer, this also requires hasStarted, so it returns false until the step has
	/// started.
	/// </summary>
	public override bool FulfillsFinishCondition() {
		return this.hasStarted && CanFinishCondition();
	}

	protected override void RunTimer() {
		base.RunTimer();

		if( CanFinishCondition() ) {
			FinishAfterFadeOut();
		}
	}

	/// <summary>
	/// Finds the node by name in the layout's node list and casts it to the firewall icon type
	/// before reading its hacked flag.
	/// </summary>
	public static bool CanFinishCondition() {
		var firewall = ( (NetworkViewIconInfoFirewall) NetworkViewLayout.instance.listNetworkNodes
		                                                                      .FirstOrDefault( node => node.nodeName == "Firewall_01" ) );
		return firewall.IsFirewallHacked;
	}

}
