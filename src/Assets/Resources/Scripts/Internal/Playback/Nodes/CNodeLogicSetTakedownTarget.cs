/*
 * Gives the participant named by the Character parameter to the conversation handler as its
 * target. Any exception during the lookup or the hand-off is caught and logged, so the node still
 * finishes.
 */
using System;
using UnityEngine;

namespace Assets.Resources.Scripts.Internal.Playback.Nodes
{
    [CNodeLogicBinding(NodeType = CName.SetTakedownTarget)]
    public class CNodeLogicSetTakedownTarget : CNodeLogic
    {
        public override void Start(float elapsedTime)
        {
            try
            {
                var charName = Node.GetParameter(CName.Character).EnumStringValue;
                var participant = ConversationBindNames.Instance.GetParticipantFromBindName(charName);
                ConversationHandler.instance.SetTargetParticipant(participant);
            }
            catch (Exception ex)
            {
                Debug.LogError("ROBIN!!!! The mission script threw an exception!!!! DAMN YOU!!!!");
                Debug.LogError(ex);
            }
        }
    }
}
