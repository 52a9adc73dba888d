/*
 * Level exit the Agent interacts with: triggering it opens the agent popup. Its Action either
 * opens the loadout menu for the scene chosen by the sibling LevelSelector, asks the MC for
 * consent in a shared coop game, or saves and loads that scene at once. The MC's acceptance comes
 * back through LevelTransition to TransitionNewCoopLevel, which ends in the same load.
 */
using UnityEngine;

[RequireComponent (typeof (LevelSelector))]
public class LevelTransitionIObject : InteractableObject {

	/// <summary>
	/// When set, Action opens the loadout menu for the selected scene instead of loading it.
	/// </summary>
	public bool LoadFromLoadoutSelection;

	void Start () {

	}                

    public override void FirstStart()
	{
		if (this.gameObject.tag != "InteractableObject")
		{
			this.gameObject.tag = "InteractableObject";
		}
    }

    public override void InitAfterLoading()
    {
		
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
		Debug.LogError("TriggerAction level transition");
		LevelTransitionAgentPopup.instance.Activate(this);
    }
	
    public override void Action(int aiViewID = -1000)
    {
		if (LoadFromLoadoutSelection)
		{
			var selectedScene = GetComponent<LevelSelector>().GetSelectedSceneName();

			MissionSelectionLoadoutHandler.instance.ForceLoadoutMenu(MissionSelectionLoadoutHandler.MissionSelectionMenu.Loadout, selectedScene);

			MissionSelectionLoadoutHandler.instance.SwicthToMenu(MissionSelectionLoadoutHandler.MissionSelectionMenu.Loadout);
		}
		else
		{
			// With a partner present only the Agent can ask, and the load waits for the MC's
			// answer; an MC calling Action here does nothing.
			if (GameInfo.gameMode == GameMode.MultiCoop && !GameInfo.IsOnlyPlayerInCoop)
			{
				if (GameInfo.gameRole == GameRole.Agent)
				{
					LevelTransition.instance.AskLevelTransitionToMC();
				}
			}
			else
			{
				LoadNextLevel();
			}
		}
    }

    /// <summary>
    /// Closes the popup, shows a loading screen, saves mission data and sets LoadingType to
    /// LevelTransition before handing the selected scene to LevelTransition.
    /// </summary>
    private void LoadNextLevel() {

        ClosePopUp();


        Object.Instantiate(Resources.Load("LoadingScreen/LoadingScreen", typeof(GameObject)));

		SaveManager.instance.SaveMissionData(false);
		
		MissionFlowManager.LoadingType = SaveManager.GameLoading.LevelTransition;
		
		// Send Analytics event for game completion
		if (GameInfo.isServer) 
		{
			Analytics.ClandestineAnalytics.SendEndSceneEvents();
		}

        string selectedScene = GetComponent<LevelSelector>().GetSelectedSceneName();
        Debug.LogError("Going to: " + selectedScene);

        LevelTransition.instance.SelectNewLevel(selectedScene);
        LevelTransition.instance.LoadSelectedLevel();
        
    }

    /// <summary>
    /// Runs on the Agent after the MC accepts, reached from AnswerLevelTransitionToAgent_RPC.
    /// </summary>
    public void TransitionNewCoopLevel()
    {
		MissionFlowManager.gameHasStarted = false;

        LoadNextLevel();
    }

    public override void SendPromptMessage()
    {
		PromptManager.instance.EnqueuePrompt(this.gameObject, GamePrompts.LevelTransition, false);
    }


    public override void RemovePromptMessage()
    {
        PromptManager.instance.DequeuePrompt(this.gameObject, false, true);
    }

    public void ClosePopUp()
    {
        LevelTransitionAgentPopup.instance.Deactivate();
    }

	/// <summary>
	/// Draws the object's collider bounds as a translucent cyan box in the editor, so the object
	/// needs a collider.
	/// </summary>
	public override void OnDrawGizmos() {
		Gizmos.color = new Color(Color.cyan.r, Color.cyan.g, Color.cyan.b, 0.2f);
		Gizmos.DrawCube(transform.position, collider.bounds.size);
	}
}
