/*
 * Zone component holding a serialized floor index and the zone groups it belongs to.
 */
using UnityEngine;

public class FloorZone : MonoBehaviour 
{
	[SerializeField]
	private int				_floor;
	public int				Floor { get { return _floor; } }

	[SerializeField]
	private FloorZoneGroup[] _groups;
	public FloorZoneGroup[]	Groups { get { return _groups; } }
}
