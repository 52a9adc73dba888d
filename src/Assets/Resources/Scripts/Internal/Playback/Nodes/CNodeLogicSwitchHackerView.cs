/*
 * Toggles the hacker view interface in single-player games only. Enter shows it and overrides the
 * context's view-toggle setting to false when the role is not MC. Exit hides it and ends that
 * override when the role is MC. In other game modes, or with the other role, the node does
 * nothing.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using Assets.Resources.Scripts.Internal.GameTypes;

    [CNodeLogicBinding(NodeType = CName.EnterHackerView)]
    [CNodeLogicBinding(NodeType = CName.ExitHackerView)]
    public class CNodeLogicSwitchHackerView : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {
            if (this.Node.TypeName == CName.EnterHackerView)
            {
                if (GameInfo.gameMode == GameMode.Single && GameInfo.gameRole != GameRole.MC)
                {
                    PlayerControls.instance.ShowHideHackerView(PlayerControls.MCInterfaceState.Enabled, true, true);
                    PlaybackContext.OverrideDisablesViewToggleValue(false);
                }
            }
            else if (this.Node.TypeName == CName.ExitHackerView)
            {
                if (GameInfo.gameMode == GameMode.Single && GameInfo.gameRole == GameRole.MC)
                {
                    PlayerControls.instance.ShowHideHackerView(PlayerControls.MCInterfaceState.Disabled, true, true);
                    PlaybackContext.EndDisablesViewToggleOverride();
                }
            }
        }
    }
}
