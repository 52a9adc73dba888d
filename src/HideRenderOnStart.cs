/*
 * Hides this object's renderer on its first frame while the object stays active.
 */
using UnityEngine;

public class HideRenderOnStart : MonoBehaviour {
	
	void Start () {
		renderer.enabled = false;
	}
}
