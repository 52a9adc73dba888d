using UnityEngine;


public class ShowEnemyPosition : MonoBehaviour {
	
	public GameObject[] taggingIcons;
	public int  noEnemiesShown = 3;
	public int currentEnemiesShown;
	public GameObject currentEnemy;
	
	void Awake() {
		
		Debug.Log ("ShowEnemyPosition in script: " + gameObject.name);
		
		// The tag must be defined in the project; every tagged object needs a MeshRenderer or this
		// loop throws.
		taggingIcons = GameObject.FindGameObjectsWithTag("TagginingIcon");
		
		//disable meshRenderer at first for all objects with tag "TagginingIcon"
		for (int i = 0; i < taggingIcons.Length; i++){
			taggingIcons[i].GetComponent<MeshRenderer>().enabled = false;
		}
	}
	
	
	
	// Update is called once per frame
	void Update () {
		// Both branches do nothing; noEnemiesShown and the other fields are not read here.
		if (MissionFlowManager.gameHasStarted) {
			if (GameInfo.gameRole == GameRole.MC)
			{

			}
		}
		
	}
	
	void ShowEnemy(GameObject go){
		
		Debug.Log("The name of game object that has been chosen is:  " + go.name);
	}
}
