/// <summary>
/// A tutorial step that ends when the player switches to the other role's view. Mission00_Mexico
/// passes every view switch to PlayerSwitchedRole; subclasses finish in HackerSideSwitched.
/// </summary>
public class Tutorial_SwitchToOther : TutorialObjectiveLogic
{
	public Tutorial_SwitchToOther(Objective.Owner owner, string objectiveId) : base(owner, objectiveId)
	{
	}

	/// <summary>
	/// A finished step no longer reacts, so a later switch cannot finish it twice.
	/// </summary>
	public override void PlayerSwitchedRole(bool isHackerViewActive)
	{
		if (!hasFinished)
			HackerSideSwitched(isHackerViewActive);
	}

	/// <summary>
	/// Shows or hides the prompt for the new view, as every step does on a switch.
	/// </summary>
	protected virtual void HackerSideSwitched(bool isHackerViewActive)
	{
		base.PlayerSwitchedRole(isHackerViewActive);
	}
}
