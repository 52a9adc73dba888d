/*
 * Survives scene loads, logs each loaded level index, and destroys its object when level 0 loads.
 */
using System;
using UnityEngine;

public class WaterMark : MonoBehaviour
{
	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	private void OnLevelWasLoaded(int level)
	{
		Debug.LogError("level: " + level);
		if (level == 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
