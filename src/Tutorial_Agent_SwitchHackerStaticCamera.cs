/*
 * Agent step around the static camera CAMERA02. The constructor activates a highlight element
 * under that camera. The prompt appears only on the first entry into a trigger tagged
 * EnterStaticCamera, and switching sides finishes the step and hides the highlight.
 */
using System.Linq;
using UnityEngine;

public class Tutorial_Agent_SwitchHackerStaticCamera : Tutorial_SwitchToOther
{
    /// <summary>
    /// Guards against a repeated prompt when the trigger is entered again.
    /// </summary>
    private bool hasCreatedPrompt;
    /// <summary>
    /// Null when no HighlightElement exists under the camera, so every use checks for null.
    /// </summary>
    private GameObject highlight;

    public Tutorial_Agent_SwitchHackerStaticCamera(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        SecurityCamInteractable securityCam = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>("CAMERA02");
        SecurityCameraInfo securityInfo = securityCam.GetComponentInParent<SecurityCameraInfo>();
        HighlightElement highlightElement = securityInfo.GetComponentsInChildren<HighlightElement>(true).FirstOrDefault();
        if (highlightElement != null)
        {
            highlight = highlightElement.gameObject;
            highlight.SetActive(true);
        }
        else
        {
            Debug.LogError("Highlight was null, did you forget to put in the level?");
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        AnnounceLogicStarted();
    }

    public override void Dispose()
    {
        base.Dispose();
        if (highlight != null)
        {
            highlight.SetActive(false);
        }
    }

    public override void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        base.Check_HasEnteredTrigger(objectiveTrigger);
        Debug.Log(objectiveTrigger.objectiveId);
        if (objectiveTrigger.tag == "EnterStaticCamera")
        {
			if (!hasCreatedPrompt)
			{
				CreatePrompt(PopupButton.None, "PromptAgentSwitchHackerStaticCamera", string.Empty, string.Empty,
					PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				hasCreatedPrompt = true;
            }
		}
    }

    protected override void HackerSideSwitched(bool isHackerViewActive)
    {
        // Finish runs before the highlight is hidden and before the base handler.
        Finish();
        if (highlight != null)
        {
            highlight.SetActive(false);
        }
        base.HackerSideSwitched(isHackerViewActive);
    }
}
