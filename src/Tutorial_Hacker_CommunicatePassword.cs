/*
 * Password communication step. It shows a buttonless prompt, then polls on every timer tick and
 * finishes after the fade-out once the mission objective stored under a fixed id has status
 * Completed.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
public class Tutorial_Hacker_CommunicatePassword : TutorialObjectiveLogic
{
	public Tutorial_Hacker_CommunicatePassword(Objective.Owner owner, string objectiveIdPar) : base(owner, objectiveIdPar)
	{
	}

	public override void OnStart()
	{
		base.OnStart();
		CreatePrompt(PopupButton.None, "PromptHackerCommunicatePassword", string.Empty, string.Empty, PopupBackgroundTutorial.BackgroundWidth.Normal, currentCounterNr, maxCounterNr);

		AnnounceLogicStarted();
	}

	// ----- UPDATES -----

	protected override void RunTimer()
	{
		base.RunTimer();

        Objective securityDoorPasswordRequestObj;
        // Lookup by the fixed objective id. A missing entry or any other status leaves the step
        // running.
        if (MissionObjectiveManager.instance.MissionObjectivesDict.TryGetValue("3f129793-b639-43a5-ac3b-f89774fcbfa0", out securityDoorPasswordRequestObj)
            && securityDoorPasswordRequestObj.status == Objective.Status.Completed)
        {
            FinishAfterFadeOut();
        }
    }
}
