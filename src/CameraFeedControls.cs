/*
 * Maps each move direction to turning the camera feed through the shared ManualCameraController
 * instance: a press starts rotation that way and a release stops it.
 */
using UnityEngine;

public class CameraFeedControls : MissionControllerControls
{
  public override void UpMovement()
  {
    // HackersControls.Update sets Isreleased true only around its key-up calls, so this one method
    // serves both press and release.
    if (Isreleased)
    {
      ManualCameraController.instance.StopRotateUp();
    }
    else
    {
      ManualCameraController.instance.StartRotateUp();
    }
  }

  public override void DownMovement()
  {
    if (Isreleased)
    {
      ManualCameraController.instance.StopRotateDown();
    }
    else
    {
      ManualCameraController.instance.StartRotateDown();
    }
  }

  public override void LeftMovement()
  {
    if (Isreleased)
    {
      ManualCameraController.instance.StopRotateLeft();
    }
    else
    {
      ManualCameraController.instance.StartRotateLeft();
    }
  }

  public override void RightMovement()
  {
    if (Isreleased)
    {
      ManualCameraController.instance.StopRotateRight();
    }
    else
    {
      ManualCameraController.instance.StartRotateRight();
    }
  }
}
