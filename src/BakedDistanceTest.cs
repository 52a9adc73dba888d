/*
 * Draws editor gizmos: a magenta half-unit cube and upward ray at this object, plus a cyan pair at
 * the sample object when one is assigned.
 */
using UnityEngine;

public class BakedDistanceTest : MonoBehaviour
{
	public GameObject sample;

	public NavMeshPath path;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawRay(base.transform.position, Vector3.up);
		Gizmos.DrawCube(base.transform.position, Vector3.one * 0.5f);
		if (this.sample != null)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawRay(this.sample.transform.position, Vector3.up);
			Gizmos.DrawCube(this.sample.transform.position, Vector3.one * 0.5f);
		}
	}
}
