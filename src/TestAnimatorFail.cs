/*
 * On Awake, instantiates rootPref at this object's position and rotation. It then parents
 * instances of modelPref, rigPref and miscPref under that root at the same pose.
 */
using UnityEngine;

public class TestAnimatorFail : MonoBehaviour {

	public GameObject rootPref;
	public GameObject modelPref;
	public GameObject rigPref;
	public GameObject miscPref;
	public RuntimeAnimatorController animControllerRef;
	public Avatar avatarRef;
	
	void Awake() {
		
		GameObject rootObj = GameObject.Instantiate(rootPref, transform.position, transform.rotation) as GameObject;
		GameObject modelObj = GameObject.Instantiate(modelPref, rootObj.transform.position, rootObj.transform.rotation) as GameObject;
		// Parenting after instantiation keeps each world pose, which already matches the root's.
		modelObj.transform.parent = rootObj.transform;
		
		GameObject rigObj = GameObject.Instantiate(rigPref, rootObj.transform.position, rootObj.transform.rotation) as GameObject;
		rigObj.transform.parent = rootObj.transform;
		
		GameObject miscObj = GameObject.Instantiate(miscPref, rootObj.transform.position, rootObj.transform.rotation) as GameObject;
		miscObj.transform.parent = rootObj.transform;
	}
	
}
