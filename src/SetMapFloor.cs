/*
 * Floor-assignment data for a map object, with manual setup flag and floor number hidden in the
 * Inspector. It exposes its marker objects through IFloorMarkerAssignable; its controlling
 * behaviour getter always returns null.
 */
using UnityEngine;

public class SetMapFloor : MonoBehaviour, IFloorMarkerAssignable {
	
	
	[HideInInspector]
	public bool manualSetupFloor;
	
	[HideInInspector]
	public int floorNumber;
	
	[SerializeField()]
	private GameObject markers;
	
	private GameObject[] _allMarkers;
	public GameObject[] AllMarkers {
		get {
			// The array is built once, on first read, from the markers hierarchy, or is empty if
			// markers is unset. Later changes to markers are not picked up.
			if(_allMarkers == null) {
				if (markers != null)
					_allMarkers = MiscUtils.GetAllInHierarchy(markers, true);
				else _allMarkers = new GameObject[0];
			}
			return _allMarkers;
		}
	}
	
	
	private MonoBehaviour _controllingBehaviour;
	public MonoBehaviour EO_ControllingBehaviour {
		get {
			return null;
		}
	}
}
