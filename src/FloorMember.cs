/*
 * Serializable link between a GameObject and a floor number, giving access to that object's
 * markers and to the floor's member list in FloorManager.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class FloorMember {
	public int				FloorNumber;
	public bool				WasAutoAssigned;
	public GameObject		GameObject;

	public GameObject[]		Markers { 
		get {
			// Unity's bool conversion is false for destroyed objects as well as null, and in both
			// cases an empty array is returned.
			if (GameObject) {
				var assignable = GameObject.GetComponents<MonoBehaviour>()
					.FirstOrDefault (mb => mb is IFloorMarkerAssignable) as IFloorMarkerAssignable;

				if (assignable != null) {
					return assignable.AllMarkers;
				}
			}

			return new GameObject[] { };
		}
	}

	/// <summary>
	/// FloorNumber is used as an index, so a floor outside StaticFloorMembers' range throws.
	/// </summary>
	public FloorMemberList Parent { get { return FloorManager.Instance.StaticFloorMembers [FloorNumber]; } }
}
