/// <summary>
/// Waits for the tagged PC to reach ModemPlaced, then shows the modem prompt once and announces the
/// step. Separately, on each tick it finishes the step when the hacker's current node is named
/// "Warehouse_Security_2".
/// </summary>
public class Tutorial_Hacker_Modem : TutorialObjectiveLogic {

	private readonly PCInteractableObject pc;
	/// <summary>
	/// Guards the prompt so it is created on one tick only, not on every tick while the modem stays
	/// placed.
	/// </summary>
	private bool hasCreatePrompt;

	public Tutorial_Hacker_Modem( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
		pc = MiscUtils.GetFirstInteractableObjectByTag<PCInteractableObject>("NewWarehouseDomain");
	}

	protected override void RunTimer() {
		base.RunTimer();

		if( pc.pcState == PCInteractableObject.PCStates.ModemPlaced && ! hasCreatePrompt ) {
			CreatePrompt( PopupButton.None, "PromptHackerModem", string.Empty, string.Empty, 
			              PopupBackgroundTutorial.BackgroundWidth.Normal, 
			              currentCounterNr, maxCounterNr );

			hasCreatePrompt = true;

			AnnounceLogicStarted();
		}

		// Complete condition
		if( HackersControls.instance.CurrentHackerNode.nodeName == "Warehouse_Security_2" ) {
			FinishAfterFadeOut();
		}
	}

}
