/*
 * Exposes the local player marker and every object in its hierarchy.
 */
using UnityEngine;

public class GetTacticalMapReferences : MonoBehaviour {
	
	// the local player marker gameobject
	public GameObject marker;

	private GameObject[] _allMarkers;

	/// <summary>
	/// Computed on first read and cached, so later marker changes are not picked up; yields an
	/// empty array when no marker is set.
	/// </summary>
	public GameObject[] AllMarkers {
		get {
			if(_allMarkers == null)
			{
				if(marker)
				{
					_allMarkers = MiscUtils.GetAllInHierarchy(marker, true);
				} else {
					_allMarkers = new GameObject[0];
				}
			}
			return _allMarkers;
		}
	}
}
