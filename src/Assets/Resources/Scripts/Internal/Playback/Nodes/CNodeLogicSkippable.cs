/*
 * Turns skipping on for EnableSkipping nodes and off for DisableSkipping nodes by setting the
 * shared context flag.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeType = CName.EnableSkipping)]
    [CNodeLogicBinding(NodeType = CName.DisableSkipping)]
    public class CNodeLogicSkippable : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {
            PlaybackContext.IsSkippable = Node.TypeName == CName.EnableSkipping;
        }
    }
}
