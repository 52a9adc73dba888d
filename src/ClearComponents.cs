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
			// Matches exceptions against each component's type name, so listed components are kept.
			if(comp != null && !exceptions.Contains(comp.GetType().Name)) {
				DestroyImmediate(comp);
			}
		}
	}
}
