/*
 * Holds the scene names a level exit can lead to; GetSelectedSceneName returns
 * options[indexLevel], resetting an index past the end to 0.
 */
using UnityEngine;
using System;

public class LevelSelector : MonoBehaviour {

	public int indexLevel;
	public String[] options;

	public int prevIndex;
	public string prevName;

	public bool forceStory = false;


	void Start () {
	}


	public String GetSelectedSceneName() {
		if(indexLevel > options.Length-1) {
			indexLevel = 0;
		}

		return options[indexLevel];
	}


}
