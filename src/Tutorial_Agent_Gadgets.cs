/*
 * Teaches gadget selection: construction puts a pager in the inventory if there is none, and
 * OnStart grabs the VisualAid object and enables the inventory and hotbar. The first trigger entry
 * shows the prompt, and a tick that finds the pager as the current gadget hides the VisualAid
 * object and finishes.
 */
using UnityEngine;

public class Tutorial_Agent_Gadgets : TutorialObjectiveLogic
{
	bool hasCreatedPrompt = false;
	
	GameObject trajectorySim;
	
	public Tutorial_Agent_Gadgets (Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
		if(Inventory.instance.GetAmountGadget(GadgetType.GadgetPager) == 0)
		{
			Debug.Log("Adding new pager");
			Inventory.instance.AddOrSwapGadget(GadgetType.GadgetPager, null);
		}
	}
	
	public override void OnStart ()
	{
		base.OnStart();
		
		trajectorySim = GameObject.FindGameObjectWithTag("VisualAid");
		PlayerControls.instance.IsInventoryEnabled = true;
		HotbarManager.instance.UpdateHotbar(false);
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger(objectiveTrigger);
		
		if(!hasCreatedPrompt)
		{
			CreatePrompt(PopupButton.None, "PromptAgentGadget", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
			hasCreatedPrompt = true;
			AnnounceLogicStarted();
		}
	}
	
	protected override void RunTimer ()
	{
		base.RunTimer();
		
		PlayerGadget currentGadget = GadgetController.instance.CurrentGadget;
		if(currentGadget != null && currentGadget.gadgetType == GadgetType.GadgetPager)
		{
			// trajectorySim is set in OnStart, so OnStart has to run before a tick reaches here.
			trajectorySim.SetActive(false);
			FinishAfterFadeOut();
		}
	}	
}
