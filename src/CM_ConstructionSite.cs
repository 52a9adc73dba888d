/*
 * Level controller that starts with an empty set of accomplished objectives and, on exit, sets a
 * story flag named after its runtime class before the base exit runs.
 */
using System.Collections.Generic;

public class CM_ConstructionSite : ObjectivesCM 
{
    public CM_ConstructionSite() : base()
    {
		objectivesAccomplished = new HashSet<string>();
	}
		
	public override void StartLevel()
	{
	    base.StartLevel();
	} 
		
	public override void ExitLevel() 
	{
		// GetType() gives the runtime class, so the key here is "CM_ConstructionSite_Done".
		GlobalStoryDictionary.instance.SetVariable(GetType().Name + "_Done", true);
		base.ExitLevel();
	}
		
	public override void Timer() {
		base.Timer();
	}
		
}
