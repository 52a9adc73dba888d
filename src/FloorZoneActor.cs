/*
 * Tracks which floor an object is on from the FloorZones it occupies. In Awake it caches the
 * FloorManager and collects marker objects when none are serialized. In Start it registers with
 * the manager, and it deregisters in OnDestroy. Objects with neither a Rigidbody nor an enabled
 * CharacterController are given the zone found at their position. Floor keeps the last known floor
 * after the latest zone is gone. Floors is a cached set of distinct floors that is cleared
 * whenever Zones changes.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using ZoneSystem;

public class FloorZoneActor : ZoneActor<FloorZone> 
{
	private FloorManager			_floorManager;
	public int						Floor { get {
											// Without a latest zone the last seen floor is
											// returned, which is -1 if no zone was ever set.
											if (LatestZone == null) {
												return _lastFloor;
											}
											_lastFloor = LatestZone.Floor;
											return _lastFloor;
										} }
	
	private int _lastFloor = -1;
												
	private int[]					_floors;
	public int[]					Floors { get { 
										if (_floors == null) {
											var floorSet = new HashSet<int> ();
											
											foreach (var zone in Zones) {
												// Unity's null check skips destroyed zones as well
												// as empty entries.
												if (!zone) {
													continue;
												}
											
												if (floorSet.Contains (zone.Floor)) {
													continue;
												}
												
												floorSet.Add (zone.Floor);
											}
											
											_floors = floorSet.ToArray ();
										}
										return _floors;
										} }

	[SerializeField]
	private GameObject[]			_markerObjects;

	public GameObject[]				MarkerObjects	{ 
										get { return _markerObjects; } 
									}
	

	void Awake()
	{
		_floorManager = FloorManager.Instance;
		ZonesChangedEvent += OnZonesChanged;

		// Markers assigned in the inspector take precedence over automatic collection.
		if (_markerObjects != null && _markerObjects.Length > 0) {
			return;
		}

		var _markerList = new List<GameObject> ();

		var missionElements = GetComponent<MissionCtrlElements> ();

		// When MissionCtrlElements is present, only its animation panel hierarchy is used and the
		// tactical and interactable sources are skipped.
		if (missionElements) {
			_markerList.AddRange (
				MiscUtils.GetAllInHierarchy (
					missionElements.nguiAnimationPanel, true ));
		}
		else {
			var tacticals = GetComponent<GetTacticalMapReferences> ();
			tacticals = tacticals ?? GetComponentInChildren<GetTacticalMapReferences> ();

			if (tacticals != null) {
				_markerList.AddRange (
					tacticals.AllMarkers);
			}

			var interactable = GetComponent<InteractableObject> ();
			interactable = interactable ?? GetComponentInChildren<InteractableObject> ();

			if (interactable != null) {
				_markerList.AddRange (
					interactable.AllMarkers);
			}
		}

		_markerObjects = _markerList.ToArray<GameObject> ();
	}

	void Start()
	{
		if (_floorManager) {
			_floorManager.RegisterActor (this);
		}

		// Objects without a Rigidbody or an enabled CharacterController take their zone from a
		// position lookup instead of trigger callbacks.
		if ((GetComponent<Rigidbody>() == null && GetComponent<CharacterController>() == null) ||
                (GetComponent<CharacterController>() != null && !GetComponent<CharacterController>().enabled)) {
			AssignClosestZone ();
		} else {
			// Goes through the Zones setter, so LatestZone is updated and ZonesChangedEvent fires
			// after null entries are removed.
			Zones = Zones.Where (z => z != null).ToArray ();
		}
	}
	
	public void AssignClosestZone () {
		// If no zone lies within 0.5 units, the array holds a single null, so LatestZone becomes
		// null and Floor keeps its previous value.
		Zones = new FloorZone[] {
			ZoneHelper.GetZonesInRadius<FloorZone> (transform.position, 0.5f)
				.FirstOrDefault (z => z != null)
		};
	}

	void OnDestroy()
	{
		if (_floorManager) {
			_floorManager.DeregisterActor (this);
		}
	}

	void OnZonesChanged(object sender)
	{
		// Forces Floors to be rebuilt on its next read.
		_floors = null;
	}
	
	public void SetMarkersLayer(int layer) {
		foreach (var markerObject in MarkerObjects) {
			markerObject.layer = layer;
		}
	}
}
