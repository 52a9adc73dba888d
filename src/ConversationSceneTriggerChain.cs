/*
 * Makes a group of scene triggers play their conversations strictly in array order, and optionally
 * once per player entry across the whole group. StartLevel gathers each trigger's Conversation and
 * attaches run conditions to it, so it must be called after the triggers' own StartLevel, when
 * ConversationObject is no longer null. With triggers A, B and C, B can only run after A has
 * played, and C after both A and B. FixedUpdate maintains the _retriggerable flags that the
 * per-entry condition reads.
 */
using System.Linq;
using UnityEngine;

public class ConversationSceneTriggerChain : MonoBehaviour
{
    [SerializeField]
    private ConversationSceneTrigger[] _sceneTriggers;
    [SerializeField]
    private bool _triggerOncePerEnter = true;
    
    /// <summary>
    /// Same order as _sceneTriggers, so both arrays share indices with _retriggerable.
    /// </summary>
    private Conversation[] _conversationOrder;
    private bool[] _retriggerable;

    private void Awake()
    {
        if (GameInfo.isClient)
        {
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (_conversationOrder == null)
            return;

        if (!_triggerOncePerEnter)
            return;

        // Only the first playing trigger in array order is treated as the playing one.
        var indexPlaying = IndexOfPlayingConversation();
        if (indexPlaying >= 0)
        {
            for (int i = 0; i < _sceneTriggers.Length; ++i)
            {
                // The first trigger with an active conversation should not be retriggered
                if (i == indexPlaying)
                {
                    // While it plays, every other trigger is marked retriggerable only if the
                    // player is outside it at that moment.
                    _retriggerable[i] = false;
                }
                else
                {
                    // and others only after the player's exited
                    var trigger = _sceneTriggers[i];
                    _retriggerable[i] = !trigger.IsPlayerInsideTrigger;
                }
            }
        }
        else
        {
            // While nothing plays, a blocked trigger is freed once the player is outside it; flags
            // already true are left alone.
            for (int i = 0; i < _sceneTriggers.Length; ++i)
            {
                if (_retriggerable[i])
                    continue;
                
                var trigger = _sceneTriggers[i];

                if (!trigger.IsPlayerInsideTrigger)
                {
                    _retriggerable[i] = true;
                }
            }
        }
    }

    public void StartLevel()
    {
        _conversationOrder = _sceneTriggers.Select((sct) => sct.ConversationObject).ToArray();
        _retriggerable = _sceneTriggers.Select((sct) => true).ToArray();
        foreach (var conversation in _conversationOrder)
        {
            conversation.AddCondition(new Conversation.ConversationCondition(ExcecutionOrderCondition));
            if (_triggerOncePerEnter)
                conversation.AddCondition(new Conversation.ConversationCondition(CommonOnlyOncePerEnterCondition));
        }
    }

    private int IndexOfPlayingConversation()
    {
        int i = 0;
        foreach (var trigger in _sceneTriggers)
        {
            if (trigger.IsConversationPlaying)
                return i;

            i++;
        }
        return -1;
    }

    /// <summary>
    /// Walks the order up to the given conversation and fails if any earlier one has not played; a
    /// conversation missing from the chain is never allowed.
    /// </summary>
    private bool ExcecutionOrderCondition(Conversation conversation)
    {
        foreach (var c in _conversationOrder)
        {
            if (c != conversation)
            {
                if (!c.HasPlayed)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the conversation by matching each trigger's ConversationObject; one that is not part
    /// of the chain is refused.
    /// </summary>
    private bool CommonOnlyOncePerEnterCondition(Conversation conversation)
    {
        int i = 0;
        
        foreach (var sceneTrigger in _sceneTriggers)
        {
            if (sceneTrigger.ConversationObject == conversation)
            {
                // The playing one stays runnable: CanRun is checked on every frame of its playback.
                return _retriggerable[i] || sceneTrigger.IsConversationPlaying;
            }
            i++;
        }

        return false;
    }
}
