/*
 * Level controller that clears its accomplished objectives at construction and, on exit, stores a
 * story flag such as "CM_Interpol_Done".
 */
using System.Collections.Generic;

public class CM_Interpol : ObjectivesCM 
{
	public CM_Interpol() : base()
    {
		objectivesAccomplished = new HashSet<string>();
	}
		
	public override void StartLevel()
	{
	    base.StartLevel();
	}
		
	public override void ExitLevel()
	{
		GlobalStoryDictionary.instance.SetVariable(GetType().Name + "_Done", true);
		base.ExitLevel();
	}
		
	public override void Timer()
	{
		base.Timer();
	}
		
}
