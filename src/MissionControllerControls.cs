/// <summary>
/// Base for per-view input handlers: four required move directions, optional action, centering and
/// VPN-step hooks, plus a release flag.
/// </summary>
public abstract class MissionControllerControls
{
  public bool Isreleased;

  public abstract void UpMovement();

  public abstract void DownMovement();

  public abstract void LeftMovement();

  public abstract void RightMovement();

  public virtual void DoAction()
  {
  }

  public virtual void CenterViewOnPlayer()
  {
  }

  public virtual void NextVPNNode()
  {
  }
}
