/*
 * Rotating-camera tutorial: construction finds the camera tagged CAMERA01 and switches on the
 * first SpriteLookAtCamera highlight under its SecurityCameraInfo, logging an error if there is
 * none. Entering EnterRotatingCamera shows the prompt once; entering ExitRotatingCamera hides the
 * highlight and finishes, and Dispose also hides it.
 */
using UnityEngine;
using System.Linq;

public class Tutorial_Agent_RotatingCamera : TutorialObjectiveLogic
{
	private bool hasCreatedPrompt = false;
	
	private readonly SecurityCamInteractable securityCam;
	
	private readonly GameObject lookAtCamGo;
	
	public Tutorial_Agent_RotatingCamera (Objective.Owner owner, string objectiveIdPar) : base (owner, objectiveIdPar)
	{
		securityCam = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>("CAMERA01");
		SecurityCameraInfo securityCameraInfo = securityCam.GetComponentInParent<SecurityCameraInfo>();
		// Passing true includes inactive children, so a highlight that starts switched off is
		// still found.
		SpriteLookAtCamera highlight = securityCameraInfo.GetComponentsInChildren<SpriteLookAtCamera>(true).FirstOrDefault();
		
		if(highlight != null)
		{
			lookAtCamGo = highlight.gameObject;
			lookAtCamGo.SetActive(true);
		}
		else
		{
			Debug.LogError("Highlight was null, did you forget to put in the level?");	
		}
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		
		// lookAtCamGo stays null when no highlight was found, so this guard skips hiding it.
		if(lookAtCamGo != null)
		{
			lookAtCamGo.SetActive(false);	
		}
	}
	
	public override void Check_HasEnteredTrigger (MissionObjectiveTrigger objectiveTrigger)
	{
		base.Check_HasEnteredTrigger (objectiveTrigger);
		
		if(objectiveTrigger.tag == "EnterRotatingCamera")
		{
			if(!hasCreatedPrompt)
			{
				CreatePrompt(PopupButton.None, "PromptAgentRotatingCamera", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal,  currentCounterNr, maxCounterNr);
				hasCreatedPrompt = true;
			
				AnnounceLogicStarted();
			}
		}
		else if(objectiveTrigger.tag == "ExitRotatingCamera")
		{
			if(lookAtCamGo != null)
			{
				lookAtCamGo.SetActive(false);	
			}
		
			FinishAfterFadeOut ();
		}
	}
}
