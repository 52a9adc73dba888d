/// <summary>
/// Class used to handle Password Nuker Controls
/// </summary>
public class PasswordNukerControls : MissionControllerControls 
{
    /// <summary>
    /// No state to set up. This mode takes no directional movement, so every direction override
    /// does nothing.
    /// </summary>
    public PasswordNukerControls()
    {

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
