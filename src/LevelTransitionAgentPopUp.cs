/*
 * Agent-side popup for leaving a level. Activate stores the interactable that asked and, when the
 * player is alone, freezes play. WaitingForHacker swaps the buttons for a waiting label while the
 * MC decides. Deactivate restores the ask layout, clears the stored object and resumes play and
 * normal time.
 */
using UnityEngine;

public class LevelTransitionAgentPopup : MonoBehaviour
{
    #region Variables
    public static LevelTransitionAgentPopup instance;
    public UILabel label_WishLeave;
    public UILabel label_waitingHacker;
    public GameObject buttonAccept;
    public GameObject buttonCancel;

    bool isVisible;

    LevelTransitionIObject objectRequestingTransition;
    #endregion

    #region Properties
    public bool IsVisible 
    { 
        get { return isVisible; }
    }
    public LevelTransitionIObject ObjectRequestingTransition
    {
        get { return objectRequestingTransition; }
    }
    #endregion
    #region Unity methods
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Hides the popup at scene start and lets Escape close it, but only while it is showing.
    /// </summary>
    void Start()
    {
        isVisible = false;
        gameObject.SetActive(false);

        PlayerControls.instance.EscapeKeyPressedEvent += delegate()
        {
            if (isVisible)
                Deactivate();
        };
    }
    #endregion

    #region Functionality methods
    /// <summary>
    /// Remembers which object asked so the MC's answer can reach it. In single player or a solo
    /// coop session, play stops and timeScale is set to 0 until Deactivate.
    /// </summary>
    public void Activate(LevelTransitionIObject currentObject)
    {
        objectRequestingTransition = currentObject;
        isVisible = true;
        gameObject.SetActive(true);
        label_waitingHacker.gameObject.SetActive(false);
        if (GameInfo.IsSingle () || (GameInfo.IsMulti() && GameInfo.IsOnlyPlayerInCoop))
        {
            MissionFlowManager.gameHasStarted = false;
			Time.timeScale = 0f;
        }
    }

    /// <summary>
    /// Leaves only the waiting label visible, so the Agent cannot accept or cancel again while the
    /// MC decides.
    /// </summary>
    public void WaitingForHacker()
    {
        label_waitingHacker.gameObject.SetActive(true);
        label_WishLeave.gameObject.SetActive(false);
        buttonAccept.SetActive(false);
        buttonCancel.SetActive(false);
    }

    /// <summary>
    /// Resumes play and sets timeScale to 1 whether or not Activate paused them, and clears the
    /// stored requesting object.
    /// </summary>
    public void Deactivate()
    {
        label_WishLeave.gameObject.SetActive(true);
        buttonAccept.SetActive(true);
        buttonCancel.SetActive(true);

        objectRequestingTransition = null;
        isVisible = false;

        PromptManager.instance.ResetPreviousPrompts();

        gameObject.SetActive(false);

        if (MissionFlowManager.gameHasStarted == false)
        {
            MissionFlowManager.gameHasStarted = true;
        }

		if (Time.timeScale != 1)
		{
			Time.timeScale = 1f;
		}
			

    }
    #endregion

}
