using UnityEngine;

public class NetworkPCControls : MissionControllerControls
{
  public override void UpMovement()
  {
    // if the email manager is shown, treat like moving up in a list of emails (scroll up)
    if (HackersControls.instance.emailManager != null && HackersControls.instance.emailManager.gameObject.activeSelf) {
      HackersControls.instance.emailManager.ShowPreviousEmail();
    }
  }

  public override void DownMovement()
  {
    // if the email manager is shown, treat like moving down in a list of emails (scroll down)
    if (HackersControls.instance.emailManager != null && HackersControls.instance.emailManager.gameObject.activeSelf) {
      HackersControls.instance.emailManager.ShowNextEmail();
    }
  }

  public override void LeftMovement()
  {
    //Nothing
  }

  public override void RightMovement()
  {
    //Nothing
  }

  public override void DoAction()
  {
    Debug.Log("The action is in network pc");
  }

  /// <summary>
  /// Called by the cycle-window key while the network PC view is active.
  /// </summary>
  public void SelectField()
  {
    Debug.Log("Change fields");
  }

  /// <summary>
  /// Reached only when the active view is NetworkPC.
  /// </summary>
  public void CopyPassword()
  {
    Debug.Log("Copy password");
  }

  public void PastePassword()
  {
    Debug.Log("Paste password");
  }
}
