/*
 * Multi-step hacker camera tutorial with five states. OnStart finds the cameras tagged CAMERA08
 * and CAMERA09, pans to the first, makes its map icons pulse and enters State.First. RunTimer ends
 * State.First when either camera is hacked, State.Second once timeActive reaches 2 seconds, and
 * State.Fourth when no camera is hacked. Tagging an enemy ends State.Third. OK in State.Fifth
 * finishes the tutorial. Each exit closes the current prompt after a fade-out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Hacker_Cameras : TutorialObjectiveLogicWithStates
{
    private readonly string[] cameraTags = {"CAMERA08", "CAMERA09"};
    private List<SecurityCamInteractable> cams = new List<SecurityCamInteractable>();

    private List<ControlMapIconScale> scalingScripts = new List<ControlMapIconScale>();
    /// <summary>
    /// Shared by the camera-feed blocker fade in State.Second and the time check in RunTimer, so
    /// the prompt closes as the fade ends.
    /// </summary>
    private float timeToAnnounceOnlineState = 2;

    public Tutorial_Hacker_Cameras(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
    {
        // Subscribed from construction, but OnTaggedEnemy acts only in State.Third. It is
        // unsubscribed there and again in Dispose.
        FootprintManager.instance.TaggedEnemyEvent += OnTaggedEnemy;
    }

    public override void OnStart()
    {
        base.OnStart();

        for (int i = 0; i < cameraTags.Length; i++)
        {
            SecurityCamInteractable cam = MiscUtils.GetFirstInteractableObjectByTag<SecurityCamInteractable>(cameraTags[i]);
            // Only the first tag, CAMERA08, gets the camera pan and pulsing icons. Both cameras
            // are added to cams.
            if (i == 0)
            {
                if (CameraFollow.IsInstantiated)
                {
                    CameraFollow.Instance.Pan(cam.transform.position, 0, true);
                }

                // Collects every ControlMapIconScale under the camera's parent. These are stopped
                // again once a camera is hacked and in Dispose.
                scalingScripts.AddRange(cam.transform.parent.GetComponentsInChildren<ControlMapIconScale>());
                scalingScripts.ForEach(x => x.IsPulsing = true);
            }
            cams.Add(cam.GetComponent<SecurityCamInteractable>());
        }
        ChangeState(State.First);
    }

    protected override void RunTimer()
    {
        base.RunTimer();

        //If the player hacks one of the cameras go to the next objective.
        if (state == State.First && NetworkViewLogic.instance.HackedCamera != null && cams.Contains(NetworkViewLogic.instance.HackedCamera))
        {
            ClosePromptAfterFadeOut();

            scalingScripts.ForEach(x => x.IsPulsing = false);
        }

        if (state == State.Second && timeActive >= timeToAnnounceOnlineState)
        {
            ClosePromptAfterFadeOut();
        }

        // True once no camera is hacked.
        if (state == State.Fourth && NetworkViewLogic.instance.HackedCamera == null)
        {
            ClosePromptAfterFadeOut();
        }
    }

    [SuppressMessage("ReSharper", "ArgumentsStyleLiteral")]
    private void OnTaggedEnemy()
    {
        if (state == State.Third)
        {
            FootprintManager.instance.TaggedEnemyEvent -= OnTaggedEnemy;

            ClosePromptAfterFadeOut();
        }
    }

    protected override void OkButtonPressedEvent()
    {
        base.OkButtonPressedEvent();
        if (state == State.Fifth)
        {
            FinishAfterFadeOut();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        FootprintManager.instance.TaggedEnemyEvent -= OnTaggedEnemy;
        if (scalingScripts != null)
        {
            scalingScripts.ForEach(x => x.IsPulsing = false);
        }
    }

	protected override void ChangeState(State newState)
	{
		base.ChangeState(newState);

		switch (newState)
		{
			case State.First:
				CreatePrompt(PopupButton.None, "PromptHackerCameras1", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
			case State.Second:
				CreatePrompt(PopupButton.None, "PromptHackerCameras2", "IconCamera", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);

				// Searches the DebugMissionController's children for CameraFeed blockers and fades
				// each out over timeToAnnounceOnlineState.
				IEnumerable<UIBlocker> blockers = DebugMissionController.instance.GetComponentsInChildren<UIBlocker>()
                    .Where(blocker => blocker.position == UIBlocker.Position.CameraFeed);
                foreach (UIBlocker blocker in blockers)
                {
                    blocker.FadeOutAndDisable(timeToAnnounceOnlineState);
                }
                break;
            case State.Third:
				CreatePrompt(PopupButton.None, "PromptHackerCameras3", "IconEnemy", string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
            case State.Fourth:
				CreatePrompt(PopupButton.None, "PromptHackerCameras4", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;
            case State.Fifth:
				CreatePrompt(PopupButton.One, "PromptHackerCameras5", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);
				break;

			default:
				Debug.LogError("Moved to a state unsupported by this logic!");
				break;
		}
	}
}
