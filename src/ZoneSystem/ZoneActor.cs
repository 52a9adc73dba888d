/*
 * Tracks which zones of type T a MonoBehaviour occupies, driven by trigger enter and exit. Enters
 * and exits are counted per zone, so a zone made of several colliders is added on the first enter
 * and removed only when the count returns to zero. Every assignment to Zones makes LatestZone the
 * last entry and raises ZonesChangedEvent. LatestZoneChangedEvent fires only when the latest zone
 * actually changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ZoneSystem
{
	public abstract class ZoneActor<T> : MonoBehaviour
		where T : MonoBehaviour
	{
		public delegate void LatestZoneChangedHandler(object sender);
		public event LatestZoneChangedHandler LatestZoneChangedEvent;

		public delegate void ZonesChangedHandler(object sender);
		public event ZonesChangedHandler ZonesChangedEvent;

		private T					_latestZone;
		public T					LatestZone 	{ 
											get {
												return _latestZone;
											} 
											private set {
												// Setting the same zone again raises no event.
												if (_latestZone == value) {
													return;
												}

												_latestZone = value;

												if (LatestZoneChangedEvent != null) {
													LatestZoneChangedEvent(this);
												}
											}
										} 
										
		[SerializeField]
		private T[]					_zones	  		= new T[]{};
		public T[] 					Zones		{ 
											get { return _zones; }
											protected set {
												_zones = value;
												// AddZone appends to the array, so the last entry is
												// the most recently entered zone that is still
												// occupied.
												LatestZone = _zones.LastOrDefault ();

												if (ZonesChangedEvent != null) {
													ZonesChangedEvent(this);
												}
											}
										} 										

		private readonly Dictionary<int, int> _activations = new Dictionary<int, int> ();
		private readonly HashSet<int> _objects = new HashSet<int> ();

		protected ZoneActor<T> AddZone(T zone)
		{
			if (zone == null) {
				return this;
			}

			if (!_zones.Contains (zone)) {
				Zones = _zones.Concat(new T[] { zone }).ToArray();
			}
			return this;
		}

		protected ZoneActor<T> RemoveZone(T zone)
		{
			if (zone == null) {
				return this;
			}

			Zones = _zones.Where(z => z != zone).ToArray ();
			return this;
		}

		protected virtual void OnTriggerEnter(Collider collider) 
		{
			int instanceId = collider.GetInstanceID ();

			// A repeated enter from the same collider is ignored until its exit clears the id.
			if (_objects.Contains(instanceId)) {
				return;
			}
			_objects.Add (instanceId);

			var zone = GetZoneFromCollider (collider);

			if (zone != null) {
				EnteredZone (zone);
			}
		}

		protected virtual void OnTriggerExit(Collider collider) 
		{
			int instanceId = collider.GetInstanceID ();

			_objects.Remove (instanceId);

			var zone = GetZoneFromCollider (collider);

			if (zone != null) {
				ExitedZone (zone);
			}
		}

		private T GetZoneFromCollider(Collider collider) {
			// A zone component on the collider itself wins over one referenced through a
			// ZoneActivator.
			var zone = collider.GetComponent<T> ();
			
			if (zone == null) {
				var activator = collider.GetComponent<ZoneActivator<T>> ();
				
				if (activator != null) {
					zone = activator.Zone;
				}
			}
			
			return zone;
		}

		private void EnteredZone(T zone)
		{
			int instanceId = zone.GetInstanceID ();

			if (!_activations.ContainsKey (instanceId)) {
				_activations [instanceId] = 0;
			}

			// Example with colliders A and B of zone Z: entering A makes the count 1 and adds Z,
			// and entering B makes it 2. Exiting A leaves 1, so Z stays; exiting B brings it to 0
			// and removes Z.
			if (_activations [instanceId] == 0) {
				_activations [instanceId]++;
				AddZone (zone);
			} else {
				_activations [zone.GetInstanceID ()]++;
			}
		}

		private void ExitedZone(T zone)
		{
			int instanceId = zone.GetInstanceID ();

			// An exit with no earlier enter records 0, and RemoveZone then leaves the array's
			// contents unchanged.
			if (!_activations.ContainsKey (instanceId)) {
				_activations [instanceId] = 0;
			} else {
				_activations [instanceId]--;

				// The count is clamped so that it never goes below zero.
				if (_activations [instanceId] < 0) {
					_activations [instanceId] = 0;
				}
			}

			if (_activations[instanceId] == 0) {
				RemoveZone(zone);
			}
		}

		public void AutoAssignZone()
		{
			// Writes the field directly, so LatestZone, ZonesChangedEvent and the activation
			// counts are not updated.
			_zones = ZoneHelper.GetZonesInRadius<T> (transform.position, 1f).ToArray ();
		}
	}
}
