/*
 * Asks NGUI tables to lay out their children again. A click or OnClickRepos flags every active
 * UITable, and OnClickRepos also flags this object's table. OnClickRepos1 flags only this object's
 * table and logs at error level. Pressing J flags this object's table in the frame of the press.
 */
using UnityEngine;

public class OnClickReposition : MonoBehaviour {

    void OnClickRepos()
    {
        UITable[] tables = FindObjectsOfType(typeof(UITable)) as UITable[];
        for (int i = 0; i < tables.Length; i++)
        {
            tables[i].repositionNow = true;
        }

        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
           
        }
    }

    void OnClickRepos1()
    {
        Debug.LogError(gameObject.name);

        if (gameObject.GetComponent<UITable>() != null)
        {
            gameObject.GetComponent<UITable>().repositionNow = true;
            Debug.LogError("bu1");
        }
    }

    void OnClick()
    {
        UITable[] tables = FindObjectsOfType(typeof(UITable)) as UITable[];
        for (int i = 0; i < tables.Length; i++)
        {
            tables[i].repositionNow = true;
        }
    }
	// Update is called once per frame
	void Update () {

        if (Input.GetKeyDown(KeyCode.J))
        {
            if (gameObject.GetComponent<UITable>() != null)
            {
                gameObject.GetComponent<UITable>().repositionNow = true;
            }
            
        }
	
	}
}
