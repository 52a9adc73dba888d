/*
 * Zone activator specialised for FloorZone, letting a collider stand in for one.
 */
using UnityEngine;

public class FloorZoneActivator : ZoneSystem.ZoneActivator<FloorZone> {
}
