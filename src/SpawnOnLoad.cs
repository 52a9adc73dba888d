/*
 * Holds a static instance field and empty Awake and OnLevelWasLoaded hooks.
 */
using UnityEngine;

public class SpawnOnLoad : MonoBehaviour {

	public static SpawnOnLoad instance;

	void Awake () {

	}
	
	void OnLevelWasLoaded (int level) {

	}
}
