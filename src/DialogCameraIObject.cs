/*
 * An interactable whose camera is switched off on Awake and whose interaction, prompt and
 * initialisation overrides are all empty, so it never responds to the player.
 */
using UnityEngine;

public class DialogCameraIObject : InteractableObject
{
    public AudioZone AudioZone;

    #region Start && Init

    protected override void Awake()
    {
        // Disabled so that the camera does not render until other code enables it.
        camera.enabled = false;
    }

    public override void FirstStart()
    {
    }

    public override void InitAfterLoading()
    {
    }
    #endregion

    #region Start

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
    }

    public override void Action(int aiViewID = -1000)
    {
    }
    #endregion

    public override void SendPromptMessage()
    {

    }

    public override void RemovePromptMessage()
    {

    }


}
