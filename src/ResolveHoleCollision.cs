using System;
using UnityEngine;

/// <summary>
/// Added to the avatar so it can go down a hole in the terrain: while the avatar is inside one of
/// the hole's entrance triggers, its collider ignores the terrain colliders.
/// </summary>
public class ResolveHoleCollision : MonoBehaviour
{
	public Collider[] entranceTriggers;
	public TerrainCollider[] terrainColliders;

	private Collider avatarCollider;

	/// <summary>
	/// Call after entranceTriggers and terrainColliders are set.
	/// </summary>
	public void Setup()
	{
		avatarCollider = collider;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Array.IndexOf(entranceTriggers, other) >= 0)
		{
			IgnoreTerrain(true);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (Array.IndexOf(entranceTriggers, other) >= 0)
		{
			IgnoreTerrain(false);
		}
	}

	private void IgnoreTerrain(bool ignore)
	{
		for (int i = 0; i < terrainColliders.Length; i++)
		{
			Physics.IgnoreCollision(avatarCollider, terrainColliders[i], ignore);
		}
	}
}
