/*
 * Shows the pager prompt with its icon on start and finishes once a tick finds any PagerIObject
 * interactable whose tag lacks ScenePager.
 */
using System.Collections.Generic;

public class Tutorial_Agent_Pager : TutorialObjectiveLogic
{
	public Tutorial_Agent_Pager (Objective.Owner owner, string objectiveIdPar) : base (owner, objectiveIdPar)
	{
			
	}
	
	public override void OnStart ()
	{
		base.OnStart ();
		
		CreatePrompt(PopupButton.None, "PromptAgentPager", "IconGadgetPager", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
		AnnounceLogicStarted();
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer ();
		
		List<InteractableObject> scenePagers = MiscUtils.GetInteractableObjectByType(typeof(PagerIObject));
		// Pagers tagged ScenePager are dropped, so a scene holding only those doesn't finish this
		// until another pager appears.
		scenePagers.RemoveAll(pager => pager.tag.Contains("ScenePager") );
		
		if(scenePagers != null && scenePagers.Count > 0)
			FinishAfterFadeOut();
	}
}
