/*
 * Expands a database group button when a search finds something. Each frame while
 * SearchDatabase.isFound is set and no expansion is pending, every stored result is checked. A
 * result whose index fits its type's ShowEntry list plays the button tween forward once, marks the
 * button expanded and starts EnableSearch, which clears hasPlayed and the search's isFound after
 * half a second. While expanded, LateUpdate has the table reposition every frame, and clicks only
 * toggle the flag.
 */
using UnityEngine;
using System.Collections;

public class ExpandGroups : MonoBehaviour
{

    public SearchDatabase searchScript;
    public ShowEntry showEntryScript;
    bool hasPlayed;
    public bool isExpanded;

    public GameObject table;

    // Use this for initialization
    void Start()
    {
        searchScript = GameObject.FindGameObjectWithTag("SearchArea").GetComponent<SearchDatabase>();
        showEntryScript = GameObject.FindGameObjectWithTag("DatabasePanel").GetComponent<ShowEntry>();
    }

    // Update is called once per frame
    void Update()
    {
        if (searchScript.isFound && !hasPlayed)
        {
            for (int i = 0; i < searchScript.storeEntries.Count; i++)
            {
                ExpandSelected(i);
            }
        }
    }

    void LateUpdate()
    {
        if (isExpanded)
        {
            if (table.GetComponent<UITable>() != null)
                table.GetComponent<UITable>().repositionNow = true;
        }
    }

    void OnClick()
    {
        isExpanded = !isExpanded;
    }

    void ExpandSelected(int i)
    {
		
        switch (searchScript.storeEntries[i].entryType)
        {
            case DbEntryTypes.People:
                // The loop only checks that the stored index lies within the list for its type.
                // For example, index 2 with three people entries matches at j == 2, while index 5
                // matches nothing.
                for (int j = 0; j < showEntryScript.peopleEntries.Count; j++)
                {
                    if (j == searchScript.storeEntries[i].index)
                    {

                        // hasPlayed stops Update from starting this again until EnableSearch
                        // resets it, but several matches within one Update still each start a
                        // coroutine.
                        StartCoroutine("EnableSearch", 0.5f);
                        hasPlayed = true;
                        if (!isExpanded)
                        {
                            gameObject.GetComponent<UIButtonTween>().Play(true);
                            isExpanded = true;
                        }
                    }
                }
                break;
            case DbEntryTypes.Location:
                for (int j = 0; j < showEntryScript.locationEntries.Count; j++)
                {
                    if (j == searchScript.storeEntries[i].index)
                    {

                        StartCoroutine("EnableSearch", 0.5f);
                        hasPlayed = true;
                        if (!isExpanded)
                        {
                            gameObject.GetComponent<UIButtonTween>().Play(true);
                            isExpanded = true;
                        }
                    }
                }
                break;
            case DbEntryTypes.Group:
                for (int j = 0; j < showEntryScript.groupEntries.Count; j++)
                {
                    if (j == searchScript.storeEntries[i].index)
                    {

                        StartCoroutine("EnableSearch", 0.5f);
                        hasPlayed = true;
                        if (!isExpanded)
                        {
                            gameObject.GetComponent<UIButtonTween>().Play(true);
                            isExpanded = true;
                        }
                    }
                }
                break;
        }

    }
	
    public IEnumerator EnableSearch(float time)
    {
        yield return new WaitForSeconds(time);
        // Clearing isFound makes each search result a one-shot trigger; the next OnSubmit sets it
        // again.
        hasPlayed = false;
        searchScript.isFound = false;
        print(hasPlayed);
        yield return null;
    }

}
