/*
 * Empty component marked to run in edit mode, with no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SectorManager : MonoBehaviour {
	
}
