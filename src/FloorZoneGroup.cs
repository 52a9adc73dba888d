/*
 * Component with no members, used as the element type of zone group arrays.
 */
using UnityEngine;

public class FloorZoneGroup : MonoBehaviour {
}
