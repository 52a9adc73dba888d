/*
 * Host component for Coroutiner. It wraps the given enumerator in an outer coroutine that waits
 * for it to finish and then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class CoroutinerInstance : MonoBehaviour 
{

	public Coroutine ProcessWork(IEnumerator iterationResult)
	{
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}

	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
	{
		yield return StartCoroutine(iterationResult);
		// Runs only once the inner coroutine completes. If that coroutine never ends, the host
		// object remains in the scene.
		Destroy(this.gameObject);
	}
}
