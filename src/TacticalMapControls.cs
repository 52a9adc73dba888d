/// <summary>
/// Class used to handle Tactical Map Controls, including zooming, positioning and rotating
/// </summary>
public class TacticalMapControls : MissionControllerControls
{
    /// <summary>
    /// No state to set up. The camera is driven by CameraFollow, and directional input is ignored.
    /// </summary>
    public TacticalMapControls() 
    {
    }

    /// <summary>
    /// Centres the view on the player
    /// </summary>
    public override void CenterViewOnPlayer()
    {
        // The pan happens first so the view snaps to the player at default zoom, then auto-follow
        // keeps it there.
        CameraFollow.Instance.PanToPlayerWithDefaultZoom(true);
        CameraFollow.Instance.AutoFollowPlayer();
    }

    public override void UpMovement()
    {
        return;
    }
    public override void DownMovement()
    {
        return;
    }
    public override void LeftMovement()
    {
        return;
    }
    public override void RightMovement()
    {
        return;
    }
}
