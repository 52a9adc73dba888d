/*
 * Adds torquePerFrame to the rigidbody every physics step. The first collision destroys only this
 * component, so no more torque is added after it.
 */
using UnityEngine;

public class AddTorqueUntilHit : MonoBehaviour {
    public Vector3 torquePerFrame = Vector3.up;
	
	void FixedUpdate () {
		rigidbody.AddTorque(torquePerFrame);
	}
	
	void OnCollisionEnter() {
		Destroy(this);
	}
}
