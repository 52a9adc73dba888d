/*
 * Each frame, turns the attached BoxCollider back on if something has disabled it, and records
 * that this happened.
 */
using UnityEngine;

public class FixCollidertoScreen : MonoBehaviour {
	
	public Transform 	dragablePanel;
	private BoxCollider	dragCollider;	
	private bool 		hasBeenEnabled;
	
	void Start () {
		dragCollider = GetComponent<BoxCollider>();
	}
	
	void Update () {
		if(!dragCollider.enabled){
			dragCollider.enabled = true;
			hasBeenEnabled = true;
		}
	}
}
