using UnityEngine;

/// <summary>
/// Simple collider mover example.
/// </summary>
public class ColliderMover : MonoBehaviour {
	void Start()
	{
	
	}

	void Update()
	{
		// Moves one unit per second along local forward, whatever the frame rate.
		transform.Translate(Vector3.forward * Time.deltaTime);		
	}
}
