/*
 * Marks a child for RandomObjectSpawner and holds its percent weight, which Init reads when it
 * scans children.
 */
using UnityEngine;

public class SpawningPropability : MonoBehaviour
{
	[HideInInspector]
	public float possibility;
}
