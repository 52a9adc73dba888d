/*
 * Pressing the 0 key moves every object in hideList, with all its children, onto the HeatMap
 * layer. Start overwrites the first entry with the object tagged AgentHUDElements.
 */
using UnityEngine;
using System.Collections.Generic;



public class HideObjectFromRendering : MonoBehaviour {

	public List<GameObject> hideList;
	
	
	
	
	
	void Start () 
	{
        // Needs hideList to hold at least one entry already, or the indexer throws.
        hideList[0] = GameObject.FindGameObjectWithTag("AgentHUDElements"); ;

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Alpha0))
		{
			HideObjects();
		}
	}
	
	void HideObjects()
	{
		foreach (GameObject go in hideList)
		{
			go.transform.SetLayer(LayerMask.NameToLayer(("HeatMap")));
		}
	}
}
