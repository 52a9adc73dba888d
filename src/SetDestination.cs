using UnityEngine;

public class SetDestination : MonoBehaviour {

	public Vector3 destination = Vector3.zero;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Resets the agent destination every frame.
		GetComponent<NavMeshAgent>().SetDestination(destination);
	}
}
