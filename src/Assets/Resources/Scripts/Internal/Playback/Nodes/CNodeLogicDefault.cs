/*
 * Fallback logic whose Start does nothing, so the base class reports the node as done and follows
 * the first output.
 */
using Assets.Resources.Scripts.Internal.Playback;

namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    public class CNodeLogicDefault : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {

        }
    }
}
