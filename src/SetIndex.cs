using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on each database list button. idx and type together say which entry LoadEntry shows when
/// the button is clicked.
/// </summary>
public class SetIndex : MonoBehaviour 
{
	public int idx;
	public DbEntryTypes type;
	public SearchDatabase searchScript;
	public bool found;
	private GameObject[] groupsButton;
	
	void Start ()
	{
		//Looks for the SearchArea tag
		searchScript = GameObject.FindGameObjectWithTag("SearchArea").GetComponent<SearchDatabase>();
	}
	
	void OnClick()
	{
		//Finds the database panel which has the ShowEntry script
		//it will then load all the information onto the respective objects
		//look at ShowEntry script
		(GameObject.FindGameObjectWithTag("DatabasePanel").GetComponent<ShowEntry>()).LoadEntry(idx, type);
	}
	
	void Update()
	{
		HightlightEntries();
	}
	
	//This will highlight the buttons in the database panel that matches the search entry.
	
	//If-else statements for the different types of entries (Person, Group or Location)
	
	public Color hightlightColor = Color.green;
	public float colorLoopTime = 1.5f;
	private bool hasPlayed = false;
	
	void HightlightEntries ()
	{
		
		// hasPlayed keeps the highlight from restarting every frame while isFound stays true.
		// EnableSearch clears it after 0.5 s, so a match that stays found pulses again.
		if(searchScript.isFound && hasPlayed == false)
		{
			
			//Should only play once
			hasPlayed = true;
			StartCoroutine("EnableSearch", 0.5f);
			
			for(int i = 0; i < searchScript.storeEntries.Count; i++)
			{
				if(searchScript.storeEntries[i].index == idx)
				{
					// Each entry type numbers its entries from zero, so the index only identifies
					// an entry when the type matches too.
					if(searchScript.storeEntries[i].entryType == type)
					{
						// For example, colorLoopTime 1.5 takes 0.75 s to reach the highlight
						// colour, then LoopsOnce takes 0.75 s to fade back to white.
						TweenColor.Begin(gameObject, colorLoopTime/2, hightlightColor);
						gameObject.GetComponent<TweenColor>().callWhenFinished = "LoopsOnce";
						gameObject.GetComponent<TweenColor>().eventReceiver = gameObject;
					
					}
				}
			}
			
		}
	}
	
	void LoopsOnce()
	{
		TweenColor.Begin(gameObject, colorLoopTime/2, Color.white);
	}
	
	public IEnumerator EnableSearch(float time)
	{
		yield return new WaitForSeconds(time);
		hasPlayed = false;
		yield return null;
	}
}
