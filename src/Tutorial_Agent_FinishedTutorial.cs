/// <summary>
/// Shows the finished-tutorial prompt on start and finishes once timeActive reaches 5.0, about 250
/// ticks at 0.02 each, counted only while Timer lets RunTimer run.
/// </summary>
public class Tutorial_Agent_FinishedTutorial : TutorialObjectiveLogic
{		
	private float timeToFinish = 5.0f;
	
	public Tutorial_Agent_FinishedTutorial (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		
	}
	public override void OnStart ()
	{
		base.OnStart ();
		
		CreatePrompt(PopupButton.None, "PromptAgentFinishedTutorial", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
		AnnounceLogicStarted();
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer ();
		
		if(timeActive >= timeToFinish)
			FinishAfterFadeOut ();
	}
}
