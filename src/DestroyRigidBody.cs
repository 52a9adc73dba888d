/*
 * Removes the object's rigidbody three seconds after Start and leaves the GameObject itself in
 * place.
 */
using UnityEngine;

public class DestroyRigidBody : MonoBehaviour
{
	private float sec = 3.0F;

	void Start()
	{
		Destroy(gameObject.rigidbody, sec);
	}
}
