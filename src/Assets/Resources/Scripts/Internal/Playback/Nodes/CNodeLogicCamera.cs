/*
 * Handles camera nodes once Delay has elapsed. Fire either builds camera properties from the node
 * and its parent speech, applies them to the dialog camera and records them in the playback
 * context with the Dialog HUD state, or switches the HUD to Overhead and exits the dialog
 * animation.
 */
using Assets.Resources.Scripts.Internal.Playback;

namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeCategory = CName.Camera)]
    public class CNodeLogicCamera : CNodeLogicTimerGeneric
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
            switch (Node.TypeName)
            {
                // These three types share the same path.
                case CName.ChangeCamera:
                case CName.CustomCamera:
                case CName.SetCustomCamera:
                    var camProps = CreateCamProps();
                    AgentCameraController.instance.UpdateDialogCamera(camProps);
                    PlaybackContext.CurrentCameraProperties = camProps;
                    PlaybackContext.HUDState = ConversationHUDManager.HUDState.Dialog;
                    break;

                case CName.ResetCamera:
                    PlaybackContext.HUDState = ConversationHUDManager.HUDState.Overhead;
                    PlaybackContext.ExitDialogAnimation();
                    break;
            }
        }

        private CameraProperties CreateCamProps()
        {
            var duration = 0f;
            var target = string.Empty;
            var focus = string.Empty;

            // Only a speech parent supplies a duration and the target and focus names; without
            // one, duration stays 0 and both names stay empty.
            if (Parent is CNodeLogicSpeech)
            {
                var speechEffectiveLogic = Parent as CNodeLogicSpeech;
                duration = speechEffectiveLogic.Duration;

                var focusChoice = Node.GetParameter(CName.Target).EnumValue;
                // Speaker puts the camera target on the speaker and the focus on the listener, and
                // Listener swaps them. Any other choice leaves both names empty.
                switch (focusChoice)
                {
                    case CName.Speaker:
                        target = speechEffectiveLogic.SpeakerBindName;
                        focus = speechEffectiveLogic.ListenerBindName;
                        break;

                    case CName.Listener:
                        target = speechEffectiveLogic.ListenerBindName;
                        focus = speechEffectiveLogic.SpeakerBindName;
                        break;
                }
            }

            // These parameters are read for every camera node, whatever the parent.
            var position = Node.GetParameter(CName.Animation).EnumValue;
            var framing = Node.GetParameter(CName.Framing).EnumValue;
            var isShaken = Node.GetParameter(CName.Shake).BoolValue;
            var objectTag = Node.GetParameter(CName.ObjectTag).StringValue;
            var isCCTVMode = Node.GetParameter(CName.CCTVEffects).BoolValue;

            return new CameraProperties(position, framing, target, focus, isShaken, objectTag, isCCTVMode, duration);
        }
    }
}
