/*
 * Editor-running component with hidden floor list, bounds and floor-override flag.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GetSectorBounds : MonoBehaviour {

	[HideInInspector]
	public List<int> floor;
	[HideInInspector]
	public Bounds bounds;
	[HideInInspector]
	public bool overrideFloorSelector;
	
	
}
