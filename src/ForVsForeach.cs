/*
 * Times two ways of looping over ten instantiated clones of go: an indexed for and a foreach. Each
 * loop calls GetComponent<TestAnimatorFail> on every clone, and both elapsed real times are
 * logged. The clones are made first, so their creation cost stays out of both timings.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForVsForeach : MonoBehaviour {
	public GameObject go;
	int runCount = 10;
	
	List<GameObject> gos = new List<GameObject>();
	
	void Awake() {
		for(int i = 0 ; i < runCount ; ++i) {
			gos.Add(GameObject.Instantiate(go, transform.position, transform.rotation) as GameObject);
		}
		
		float t0 = Time.realtimeSinceStartup;
		// size caches Count, so it is read once rather than on each pass.
		for(int i = 0, size = gos.Count ; i < size ; ++i) {
			gos[i].GetComponent<TestAnimatorFail>();
		}
		float t1 = Time.realtimeSinceStartup;
		
		float t2 = Time.realtimeSinceStartup;
		foreach(GameObject curr in gos) {
			curr.GetComponent<TestAnimatorFail>();
		} 
		float t3 = Time.realtimeSinceStartup;
		
		Debug.Log(t1 - t0);
		Debug.Log(t3 - t2);
		
	}
}
