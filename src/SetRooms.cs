/*
 * Declares an empty Photon-aware behaviour with no members of its own.
 */
using UnityEngine;

public class SetRooms : Photon.MonoBehaviour {
}
