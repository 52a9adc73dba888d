/*
 * Handles a click on one of the level-transition pop-up's buttons, acting on whatever object the
 * shared LevelTransitionAgentPopup instance holds as requesting the transition.
 */
using UnityEngine;

public class LevelTransitionPopUpBtn : MonoBehaviour
{
    public enum ButtonFunctionality
    {
        Accept,
        Cancel,
    }

    public ButtonFunctionality functionality;

    void Start()
    {

    }

    void OnClick()
    {
        if (LevelTransitionAgentPopup.instance.ObjectRequestingTransition != null)
        {
            // Accept runs WaitingForHacker first and then calls Action(-1000) on the requester;
            // Cancel only closes the pop-up.
            if (functionality == ButtonFunctionality.Accept)
            {
                LevelTransitionAgentPopup.instance.WaitingForHacker();
                LevelTransitionAgentPopup.instance.ObjectRequestingTransition.Action(-1000);
            }
            else
            {
                LevelTransitionAgentPopup.instance.ObjectRequestingTransition.ClosePopUp();
            }
        }
        else
        {
            Debug.LogError("Error: Inter object is null");
        }
    }
}
