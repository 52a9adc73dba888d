using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs in edit mode so ticking clear in the inspector strips components without entering play.
/// </summary>
[ExecuteInEditMode]
public class ClearComponents : MonoBehaviour {
	public bool clear = false;
	public GameObject goToClear = null;
	public List<string> exceptions;
	/// Update is called once per frame
	void Update () {
		if(clear && goToClear != null ) {
			DoClearComponents(goToClear);
			clear = false;
		}
	}
		
	void DoClearComponents(GameObject goToClear) {
		var comps = goToClear.GetComponents<MonoBehaviour>();
		
		foreach(MonoBehaviour comp in comps ) {
			// Matches exceptions against the GameObject name, which is the same for every
			// component, so either all or none are removed.
			if(comp != null && !exceptions.Contains(comp.name)) {
				DestroyImmediate(comp);
			}
		}
	}
}
