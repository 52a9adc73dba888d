/*
 * Marks AI exit points in the scene view and finds the tagged despawner closest to a point by
 * navmesh path length. The gizmo cube is raised half a unit so that it sits on the object's pivot
 * instead of straddling it. The lookup returns null when no tagged object gives a usable length.
 */
using UnityEngine;

public class AIDespawner : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.5f);
        Gizmos.DrawCube(this.transform.position + (Vector3.up * 0.5f), Vector3.one);
    }

    public static AIDespawner GetNearestDespawner(Vector3 point)
    {
        GameObject[] despawners = GameObject.FindGameObjectsWithTag("AIDespawner");
        GameObject nearestDespawner = null;
        float nearestDistance = System.Single.MaxValue;
        foreach (GameObject despawner in despawners)
        {
            // Use navmesh path length, not naive distance
            float dist = MiscUtils.PathLength(point, despawner.transform.position, AILocomotionController.navLayerMask);
            // A negative length is skipped, and so is any length that is not strictly shorter, so
            // on a tie the despawner found first is kept.
            if (dist < 0.0f || dist >= nearestDistance) continue;
            nearestDespawner = despawner;
            nearestDistance = dist;
        }

        return nearestDespawner != null ? nearestDespawner.GetComponent<AIDespawner>() : null;
    }
}
