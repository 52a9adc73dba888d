/*
 * Draws one LineRenderer path through the marker objects of every group, and draws green editor
 * gizmos between markers. Positions are read once in Start, so markers moved later do not move the
 * line.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class MapLines : MonoBehaviour
{
    [SerializeField]
    public LineGroup[] lineGroups;

    void Start()
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();

        
        int lineCount = 0;
        foreach (LineGroup group in lineGroups) {
            foreach (GameObject marker in group.lineMarkers) {
                ++lineCount;
            }
        }
        
        // The first pass counts every marker in every group, and the second pass writes them in
        // the same order. Groups are chained into a single line, so each group's last marker joins
        // the next group's first.
        lineRenderer.SetVertexCount(lineCount);
        
        
        int markerIndex = 0;
        foreach (LineGroup group in lineGroups) {
            foreach (GameObject marker in group.lineMarkers) {
                lineRenderer.SetPosition(markerIndex, marker.transform.position);
                ++markerIndex;
            }
        }
    }
    
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        
        foreach (LineGroup group in lineGroups) {
            // Unlike the runtime line, the gizmos are drawn per group, with no segment between
            // groups.
            if (group.lineMarkers.Length > 1) {
                for (int i = 1; i < group.lineMarkers.Length; i++) {
                    Gizmos.DrawLine(group.lineMarkers[i - 1].transform.position, group.lineMarkers[i].transform.position);
                }
            }
        }
    }
}

[System.Serializable]
public class LineGroup
{
    public GameObject[] lineMarkers;
}
