using UnityEngine;

public class QuariraGlobalAdd : MonoBehaviour {

	public bool addStuff;
	int addedIndex = 0;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each tick adds a new key: QuariraTest0 = 0, QuariraTest1 = 1, and so on.
		if(addStuff) {
			GlobalStoryDictionary.instance.SetVariable("QuariraTest" + addedIndex, addedIndex);
			addedIndex++;
			addStuff = false;
		}
	}
}
