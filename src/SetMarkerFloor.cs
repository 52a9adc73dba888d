using UnityEngine;

/// <summary>
/// Marks the floor object of a map marker.
/// </summary>
public class SetMarkerFloor : MonoBehaviour
{
}
