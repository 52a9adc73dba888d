/*
 * Runs a coroutine with no caller MonoBehaviour by creating a new GameObject hosting a
 * CoroutinerInstance, which starts it and removes itself afterwards.
 */
using UnityEngine;
using System.Collections;

public class Coroutiner 
{
	public static Coroutine	StartCoroutine(IEnumerator iterationResult)
	{
		 GameObject go = new GameObject("Coroutiner");
		 var	ci = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
		 return ci.ProcessWork(iterationResult);
	}
}
