/*
 * Each frame logs one error for every AudioListener, naming its grandparent. This throws if a
 * listener has fewer than two ancestors.
 */
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Find2AudioListeners : MonoBehaviour
{
	private void Update()
	{
		Object[] listeners = FindObjectsOfType(typeof (AudioListener));
		foreach (AudioListener t in listeners.Cast<AudioListener>())
			Debug.LogError("The audio listeners: " + t.gameObject.transform.parent.transform.parent.name);
	}
}
