using UnityEngine;

/// <summary>
/// A map object whose markers FloorMember shows on its floor.
/// </summary>
public interface IFloorMarkerAssignable
{
	GameObject[] AllMarkers { get; }
}
