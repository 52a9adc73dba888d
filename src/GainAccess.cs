/*
 * Destroys the blocker object at once when DestroyBlocker is called.
 */
using UnityEngine;

public class GainAccess : MonoBehaviour {

	public GameObject blocker;

	void DestroyBlocker(){
				DestroyImmediate(blocker);
	}
}
