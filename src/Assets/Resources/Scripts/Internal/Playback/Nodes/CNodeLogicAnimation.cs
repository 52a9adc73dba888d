/*
 * Drives character animation nodes that sit inside a speech. Start looks up the acting participant
 * and marks time in that participant's RandomActTimingWindow. It then hands off to the timer base,
 * which calls Fire once the Delay parameter has elapsed. Fire applies the attitude, emotion,
 * gesture, expression or facing that the node type selects. The actors for attitude, emotion,
 * gesture and expression nodes are the parent speech's speaker or listener, while the facing nodes
 * and SetCharacterAttitude resolve a bind name instead.
 */
using Assets.Resources.Scripts.Internal.Playback;

namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using UnityEngine;

    [CNodeLogicBinding(NodeCategory = CName.Animation)]
    public class CNodeLogicAnimation : CNodeLogicTimerGeneric
    {
        public override float Delay
        {
            get
            {
                return Node.GetSecondsFromParameter(CName.Delay);
            }
        }

        public ConversationParticipant Character { get; private set; }

        public override void Start(float elapsedTime)
        {
            Character = GetParticipant();
            // A missing actor is only logged, and because Character stays null, Fire then does
            // nothing.
            if (Character == null)
            {
                Debug.LogError("Cinematic node with ID: " + Node.Guid + " could not find actor.");
            }

            if (Character != null)
            {
                UpdateRandomActTimingWindow(Character.RandomActTimingWindow);
            }

            // This runs last because it may call Fire immediately, and Fire needs Character and
            // the timing window to be set already.
            base.Start(elapsedTime);
        }

        protected override void Fire()
        {
            if (Character == null)
            {
                return;
            }

            // The node types handled here match those in GetParticipant, and any other type does
            // nothing.
            switch (Node.TypeName)
            {
                case CName.SetAttitude:
                    // SetAttitude passes false as the second argument and SetCharacterAttitude
                    // passes true; both read the same Attitude parameter.
                    var attitude = Node.GetParameter(CName.Attitude).AsEnumValue<ConversationAnimationsHandler.Attitude>();
                    Character.SetAttitude(attitude, false);
                    break;

                case CName.SetEmotion:
                    var emotion = Node.GetParameter(CName.Emotion).AsEnumValue<ConversationAnimationsHandler.Emotion>();
                    Character.SetEmotion(emotion);
                    break;

                case CName.TriggerGesture:
                    var gesture = Node.GetParameter(CName.Gesture).AsEnumValue<ConversationAnimationsHandler.Gesture>();
                    Character.SetGesture(gesture);
                    break;

                case CName.TriggerExpression:
                    var expression = Node.GetParameter(CName.Expression).AsEnumValue<ConversationAnimationsHandler.Expression>();
                    Character.SetExpression(expression);
                    break;

                case CName.FaceCharacter:
                    // The face target is another participant, looked up by bind name in the same
                    // way as the actor.
                    var charNameTarget = Node.GetParameter(CName.FaceTarget).EnumStringValue;
                    var target = ConversationBindNames.Instance.GetParticipantFromBindName(charNameTarget);
                    Character.FaceCharacter(target);
                    break;

                case CName.FaceDirection:
                    // Rotation is read as an integer and passed on unchanged.
                    var direction = Node.GetParameter(CName.Rotation).IntegerValue;
                    Character.FaceDirection(direction);
                    break;

                case CName.SetCharacterAttitude:
                    var charAttitude = Node.GetParameter(CName.Attitude).AsEnumValue<ConversationAnimationsHandler.Attitude>();
                    Character.SetAttitude(charAttitude, true);
                    break;
            }
        }

        private ConversationParticipant GetParticipant()
        {
            ConversationParticipant character = null;

            // Node types that are not listed here leave the result null.
            switch (Node.TypeName)
            {
                case CName.SetAttitude:
                    character = GetParticipantFromActorParameter();
                    break;

                case CName.SetEmotion:
                    character = GetParticipantFromActorParameter();
                    break;

                case CName.TriggerGesture:
                    character = GetParticipantFromActorParameter();
                    break;

                case CName.TriggerExpression:
                    character = GetParticipantFromActorParameter();
                    break;
                
                case CName.FaceCharacter:
                    character = ConversationBindNames.Instance.GetParticipantFromBindName(Node.GetParameter(CName.Character).EnumStringValue);
                    break;

                case CName.FaceDirection:
                    character = ConversationBindNames.Instance.GetParticipantFromBindName(Node.GetParameter(CName.Character).EnumStringValue);
                    break;

                case CName.SetCharacterAttitude:
                    character = ConversationBindNames.Instance.GetParticipantFromBindName(Node.GetParameter(CName.Character).EnumStringValue);
                    break;
            }

            return character;
        }

        private ConversationParticipant GetParticipantFromActorParameter()
        {
            // Expects Parent to be the enclosing CNodeLogicSpeech. The Actor value Listener or
            // Speaker selects which of its participants acts, and any other value gives null.
            var logicSpeech = (Parent as CNodeLogicSpeech);
            var characterBind = Node.GetParameter(CName.Actor).EnumValue;

            switch (characterBind)
            {
                case CName.Listener:
                    return logicSpeech.ListenerParticipant;

                case CName.Speaker:
                    return logicSpeech.SpeakerParticipant;

                default:
                    return null;
            }
        }

        /// <summary>
        /// SetAttitude passes Delay and one second to AddUnavailableWindow, then ends an
        /// unavailable window at Delay for a neutral attitude or begins one for any other attitude.
        /// TriggerGesture passes Delay and two seconds. Every other type leaves the window
        /// untouched.
        /// </summary>
        private void UpdateRandomActTimingWindow(TimingWindow timingWindow)
        {
            switch (Node.TypeName)
            {
                case CName.SetAttitude:
                    var actTime = Delay;
                    const float transitionTime = 1f;
                    timingWindow.AddUnavailableWindow(actTime, transitionTime);

                    var attitude = Node.GetParameter(CName.Attitude).AsEnumValue<ConversationAnimationsHandler.Attitude>();
                    if (ConversationParticipant.IsNeutral(attitude))
                    {
                        timingWindow.EndUnavailableWindow(actTime);
                    }
                    else
                    {
                        timingWindow.BeginUnavailableWindow(actTime);
                    }
                    break;

                case CName.TriggerGesture:
                    timingWindow.AddUnavailableWindow(Delay, 2f);
                    break;

                default:
                    break;
            }
        }
    }
}
