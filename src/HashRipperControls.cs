/// <summary>
/// Hash ripper view controls whose four movement handlers ignore every move key.
/// </summary>
public class HashRipperControls : MissionControllerControls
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
