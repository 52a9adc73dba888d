/*
 * Holds an array of floor numbers as component data.
 */
using UnityEngine;

public class FloorInfo : MonoBehaviour {
	
	public int[] floorList;
}
