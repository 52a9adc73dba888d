/*
 * A timer node with no action of its own: it becomes done once WaitTime seconds have elapsed.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeType = CName.Wait)]
    public class CNodeLogicWait : CNodeLogicTimerGeneric
    {
        public override float Delay
        {
            get { return Node.GetSecondsFromParameter(CName.WaitTime); }
        }

        protected override void Fire()
        {
         
        }
    }
}
