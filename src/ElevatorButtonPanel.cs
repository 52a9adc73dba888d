/*
 * Shows the elevator button HUD when the player interacts while the car is stopped, and hides it
 * again on Escape or when the player leaves range. Showing unlocks the cursor and sets
 * PlayerControls.IsElevatorHUDActive; hiding reverses both. Closing with Escape re-queues the
 * interaction prompt, and Update removes that prompt once the player walks away.
 */
using UnityEngine;
using System;

public class ElevatorButtonPanel : InteractableObject
{
    #region Public_Attributes

    public GameObject elevatorPanelHUD;
    public ElevatorManager elevatorManager;
    private bool hasprompt = false;

    #endregion

    void Start()
    {
        NGUITools.SetActive(elevatorPanelHUD, false);

        // Overwrites any inspector value with the ElevatorManager found two levels above the HUD
        // object.
        elevatorManager = elevatorPanelHUD.transform.parent.parent.GetComponent<ElevatorManager>();

        PlayerControls.instance.EscapeKeyPressedEvent += DeactivateHUD;
    }

    void Update()
    {
        // Leaving range closes an open HUD; otherwise a prompt left by DeactivateHUD is dropped
        // and the cursor relocked.
        if(elevatorPanelHUD.activeInHierarchy && !isPlayerInRange)
        {
            ActivateDeactivateHUD(false);
            RemovePromptMessage();
        } else if(hasprompt && !isPlayerInRange)
        {
            hasprompt = false;
            RemovePromptMessage();
            if(!Screen.lockCursor)
                Screen.lockCursor = true;
        }
    }

    #region Public_Functions
    public override void FirstStart()
    { }

    public override void InitAfterLoading()
    { }

    public override void TriggerActionFromMC()
    { }

    public override void TriggerAction(bool isholding = false)
    {
        // Ignored while the car moves; when no manager was found, the HUD opens anyway.
        if(elevatorManager != null && elevatorManager.ElevatorState == ElevatorManager.State.Stop)
        {
            Action();
        } else if(elevatorManager == null)
        {
            Action();
        }
    }

    public override void Action(int aiViewID = -1000)
    {
        ActivateDeactivateHUD(true);
    }

    #endregion

    #region Private_Functions

    void ActivateDeactivateHUD(bool isactive) {
        // && binds before ||: opening needs the player in range and the HUD hidden, closing needs
        // the HUD shown, so repeated calls do nothing.
        if(isactive && isPlayerInRange && !elevatorPanelHUD.activeInHierarchy || !isactive && elevatorPanelHUD.activeInHierarchy)
        {
            RemovePromptMessage();
            Screen.lockCursor = !isactive;
            PlayerControls.instance.IsElevatorHUDActive = isactive;
            NGUITools.SetActive(elevatorPanelHUD, isactive);
        }
    }

    public void DeactivateHUD()
    {
        if(elevatorPanelHUD.activeInHierarchy)
        {
            ActivateDeactivateHUD(false);
            SendPromptMessage();
        }
    }
    #endregion

    public override void SendPromptMessage(){
        hasprompt = true;
        PromptManager.instance.EnqueuePrompt(gameObject, GamePrompts.ElevatorButtonPanel, false);
    }

    public override void RemovePromptMessage(){
        PromptManager.instance.DequeuePrompt(gameObject);
    }
}
