/*
 * Moves an AI through a graph of Waypoint components. Init targets the initial waypoint, unless a
 * save is loading, and creates the per-waypoint iterator table that NextWaypoint needs, so Init
 * must run before NextWaypoint. NextWaypoint walks each waypoint's connectedWaypointsOrder in
 * cyclic order, or picks at random, weighted by percentage, within a run of probability splits.
 * StartWait and Update handle timed pauses, and Update also eases the transform onto a nearby
 * target while the animation controller is in its act state. SaveData and LoadData persist the
 * timer, the waiting flag and the target's name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Globalization;
using EnumOptimization.Generics;

public class WaypointController : MonoBehaviour 
{
    /// <summary>
    /// Key names for the saved fields; Enum&lt;&gt;.ToString turns each member name into its string
    /// key.
    /// </summary>
    private enum SavedAIWaypointsData
    {
        wpTimer,
        wpWaiting,
        waypoint,
    }
    AIAnimationController animationController;
    void Awake()
    {
        animationController = GetComponent<AIAnimationController>();
    }

    [HideInInspector] public Waypoint initialWaypoint;
    public Waypoint targetWaypoint;
    [HideInInspector] public float timer;
    [HideInInspector] public bool waiting;

    // waypoint iterators
    private Dictionary<Waypoint, int> waypointIterators;

    public void Init()
    {
        if (!MissionFlowManager.IsLoadingFromSave)
        {
            TargetInitialWaypoint();
        }

        waypointIterators = new Dictionary<Waypoint, int>();
    }

    void Update()
    {
        // In multiplayer, the MC role skips all movement easing and wait timing.
        if (GameInfo.IsMulti() && GameInfo.gameRole == GameRole.MC)
        {
            return;
        }

        // Easing runs only between 0.01 and 2 units from the target; at 60 fps the factor is about
        // 0.067, closing roughly 6.7% of the remaining gap each frame.
        if (animationController.InActState() && MiscUtils.WithinDistance(transform.position, targetWaypoint.transform.position, 2.0f) && !MiscUtils.WithinDistance(transform.position, targetWaypoint.transform.position, 0.01f))
        {
            transform.position = Vector3.Lerp(transform.position, targetWaypoint.transform.position, Time.deltaTime * 4.0f);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetWaypoint.transform.rotation, Time.deltaTime * 4.0f);
        }

        if (!waiting) return;

        timer -= Time.deltaTime;
        if (timer > 0.0f) return;
        // Waiting clears only once the timer has run out and the target has at least one
        // connection.
        if (targetWaypoint.connectedWaypointsOrder.Length == 0) return;
        waiting = false;
    }

    public bool HasNextWaypoint() { return targetWaypoint != null; }

    public bool TargetInitialWaypoint()
    {
        if (initialWaypoint == null) return false;
        targetWaypoint = initialWaypoint.GetComponent<Waypoint>();
        return true;
    }

    /// <summary>
    /// If the new waypoint is null, the old target stays but the behaviour is still interrupted.
    /// </summary>
    public void SetNewPatrolPath(Waypoint newInitialWaypoint)
    {
        initialWaypoint = newInitialWaypoint;
        TargetInitialWaypoint();
        GetComponent<BehaviourController>().ManualInterrupt();
    }

    public void StartWait()
    {
        if (!targetWaypoint.wait) return;
        waiting = true;
        timer = targetWaypoint.waitSeconds;
    }

    public void NextWaypoint()
    {
        // A dead-end waypoint clears the target, so HasNextWaypoint then returns false.
        if (targetWaypoint.connectedWaypointsOrder.Length == 0)
        {
            targetWaypoint = null;
            return;
        }


        if (!waypointIterators.ContainsKey(targetWaypoint))
            waypointIterators.Add(targetWaypoint, 0);

        int iterator = waypointIterators[targetWaypoint];
        ProbablityWaypoint probabilityWaypoint = targetWaypoint.probabilitySplits.Find(x => x.index == iterator);
        // this is a probability waypoint.
        int newIterator;
        // Example: with four connections and splits at index 1 (30%) and index 2 (70%, endChoice),
        // iterator 1 gathers both, a roll of 0.5 picks index 2 and the stored iterator becomes 3;
        // the next call takes index 3 plainly and wraps the stored iterator to 0.
        if (probabilityWaypoint != null)
        {
            var probSplits = GetProbablityWaypoints(iterator);
            newIterator = DetermineProbabilitySplit(probSplits);

            iterator = GetProbabilitySplitEndIndex(probSplits) + 1;
        }
        else
        {
            newIterator = iterator;
            iterator += 1;
        }

        if (iterator >= targetWaypoint.connectedWaypointsOrder.Length)
            iterator = 0;

        waypointIterators[targetWaypoint] = iterator;
        targetWaypoint = targetWaypoint.connectedWaypointsOrder[newIterator].GetComponent<Waypoint>();
    }

    /// <summary>
    /// Collects split entries from index onward until one marks endChoice, so it expects an entry
    /// for every index in that run.
    /// </summary>
    private ProbablityWaypoint[] GetProbablityWaypoints(int index)
    {
        List<ProbablityWaypoint> splits = new List<ProbablityWaypoint>();

        for (int i = index; i < targetWaypoint.connectedWaypointsOrder.Length; i++)
        {
            var waypointData = targetWaypoint.probabilitySplits.Find(x => x.index == i);

            splits.Add(waypointData);

            if (waypointData.endChoice) break;
        }

        return splits.ToArray();
    }

    /// <summary>
    /// Determine which waypoint to go to from the given probability splits.
    /// </summary>
    /// <param name="probSplits">List of probability data.</param>
    /// <returns>The index for the waypoint to go to next.</returns>
    private int DetermineProbabilitySplit(IList<ProbablityWaypoint> probSplits)
    {
        // Cumulative percentages are divided by 100 and compared with this roll, so the run's
        // percentages must add up to 100 or a high roll falls through to the exception.
        var random = UnityEngine.Random.Range(0.0f, 1.0f);
        float nextChance = 0;

        for (int i = 0; i < probSplits.Count; i++)
        {
            var probabilityWaypoint = probSplits[i];
            nextChance += probabilityWaypoint.percentage/100f;

            if (random <= nextChance)
                return probabilityWaypoint.index;
        }

        throw new Exception("Waypoint probability spilts corrupted");
    }

    /// <summary>
    /// Gets the index of the last waypoint in the list.
    /// </summary>
    /// <param name="probSplits">List of probability data.</param>
    /// <returns>The waypoint index of the last waypoint.</returns>
    private static int GetProbabilitySplitEndIndex(IList<ProbablityWaypoint> probSplits)
    {
        // Returns the first endChoice entry's index; it throws if the run reached the end of the
        // connections without one.
        for (int i = 0; i < probSplits.Count; i++)
        {
            var probabilityWaypoint = probSplits[i];
            if (probabilityWaypoint.endChoice)
                return probabilityWaypoint.index;
        }

        throw new Exception("Waypoint probability spilts corrupted");
    }
    
    public bool IsWaiting()
    {
        return waiting;
    }

    /// <summary>
    /// Only the timer, the waiting flag and the target name are written; iterator positions are not
    /// saved.
    /// </summary>
    public void SaveData(ref MissionSaveData dataObject)
    {
        StringBuilder saveData = SaveSerialization.GetNewSerializer();
        SaveSerialization.Append(ref saveData, Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.wpTimer), timer);
        SaveSerialization.Append(ref saveData, Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.wpWaiting), waiting);

        if (GetComponent<WaypointController>().targetWaypoint != null)
        {
            SaveSerialization.Append(ref saveData, Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.waypoint), targetWaypoint.gameObject.name);
        }
        else
        {
            // A missing target is stored as the literal "null", which LoadData turns back into the
            // initial waypoint.
            SaveSerialization.Append(ref saveData, Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.waypoint), "null");
        }

        SaveManager.instance.AppendToLastAI(ref dataObject, saveData.ToString());
    }

    public void LoadData(params object[] data)
    {
        SaveDictionary loadData = SaveSerialization.DecodeSaveData(data[0]);

        // Parsed with the invariant culture so the decimal separator reads the same under any
        // locale.
        timer = float.Parse(loadData[Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.wpTimer)], CultureInfo.InvariantCulture.NumberFormat);
        waiting = bool.Parse(loadData[Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.wpWaiting)]);

        string loadedWaypoint = loadData[Enum<SavedAIWaypointsData>.ToString(SavedAIWaypointsData.waypoint)];
        if (loadedWaypoint != "null")
        {
            // The target is resolved by GameObject name, so it relies on that name finding the
            // same waypoint again.
            targetWaypoint = Waypoint.GetWaypointByName(loadedWaypoint);
        }
        else
        {
            TargetInitialWaypoint();
        }
    }
}
