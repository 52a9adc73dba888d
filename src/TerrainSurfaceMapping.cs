/*
 * A ScriptableObject asset storing an ordered array of surface types.
 */
using UnityEngine;

public class TerrainSurfaceMapping : ScriptableObject
{
	[SerializeField]
	public ObjectProperties.SurfaceTypes[] Layers;
}
