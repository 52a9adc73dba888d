/*
 * Holds the scene's floor setup in one place: floor names, zone groups, per-floor lists of static
 * members, objects excluded from floor handling, and a registry of floor-aware actors. Actors call
 * RegisterActor and DeregisterActor, and each call replaces the actor array and then raises the
 * matching event. FloorNames and StaticFloorMembers build defaults when their serialized arrays
 * are null, and StaticFloorMembers gets one list per floor name. FloorZoneBounds is the union of
 * the bounds of every BoxCollider under this object.
 */
using UnityEngine;
using System.Linq;

public class FloorManager : Singleton<FloorManager> 
{
	public delegate void FloorZoneActorAddedHandler(FloorZoneActor sender);
	public event FloorZoneActorAddedHandler FloorZoneActorAddedEvent;

	public delegate void FloorZoneActorRemovedHandler(FloorZoneActor sender);
	public event FloorZoneActorRemovedHandler FloorZoneActorRemovedEvent;
	 
	private FloorZoneActor[]		_actors	= new FloorZoneActor[0];
	public FloorZoneActor[]			Actors	{ get { return _actors; } }

	[SerializeField]
	private string[]				_floorNames;
	public string[]					FloorNames { 
										get { 
											// Only a null array gets the single default name; a
											// serialized empty array stays empty, which makes
											// FloorCount zero.
											if (_floorNames == null) {
												_floorNames = new string[]{ 
													"Default"
												};
											}

											return _floorNames;
										} 
									} 

	public string[]					FloorNamesInverted { 
										get { 
											// Returns a new reversed copy on every read, e.g.
											// {"A","B","C"} gives {"C","B","A"}.
											string[] temp = new string[FloorNames.Length];
											for (int i =  0; i < FloorNames.Length; i++) {
												temp[i] = FloorNames [FloorNames.Length - 1 - i];
											}
											return temp;
										} 
									} 

	[SerializeField]
	private FloorZoneGroup[]		_groups;
	public FloorZoneGroup[]			Groups { get { return _groups; } }

	[SerializeField]
	private FloorMemberList[]		_staticFloorMembers;
	public FloorMemberList[]		StaticFloorMembers { 
										get { 
											if (_staticFloorMembers == null) {
												int i = 0;
												// The captured counter goes up once per element as
												// ToArray enumerates, so each list's FloorNumber
												// equals its index: three names give lists numbered
												// 0, 1 and 2.
												_staticFloorMembers = FloorNames.Select(m => new FloorMemberList {
													FloorNumber = i++ 
												}).ToArray();
											}

											return _staticFloorMembers;
										} 
									} 

	[SerializeField]
	private GameObject[]			_excludedObjects = new GameObject[0];
	public GameObject[]				ExcludedObjects { get { return _excludedObjects; } }

	public int						FloorCount { get { 
										return FloorNames.Length;
									} }

	private bool					_floorZoneBoundsCalculated;
	private Bounds					_floorZoneBounds;
	public Bounds					FloorZoneBounds { get { 
										if (!_floorZoneBoundsCalculated) {
											// ugly emulation of encapsulte on empty bounds
											_floorZoneBounds = new Bounds ();

											// The query is lazy, so Any, First and the foreach
											// each run GetComponentsInChildren again.
											var bounds = GetComponentsInChildren<BoxCollider> ().Select (bc => bc.bounds);

											if (bounds.Any ()) {
												// Starting from the first collider's bounds keeps
												// the default zero-size box at the origin out of the
												// union; encapsulating the first bounds again
												// changes nothing.
												Bounds first = bounds.First ();
												_floorZoneBounds.center = first.center;
												_floorZoneBounds.size = first.size;

												foreach (Bounds bound in bounds) {
													_floorZoneBounds.Encapsulate (bound);
												}
											}
										}

										return _floorZoneBounds; 
									} 
								}

	void Awake()
	{
		// Any extra FloorManager destroys its own GameObject so that only the singleton instance
		// stays.
		if (Singleton<FloorManager>.Instance != this) {
			Destroy(gameObject);
			return;
		}
	}

	public void RegisterActor(FloorZoneActor actor)
	{
		// No duplicate check is made, so registering the same actor twice lists it twice.
		_actors = _actors.Concat(new FloorZoneActor[] { actor }).ToArray();

		if (FloorZoneActorAddedEvent != null) {
			FloorZoneActorAddedEvent ( actor );
		}
	}

	public void DeregisterActor(FloorZoneActor actor)
	{
		// Removes every occurrence of the actor. The removed event fires even if the actor was
		// never registered.
		_actors = _actors.Where(a => a != actor).ToArray();

		if (FloorZoneActorRemovedEvent != null) {
			FloorZoneActorRemovedEvent ( actor );
		}	
	}

	/// <summary>
	/// Compares against the serialized exclusion list by reference.
	/// </summary>
	public bool IsObjectExcluded(GameObject gameObject)
	{
		foreach (var excludedObject in _excludedObjects) {
			if (excludedObject == gameObject) {
				return true;
			}
		}

		return false;
	}
}
