/*
 * Routes a click on an elevator panel button: the panel HUD is hidden first, then an ordinary
 * button triggers its linked call panel while Open, Close and Alarm go to
 * ElevatorManager.SpecialButtonClicked.
 */
using UnityEngine;

public class ElevatorButton : MonoBehaviour
{
    #region Public_Attributes

    public enum SpecialElevatorButton {None, Open, Close, Alarm};

    public SpecialElevatorButton specialButtonAction = SpecialElevatorButton.None;

    public ElevatorCallPanel elevatorCallPanel;
    public ElevatorManager elevatormanager;

    #endregion

    void Start() {
        // An ordinary button with no call panel is disabled, since OnClick would have nothing to
        // trigger.
        if(!IsSpecialButton() && elevatorCallPanel == null)
        {
            GetComponent<UIButton>().isEnabled = false;
        }
    }

    #region Public_Functions

    public void OnClick() {
        elevatormanager.ElevatorPanelHUD.DeactivateHUD();
        if(!IsSpecialButton()) {
            elevatorCallPanel.TriggerAction();
        } else {
            elevatormanager.SpecialButtonClicked(specialButtonAction);
        }
    }

    #endregion

    #region Private_Functions

    bool IsSpecialButton() {
        return (specialButtonAction != SpecialElevatorButton.None);
    }

    #endregion
}
