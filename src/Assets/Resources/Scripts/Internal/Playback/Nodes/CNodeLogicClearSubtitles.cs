/*
 * After Delay, cuts off the subtitles on the conversation HUD, but only while the playback context
 * reports that it is displayed.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeType = CName.ClearSubtitles)]
    public class CNodeLogicClearSubtitles : CNodeLogicTimerGeneric
    {
        public override float Delay
        {
            get
            {
                return Node.GetSecondsFromParameter(CName.Delay);
            }
        }

        protected override void Fire()
        {
            if (PlaybackContext.IsDisplayed)
            {
                ConversationHUDManager.instance.InterruptSubtitles();
            }
        }
    }
}
