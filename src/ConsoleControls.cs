/// <summary>
/// Console view controls whose four movement handlers ignore every move key.
/// </summary>
public class ConsoleControls : MissionControllerControls
{
  public override void UpMovement()
  {
  }

  public override void DownMovement()
  {
  }

  public override void LeftMovement()
  {
  }

  public override void RightMovement()
  {
  }
}
