/*
 * Holds a serialized list of FloorGroup entries for this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorGroups : MonoBehaviour {
		
	public List<FloorGroup> floorGroupList = new List<FloorGroup>();
}
