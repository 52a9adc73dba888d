/*
 * Counts bugged circuit breakers for the bugs objective in both roles. The constructor collects
 * every BuggableCircuitBreakerIObject, adds a goal marker for each one not yet bugged and
 * subscribes to each. Each bug raises the count stored in the local story dictionary, removes that
 * circuit's marker and raises NewCircuitBugged. The finished event fires when the count reaches
 * TOTAL_BUG_COUNT. In multiplayer the MC role skips all of this setup.
 */
using System.Collections.Generic;
using Lean.Pool;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Tutorial_Both_Bugs : TutorialObjectiveLogic
{
    public const int TOTAL_BUG_COUNT = 4;
    public const string STORY_DICT_NAME = "Mexico_BugCircuitCount";

    public delegate void NewCircuitBuggedHandler(int buggedCount);

    private List<InteractableObject> buggableCircuits;

    private ObjectivesScript objectiveScript;

    private string objectiveId;

    public Tutorial_Both_Bugs(Objective.Owner owner, string objectiveId, ObjectivesScript objectiveScript) : base(owner, objectiveId)
    {
        // The early return leaves buggableCircuits null, which is why Dispose checks it before
        // unsubscribing.
        if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC) return;

        this.objectiveId = objectiveId;
        this.objectiveScript = objectiveScript;

        buggableCircuits = MiscUtils.GetInteractableObjectByType(typeof(BuggableCircuitBreakerIObject));
        for (int i = 0; i < buggableCircuits.Count; i++)
        {
            BuggableCircuitBreakerIObject buggableCircuit = (BuggableCircuitBreakerIObject)buggableCircuits[i];
            // The marker id is the loop index i. OnCircuitBugged later finds the same index by
            // GUID to remove that marker.
            if (!buggableCircuit.HasBeenBugged)
            {
                //Only add goal marker if it is not already bugged.
                objectiveScript.AddObjectiveMarker(i, objectiveId, ((Component)buggableCircuit).gameObject, MarkerHandler.ObjectiveType.Secondary);
            }
            buggableCircuit.CircuitBugged += OnCircuitBugged;
        }
    }

    public event NewCircuitBuggedHandler NewCircuitBugged;

    /// <summary>
    /// Read from the story dictionary, so bugs counted earlier and stored there are included.
    /// Returns 0 when the key is absent.
    /// </summary>
    public int BuggedCircuitsCount
    {
        get
        {
            if (!LocalStoryDictionary.instance.StoryDictionary.ContainsKey(STORY_DICT_NAME)) return 0;
            int result = LocalStoryDictionary.instance.GetVariable(STORY_DICT_NAME, int.Parse);
            return result;
        }
    }

    private void OnCircuitBugged(BuggableCircuitBreakerIObject sender)
    {
        // Example: a stored value of 2 becomes 3 and is written back. Only when 3 becomes 4 does
        // the finished event fire.
        int bugCount = BuggedCircuitsCount + 1;
        LocalStoryDictionary.instance.SetVariable(STORY_DICT_NAME, bugCount);

        for (int i = 0; i < buggableCircuits.Count; i++)
        {
            // Matched by save GUID against the list, so the removed marker index equals the
            // circuit's position in buggableCircuits.
            if (SaveManager.GetGuid(buggableCircuits[i]) == SaveManager.GetGuid(sender))
            {
                objectiveScript.RemoveGoalMarker(i);
                break;
            }
        }

        if (NewCircuitBugged != null)
        {
            NewCircuitBugged(BuggedCircuitsCount);
        }

        // Equality rather than >=, so the event fires only on the bug that makes the count exactly
        // 4.
        if (bugCount == TOTAL_BUG_COUNT)
        {
            FireFinishedEvent();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        if (buggableCircuits == null) return;
        for (int i = 0; i < buggableCircuits.Count; i++)
        {
            ((BuggableCircuitBreakerIObject)buggableCircuits[i]).CircuitBugged -= OnCircuitBugged;
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        AnnounceLogicStarted();
    }
}
