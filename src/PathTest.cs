/*
 * Draws editor gizmos: a yellow cube here, a magenta cube at sample, and yellow lines along a
 * complete path supplied through SetPath.
 */
using UnityEngine;

public class PathTest : MonoBehaviour
{
	public NavMeshPath path;

	public GameObject sample;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(base.transform.position, Vector3.one * 1f);
		if (this.sample == null)
		{
			return;
		}
		Gizmos.color = Color.magenta;
		Gizmos.DrawCube(this.sample.transform.position, Vector3.one * 1f);
		if (this.path == null || this.path.status != NavMeshPathStatus.PathComplete)
		{
			return;
		}
		// The loop stops at Length - 1 because each segment joins corner i to corner i + 1, so a
		// single-corner path draws nothing.
		for (int i = 0; i < this.path.corners.Length - 1; i++)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(this.path.corners[i], this.path.corners[i + 1]);
		}
	}

	public void SetPath(NavMeshPath path)
	{
		this.path = path;
	}
}
