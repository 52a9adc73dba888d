/*
 * Controls a participant's head tracking; one class is bound to all four node types. After Delay,
 * Fire resolves the Character bind name. It then pauses or resumes tracking, starts a point
 * override at the X, Y and Z parameters, or ends the override.
 */
namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    using UnityEngine;

    [CNodeLogicBinding(NodeType = CName.EnableHeadTracking)]
    [CNodeLogicBinding(NodeType = CName.BeginOverrideHeadtracking)]
    [CNodeLogicBinding(NodeType = CName.EndOverrideHeadtracking)]
    [CNodeLogicBinding(NodeType = CName.DisableHeadTracking)]
    public class CNodeLogicHeadtracking : CNodeLogicTimerGeneric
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
            var charNameTarget = Node.GetParameter(CName.Character).EnumStringValue;
            var ar = ConversationBindNames.Instance.GetParticipantFromBindName(charNameTarget);
            // An unknown name is only logged, and the node still completes, because readiness is
            // set before Fire runs.
            if (ar == null)
            {
                Debug.LogError("Could not find participant with name " + charNameTarget);
                return;
            }

            switch (this.Node.TypeName)
            {
                case CName.DisableHeadTracking:
                    ar.ConversationHeadTracking.PauseHeadTracking();
                    break;

                case CName.EnableHeadTracking:
                    ar.ConversationHeadTracking.ResumeHeadTracking();
                    break;

                case CName.BeginOverrideHeadtracking:
                    // The three float parameters form the override point exactly as given.
                    var xform = new Vector3(
                        Node.GetParameter(CName.X).FloatValue,
                        Node.GetParameter(CName.Y).FloatValue,
                        Node.GetParameter(CName.Z).FloatValue);
                    ar.ConversationHeadTracking.SetPointOverride(xform);
                    break;

                case CName.EndOverrideHeadtracking:
                    ar.ConversationHeadTracking.EndPointOverride();
                    break;
            }
        }
    }
}
