/*
 * Button on the MC's transition dialog: a click sends accept or cancel to the Agent over RPC, then
 * closes the MC dialog whichever was chosen.
 */
using UnityEngine;

public class LevelTransitionMCPopUpBtn : MonoBehaviour
{
    #region Variables
    public enum ButtonFunctionality
    {
        Accept,
        Cancel
    }

    public ButtonFunctionality functionality;
    #endregion

    #region Functions
    void OnClick()
    {
        if (functionality == ButtonFunctionality.Accept)
        {
            LevelTransition.instance.AnswerLevelTransitionToAgent(true);
        }
        else
        {
            LevelTransition.instance.AnswerLevelTransitionToAgent(false);
        }

        LevelTransitionMCDialogController.instance.Deactivate();
    }
    #endregion
}
