/*
 * Draws green gizmo lines along NavMesh paths from each waypoint to every one of its connections
 * while showPaths is set. Each gizmo pass finds all objects tagged "Waypoint", rebuilds the cached
 * paths when none exist yet, when the waypoint count has changed, or when a waypoint has set
 * requireUpdate, and then draws the cached paths.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointPathVisualizer : MonoBehaviour
{
    private List<NavMeshPath> paths;
    private Waypoint[] waypoints;
    /// <summary>
    /// The waypoint count from the last pass; it is compared with the current count to detect added
    /// or removed waypoints.
    /// </summary>
    private int prevNWaypoints;

    public bool showPaths;

    void OnDrawGizmos()
    {
        VisualizePaths();
    }

    private void VisualizePaths()
    {
        if (!showPaths)
            return;

        GetWaypoints();

        if (paths == null || RequireUpdatePaths())
            GeneratePaths();

        DrawPaths();

        // Recorded after drawing so the next pass compares against this pass's count.
        prevNWaypoints = waypoints.Length;
    }

    private void GetWaypoints()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Waypoint");

        waypoints = new Waypoint[objs.Length];

        for (int i = 0; i < waypoints.Length; i++)
            waypoints[i] = objs[i].GetComponentInChildren<Waypoint>();
    }

    private bool RequireUpdatePaths()
    {
        if (waypoints.Length != prevNWaypoints)
        {
            Debug.Log("new number of waypoints");
            return true;
        }

        for (int i = 0; i < waypoints.Length; i++)
        {
            // Returns at the first flagged waypoint and clears only that flag; waypoints after it
            // keep their flags until a later pass.
            if (waypoints[i].requireUpdate)
            {
                waypoints[i].requireUpdate = false;
                return true;
            }

            waypoints[i].requireUpdate = false;
        }

        return false;
    }

    private void GeneratePaths()
    {
        paths = new List<NavMeshPath>();

        for (int i = 0; i < waypoints.Length; i++)
        {
            for (int j = 0; j < waypoints[i].connectedWaypointsOrder.Length; j++)
            {
                NavMeshPath path = new NavMeshPath();

                // Paths use the locomotion controller's nav layer mask; a null endpoint or a
                // failed calculation only logs a warning, so that connection gets no line.
                if (waypoints[i] != null && waypoints[i].connectedWaypointsOrder[j] != null && NavMesh.CalculatePath(waypoints[i].transform.position, waypoints[i].connectedWaypointsOrder[j].transform.position, AILocomotionController.navLayerMask, path))
                {
                    paths.Add(path);
                }
                else
                {
                    Debug.LogWarning("Couldn't generate path between waypoints. ");
                }
            }
        }
    }

    private void DrawPaths()
    {
        if (paths != null)
        {
            for (int i = 0; i < paths.Count; i++)
            {
                if (paths[i] != null)
                {
                    // A path with n corners yields n minus 1 segments; an empty path draws
                    // nothing.
                    for (int j = 0; j < paths[i].corners.Length - 1; j++)
                    {
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(paths[i].corners[j], paths[i].corners[j + 1]);
                    }
                }
            }
        }
    }
}
