/*
 * Base for the post-mission screens: on start it hides the mission HUD and unlocks the cursor. A
 * click skips the current screen's animation and swaps to the next or previous screen. It also
 * picks the level to load once the evaluation is over.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class MissionEvaluationScreen : MonoBehaviour
{
    public GameObject nextScreen;
    public GameObject prevScreen;
    protected bool hasSkipped;

    /// <summary>
    /// Until a subclass sets this, Update ignores mouse clicks.
    /// </summary>
    public abstract bool HasInitialized { get; set; }

    protected virtual void Start()
    {
        DisableOtherUI();
        if (Screen.lockCursor)
            Screen.lockCursor = false;
    }

    /// <summary>
    /// Each tagged object is looked up before it is disabled, so scenes without that tag are left
    /// alone.
    /// </summary>
    protected virtual void DisableOtherUI()
    {
        if (GameObject.FindGameObjectWithTag("MissionControlInterface") != null)
            GameObject.FindGameObjectWithTag("MissionControlInterface").SetActive(false);

        if (GameObject.FindGameObjectWithTag("AgentHUDElements") != null)
            GameObject.FindGameObjectWithTag("AgentHUDElements").SetActive(false);

        ObjectiveMessageScreen.instance.Deactivate();
    }

    /// <summary>
    /// Skip runs before the swap so the subclass can write its final values while still active.
    /// </summary>
    public virtual void OnClick()
    {
        Skip();

        NGUITools.SetActive(nextScreen, true);
        NGUITools.SetActive(this.gameObject, false);
    }

    public virtual void OnClickBack()
    {
        Skip();

        NGUITools.SetActive(prevScreen, true);
        NGUITools.SetActive(this.gameObject, false);
    }

    protected virtual void Skip()
    {
        hasSkipped = true;
    }

    public void Update()
    {
        if (HasInitialized)
        {
            // Only the first mouse release after initialization skips; Skip sets hasSkipped, which
            // blocks later clicks.
            if (Input.GetMouseButtonUp(0) && !hasSkipped)
                Skip();
        }
    }

    public void LoadHq()
    {
        // After Mission10_EchoHotel, the story flag ENDGAME_ROGUE chooses between the two ending
        // cinematics. Every other level returns to HQ.
        if (GameInfo.GetLevelName().Equals(GameLevels.Mission10_EchoHotel.ToString()))
        {
            if (GlobalStoryDictionary.instance.GetBool("ENDGAME_ROGUE"))
            {
                Debug.Log("Loading Rogue ending");
                LevelTransition.instance.SelectNewLevel(GameLevels.EndCinematicRogue.ToString());
                LevelTransition.instance.LoadSelectedLevel();
            }
            else
            {
                Debug.Log("Loading Loyal ending");
                LevelTransition.instance.SelectNewLevel(GameLevels.EndCinematicLoyal.ToString());
                LevelTransition.instance.LoadSelectedLevel();
            }
        }
        else
        {
            LevelTransition.instance.LoadHq(MissionFlowManager.HasCompletedLevelBefore);
        }
    }

    public void ContinueToNextMission()
    {
        LevelTransition.instance.LoadNextLevel();
    }
}
