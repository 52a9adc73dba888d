/*
 * Static security camera tutorial for the agent. The constructor finds the camera tagged CAMERA02,
 * shows its look-at sprite, turns on the agent camera's spy tag caster and listens for tag
 * requests on that camera. OnStart enters State.First, whose prompt text differs between
 * multiplayer and single player. While in State.First, the prompt closes when the camera is hacked
 * (polled in RunTimer) or, in multiplayer, when a tag is requested on a camera with the same tag.
 * Entering the trigger tagged ExitStaticCamera hides the sprite and finishes. Dispose hides the
 * sprite again and unsubscribes.
 */
using Lean.Pool;
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Tutorial_Agent_StaticCamera : TutorialObjectiveLogicWithStates
{
    /// <summary>
    /// Sprite shown on the target camera during this step. It stays null when the level has no
    /// SpriteLookAtCamera under the camera, which is why every use checks for null.
    /// </summary>
    private readonly GameObject lookAtCamGo;
    private readonly SecurityCamInteractable securityCam;
    private readonly SpyTagHelper spyTagHelper;

    public Tutorial_Agent_StaticCamera(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        Debug.Log("Tutorial_Agent_StaticCamera constructor");

        // Lookup by tag. Later steps compare other cameras against this one's tag and against the
        // hacked camera.
        securityCam = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>("CAMERA02");
        SecurityCameraInfo securityInfo = securityCam.GetComponentInParent<SecurityCameraInfo>();
        SpriteLookAtCamera lookAtCam = securityInfo.GetComponentsInChildren<SpriteLookAtCamera>(true).FirstOrDefault();
        if (lookAtCam != null)
        {
            lookAtCamGo = lookAtCam.gameObject;
            lookAtCamGo.SetActive(true);
        }
        else
        {
            Debug.LogError("Highlight was null, did you forget to put in the level?");
        }

        // Caster activation and the handler subscription sit in separate try blocks. A failure in
        // one is logged and does not stop the other.
        try
        {
            GameInfoHelper.GetAgentCamera().GetComponent<SpyTagCaster>().SetCasterActive(true);
        }
        catch (Exception e)
        {
            Debug.LogError("Caster " + e);
        }

        try
        {
            spyTagHelper = securityCam.SpyTagHelper;
            // Removed again in Dispose. If this assignment throws, spyTagHelper stays null and
            // Dispose skips the unsubscribe.
            spyTagHelper.TagRequested += SpyTagHelperOnTagRequested;
        }
        catch (Exception e)
        {
            Debug.LogError("Error accessing spy tag helper " + e);
        }
    }

    public override void Dispose()
    {
        Debug.Log("Tutorial_Agent_StaticCamera Dispose");
        base.Dispose();
        // Hiding the sprite here as well covers disposal before the exit trigger is reached.
        if (lookAtCamGo != null)
        {
            lookAtCamGo.SetActive(false);
        }

        if (spyTagHelper != null)
        {
            spyTagHelper.TagRequested -= SpyTagHelperOnTagRequested;
        }
    }

    public override void OnStart()
    {
        Debug.Log("Tutorial_Agent_StaticCamera OnStart");
        base.OnStart();
        ChangeState(State.First);
    }

    [SuppressMessage("ReSharper", "ArgumentsStyleLiteral")]
    private void SpyTagHelperOnTagRequested(SpyTagHelper sender)
    {
        Debug.Log("Tutorial_Agent_StaticCamera SpyTagHelperOnTagRequested");
        // Compared by tag rather than by reference, so any camera sharing the target's tag counts.
        // Outside multiplayer this handler changes nothing, and RunTimer's hack check covers that
        // case.
        SecurityCamInteractable securityCam = sender.GetComponent<SecurityCamInteractable>();
        if (state == State.First)
        {
            if (GameInfo.IsMulti() && securityCam != null && securityCam.tag == this.securityCam.tag)
            {
                ClosePromptAfterFadeOut();
            }
        }
    }

    protected override void RunTimer()
    {
        base.RunTimer();

        // Checked on every timer tick, so the prompt closes on any tick in State.First where the
        // target camera is the hacked one.
        if (state == State.First && NetworkViewLogic.instance.HackedCamera == securityCam)
        {
            ClosePromptAfterFadeOut();
        }
    }

    public override void Check_HasEnteredTrigger(MissionObjectiveTrigger objectiveTrigger)
    {
        base.Check_HasEnteredTrigger(objectiveTrigger);
        // Other triggers pass through the base call only. Just this tag hides the sprite and ends
        // the step.
        if (objectiveTrigger.tag == "ExitStaticCamera")
        {
            if (lookAtCamGo != null)
            {
                lookAtCamGo.SetActive(false);
            }

            FinishAfterFadeOut();
        }
    }

	protected override void ChangeState(State newState)
	{
		base.ChangeState(newState);

		switch (newState)
		{
			case State.First:
				if (GameInfo.IsMulti())
				{
					CreatePrompt(PopupButton.None, "PromptAgentStaticCamera1MP", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				}
				else
				{
					CreatePrompt(PopupButton.None, "PromptAgentStaticCamera1SP", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				}
				break;
			case State.Second:
				CreatePrompt(PopupButton.None, "PromptAgentStaticCamera2", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;

			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
