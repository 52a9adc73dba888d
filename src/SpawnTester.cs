/*
 * Marks the spawn point with a translucent yellow editor cube; Spawn does nothing.
 */
using UnityEngine;

public class SpawnTester : Photon.MonoBehaviour
{
	public void Spawn()
	{
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
		Gizmos.DrawCube(base.transform.position + Vector3.up * 0.5f, Vector3.one);
	}
}
