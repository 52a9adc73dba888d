/*
 * Component holding one inspector-assigned Transform reference; it has no logic.
 */
using UnityEngine;

public class GrenadeJoint : MonoBehaviour {
	public Transform joint;
}
