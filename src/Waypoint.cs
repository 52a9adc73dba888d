/*
 * Edit-time waypoint node: it links to other waypoint objects through an ordered array, can split
 * among them through indexed probability entries, and carries an id unique within its helperName
 * group. The checking methods validate links and splits, record the last problem found, and
 * UpdateName folds that problem into the object's name, so checks should run before renaming.
 * Deleting a node first unlinks it from every Waypoint-tagged object, keeping split indices
 * aligned. Static lookups find nodes by their object name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class Waypoint : MonoBehaviour
{
    public static bool HideWaypointGizmos = false;

    /// <summary>
    /// Unique only among waypoints sharing the same helperName; values below 1 are reassigned
    /// outside play mode.
    /// </summary>
    public int id;

    public string helperName;

    public float waitSeconds = 0;
    public bool useRotation;

    /// <summary>
    /// Each entry's index points into connectedWaypointsOrder, so reordering or removing links must
    /// adjust or clear these entries.
    /// </summary>
    public List<ProbablityWaypoint> probabilitySplits;

    public Act act;
    /// <summary>
    /// The checks set this, but nothing shown clears it, and errorMessage keeps only the last
    /// problem found.
    /// </summary>
    private bool errorFound;
    private string errorMessage;
    
    [HideInInspector]
    public bool requireUpdate;

    private Vector3 prevPosition;
    private int prevNConWaypoints;

    public bool wait
    {
        get
        {
            // True for a timed stop or for a node with no outgoing links.
            return waitSeconds > 0 || connectedWaypointsOrder.Length == 0;
        }
    }

    private void Awake()
    {
        // Does work only outside play mode; a new component's default id of 0 gets the lowest free
        // id in its group.
        if (Application.isPlaying)
        {
            return;
        }

        if (id < 1)
        {
            FixID();
        }
    }

    public void Create(string groupName)
    {
        helperName = groupName;
        // helperName must be set first, since the free-id search filters on it.
        id = GetLowestUnusedIDInGroup();
    }

    public bool hideNameIcon;

    public GameObject[] connectedWaypointsOrder;

    public void ProbabilitySplitErrorChecking()
    {
        List<int> indexUsageSoFar = new List<int>();

        // A single entry cannot describe a split.
        if (probabilitySplits.Count == 1)
        {
            errorFound = true;
            errorMessage = "One Split Entry";
        }

        for (int i = 0; i < probabilitySplits.Count; i++)
        {
            var probabilityWaypoint = probabilitySplits[i];
            // Clamps in place, so the stored value is corrected as a side effect of checking.
            probabilityWaypoint.percentage = Mathf.Clamp(probabilityWaypoint.percentage, 0, 100);

            // Duplicate indices are checked on their own; the chained checks below stop at the
            // first match for each entry.
            if (indexUsageSoFar.Contains(probabilityWaypoint.index))
            {
                errorFound = true;
                errorMessage = "I don't understand Morgans code, but apparently this is a problem. ";
            }
            else
            {
                indexUsageSoFar.Add(probabilityWaypoint.index);
            }

            // Testing i == 0 first also keeps the next branch from reading probabilitySplits[-1]
            // when the first entry is not an end choice.
            if (i == 0 && probabilityWaypoint.endChoice)
            {
                errorFound = true;
                errorMessage = "End choice error found";
            }
            else if (probabilityWaypoint.endChoice && probabilitySplits[i-1].endChoice)
            {
                errorFound = true;
                errorMessage = "Following end choices";
            }
            else if (i != 0 && probabilitySplits[i - 1].index != probabilityWaypoint.index - 1 && !probabilitySplits[i-1].endChoice)
            {
                // Indices must rise by one within a set; only an entry after an end choice may
                // jump. Example: 0, 1(end), 3, 4(end) passes with five links, but 0, 2 fails here.
                errorFound = true;
                errorMessage = "Probability index jump";
            }
            else if (connectedWaypointsOrder.Length < 2)
            {
                errorFound = true;
                errorMessage = "Too few waypoints for split";
            }
            else if (probabilityWaypoint.index < 0 ||
                probabilityWaypoint.index > connectedWaypointsOrder.Length - 1)
            {
                errorFound = true;
                errorMessage = "Incorrect index";
            }
            else if (i == probabilitySplits.Count - 1 && !probabilityWaypoint.endChoice)
            {
                // The last entry must close its set with an end choice.
                errorFound = true;
                errorMessage = "Missing end set";
            }
        }
    }

    public void NullRefErrorChecking()
    {
        // This local shadows the field, so the field is only ever set here, never cleared.
        bool errorFound = false;

        for (int i = 0; i < connectedWaypointsOrder.Length; i++)
        {
            GameObject go = connectedWaypointsOrder[i];
            if (go == null)
            {
                errorFound = true;
            }
            else if (go.GetComponent<Waypoint>() == null || go == gameObject)
            {
                // Null entries, objects without a Waypoint and links to itself all count as
                // corrupt.
                errorFound = true;
            }
        }
        if (!errorFound)
        {
            return;
        }
        this.errorFound = true;
        errorMessage = "Corrupt waypoints in list. ";
    }

    private int GetLowestUnusedIDInGroup()
    {
        Waypoint[] wps = FindObjectsOfType<Waypoint>();
        List<Waypoint> wpsFiltered = new List<Waypoint>();
        for (int i = 0; i < wps.Length; i++)
        {
            if (wps[i].helperName == helperName)
            {
                wpsFiltered.Add(wps[i]);
            }
        }

        // Tries candidates 1..Count. When the caller is in the list it is skipped, so at most
        // Count-1 others occupy them and one is always free. Example: others hold 1 and 3 in a
        // group of three, so 2 is returned.
        for (int i = 1; i < wpsFiltered.Count + 1; i++)
        {
            // Stays true when no other member holds i, meaning i is free.
            bool idUsed = true;
            for (int j = 0; j < wpsFiltered.Count; j++)
            {
                if (gameObject == wpsFiltered[j].gameObject)
                {
                    continue;
                }
                if (wpsFiltered[j].id == i)
                {
                    idUsed = false;
                    break;
                }
            }
            if (idUsed)
            {
                return i;
            }
        }
        // Reached only when the caller is not in the filtered list and every candidate is taken.
        return -1;
    }

    public void FixID()
    {
        id = GetLowestUnusedIDInGroup();
    }

    public void UpdateName()
    {
        string errorMessage = string.Empty;
        if (errorFound)
        {
            errorMessage = " !!!" + this.errorMessage + "!!!";
        }

        // Error text becomes part of the name, so GetWaypointGoByName will not match a flagged
        // node by its plain name.
        name = "WP " + helperName + " " + id + errorMessage;
        // Expects at least one child, which gets the same name.
        transform.GetChild(0).name = name;
    }

    public void ClearLinksAndSplits()
    {
        ClearSplits();
        connectedWaypointsOrder = new GameObject[0];
    }

    public void ClearSplits()
    {
        probabilitySplits.Clear();
    }

    public void DeleteWaypoint()
    {
        // Every Waypoint-tagged object must carry a Waypoint component, or the next call fails on
        // null.
        GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i].GetComponent<Waypoint>().RemoveWaypointFromLists(gameObject);
        }
        // Unlinking happens before destruction so no list keeps a reference to this object.
        DestroyImmediate(gameObject);
    }

    public void RemoveWaypointFromLists(GameObject waypoint)
    {
        // Splits are adjusted before the array shrinks because their indices refer to the old
        // positions. Example: links A, B, C with a split on C (index 2); removing A leaves index
        // 1, still pointing at C.
        for (int j = 0; j < probabilitySplits.Count; j++)
        {
            if (connectedWaypointsOrder[probabilitySplits[j].index] == waypoint)
            {
                probabilitySplits.RemoveAt(j);
                // Steps back so the entry shifted into position j is not skipped.
                j--;
            }
            else
            {
                var split = probabilitySplits[j];
                int removedBefore = 0;
                for (int k = 0; k < split.index; k++)
                {
                    if (connectedWaypointsOrder[k] == waypoint)
                    {
                        removedBefore++;
                    }
                }
                split.index -= removedBefore;
                probabilitySplits[j] = split;
            }
        }

        List<GameObject> temp = new List<GameObject>();

        for (int i = 0; i < connectedWaypointsOrder.Length; i++)
        {
            if (connectedWaypointsOrder[i] != waypoint)
            {
                temp.Add(connectedWaypointsOrder[i]);
            }
        }

        connectedWaypointsOrder = temp.ToArray();
    }

    public void SwitchConnectedWaypointPositions(int topIndex, int botIndex)
    {
        GameObject topWP = connectedWaypointsOrder[topIndex];
        connectedWaypointsOrder[topIndex] = connectedWaypointsOrder[botIndex];
        connectedWaypointsOrder[botIndex] = topWP;

        // Split indices are positional, so a swap invalidates all of them.
        ClearSplits();
    }

    public void AutoPlace()
    {
        RaycastHit rch;
        // Tries progressively higher start points; the first one whose ray hits anything sets the
        // position.
        if(!RaycastDownForClosestHit(transform.position, 100.0f, out rch) &&
           !RaycastDownForClosestHit(transform.position + Vector3.up * 1.0f, 10.0f, out rch) &&
           !RaycastDownForClosestHit(transform.position + Vector3.up * 2.0f, 10.0f, out rch) &&
           !RaycastDownForClosestHit(transform.position + Vector3.up * 5.0f, 10.0f, out rch) &&
           !RaycastDownForClosestHit(transform.position + Vector3.up * 10.0f, 100.0f, out rch) &&
           !RaycastDownForClosestHit(transform.position + Vector3.up * 100.0f, 100.0f, out rch))
        {
            Debug.LogError("Couldn't AutoPlace waypoint " + name);
            return;
        }
        transform.position = rch.point;
    }

    /// <summary>
    /// Chooses one hit among all colliders along the ray; returns false with a default hit when the
    /// ray hits nothing.
    /// </summary>
    private bool RaycastDownForClosestHit(Vector3 startPosition, float distance, out RaycastHit rch)
    {
        RaycastHit[] rchArr = Physics.RaycastAll(startPosition, Vector3.down, distance);
        float dist = 999999;
        int closestIndex = -1;
        for (int i = 0; i < rchArr.Length; i++)
        {
            if (Vector3.Distance(transform.position, rchArr[i].point) < dist)
            {
                dist = Vector3.Distance(startPosition, rchArr[i].point);
                closestIndex = i;
            }
        }
        if (closestIndex != -1)
        {
            rch = rchArr[closestIndex];
            return true;
        }
        rch = new RaycastHit();
        return false;
    }

    public static Waypoint GetWaypointByName(string waypointName)
    {
        var gameObject = GetWaypointGoByName(waypointName);
        if (gameObject != null)
        {
            return gameObject.GetComponent<Waypoint>();
        }
        Debug.LogError("Can't find waypoint by the name " + waypointName);
        return null;
    }

    public static GameObject GetWaypointGoByName(string waypointName)
    {
        var waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
        // Exact match on the object name; returns null when no tagged object matches.
        return waypoints.Where(x => x.name == waypointName).FirstOrDefault();
    }
}
