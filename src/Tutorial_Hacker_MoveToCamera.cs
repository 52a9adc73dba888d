/// <summary>
/// Sends the hacker to a fixed camera node. NodeId returns a literal id that the base class matches
/// against icon ids, and OnStart adds the camera prompt, which the base CreatePrompt follows with
/// the node highlight.
/// </summary>
public class Tutorial_Hacker_MoveToCamera : Tutorial_Hacker_MoveToNode {

	public override string NodeId { get { return "Camera_Courtyard_2"; } }

	public Tutorial_Hacker_MoveToCamera( Objective.Owner owner, string objectiveIdPar ) : base( owner, objectiveIdPar ) {
	}

	public override void OnStart() {
		base.OnStart();

		CreatePrompt( PopupButton.None, "PromptHackerMoveToCamera", "SurveillanceCamera", string.Empty, 
		              PopupBackgroundTutorial.BackgroundWidth.Normal, 
		              this.currentCounterNr, this.maxCounterNr );
	}
}
