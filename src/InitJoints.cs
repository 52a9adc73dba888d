/*
 * On Awake, has the Joints component on this object call ReferenceJoints.
 */
using UnityEngine;

public class InitJoints : MonoBehaviour {

	void Awake () {
		GetComponent<Joints>().ReferenceJoints();
	}
}
