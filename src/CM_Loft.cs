using UnityEngine;

/// <summary>
/// Level controller that sets a "_Done" story flag named after its runtime class on exit; unlike
/// the sibling level controllers, its constructor assigns no objective set.
/// </summary>
public class CM_Loft : ObjectivesCM
{
	public CM_Loft() : base()
    {
	}

	public override void ExitLevel()
	{
		// Written before base.ExitLevel(), matching the order used by the other level controllers.
		GlobalStoryDictionary.instance.SetVariable(GetType().Name + "_Done", true);
		base.ExitLevel();
	}
	
	private int countAIKilled;
	private int numberIntelObjectivesInLevel;
	private int contPickedIntel;
	private int contDeadAI;
	private string eventTagToCheck;
	private bool changeHUDNumber = true;
	private bool hasCollectedObjectives;
	private int prevCont = -1;
	
	public override void StartLevel()
	{
		base.StartLevel();
	}
}
