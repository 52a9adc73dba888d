/// <summary>
/// Asks the agent once, on its first poll, whether to skip the tutorial. Yes raises SkippedTutorial;
/// No only closes the question (ClosedPrompt), after which Mission00_Mexico shows its step again.
/// </summary>
public class Tutorial_Skip : TutorialObjectiveLogic
{
	private const string PROMPT_XML_TAG = "PromptSkipTutorial";

	private bool hasAsked;
	private bool hasSkippedTutorial;

	public bool HasSkippedTutorial
	{
		get
		{
			return hasSkippedTutorial;
		}
	}

	public Tutorial_Skip(Objective.Owner owner, string objectiveId) : base(owner, objectiveId)
	{
	}

	protected override void RunTimer()
	{
		base.RunTimer();

		if (!hasAsked)
		{
			hasAsked = true;
			CreatePrompt(PopupButton.Two, PROMPT_XML_TAG);
		}
	}

	/// <summary>
	/// Finish closes the question without raising ClosedPrompt, so the step's prompt is not shown
	/// again before SkippedTutorial.
	/// </summary>
	protected override void OkButtonPressedEvent()
	{
		base.OkButtonPressedEvent();
		hasSkippedTutorial = true;
		Finish();
		SkipTutorial();
	}
}
