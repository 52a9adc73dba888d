/*
 * On local playback, takes the Success or Failure outlet by chance. On other playback, or when the
 * chosen outlet is missing, the first output is followed.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using UnityEngine;

    [CNodeLogicBinding(NodeType = CName.Probability)]
    public class CNodeLogicProbability : CNodeLogic
    {
        private CNodeConnection _output;

        public override void Start(float elapsedTime)
        {
            if (!PlaybackContext.IsLocal)
            {
                return;
            }

            // Both bounds are ints, so the roll is an integer from 0 to 99. With Percent 30, rolls
            // from 0 to 30 succeed.
            float value = UnityEngine.Random.Range(0, 100);
            if (value <= Node.GetParameter(CName.Percent).FloatValue)
            {
                _output = Node.GetOutput(CName.Success);
            }
            else
            {
                _output = Node.GetOutput(CName.Failure);
            }
        }

        public override CNode GetNextNode()
        {
            if (_output == null)
            {
                return base.GetNextNode();
            }

            return _output.Destination;
        }
    }
}
