/*
 * Creates objective message rows under one of two NGUI tables, primary or secondary, and keeps
 * both tables laid out. Awake stores a static reference; Start subscribes to the player's
 * side-switch event so both tables reposition when the view becomes active. Adding a row
 * repositions its table at once and, for the MC role, both again after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HackerObjectiveMessage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is usable only after this component has awoken; a later instance
    /// replaces it.
    /// </summary>
    public static HackerObjectiveMessage instance;
    public GameObject PrimaryHackerObjective;
    public GameObject SecondaryHackerObjective;
    public UITable PrimaryObjectiveTable;
    public UITable SecondaryObjectiveTable;
    
    void Awake()
    {
        instance=this;
    }

    void Start()
    {
        PlayerControls.instance.HackerSideSwitched+=delegate(bool viewActive) {
            // Switching the view away does nothing; only activation triggers a layout.
            if(viewActive)
            {
                RespositionTables();
            }
        };
    }

    public GameObject InstantiateObjectiveMessage (string text, string objectiveID, bool isSecondary)
    {
        GameObject tableToUse = isSecondary ? SecondaryObjectiveTable.gameObject : PrimaryObjectiveTable.gameObject;
        GameObject objectiveMessageObject = NGUITools.AddChild(tableToUse, isSecondary ? SecondaryHackerObjective : PrimaryHackerObjective);
        objectiveMessageObject.name="Objective_"+text;
        // The prefab must carry ObjectiveIconSpriteReference; the text is written only when it
        // holds a label.
        UILabel objectiveMessageLabel = objectiveMessageObject.GetComponent<ObjectiveIconSpriteReference>().ObjectiveLabel;
        
        if(objectiveMessageLabel)
        {
            objectiveMessageLabel.text=text;
            objectiveMessageLabel.rightAnchor=tableToUse.GetComponent<UIWidget>().rightAnchor;
        }
        
        // Both tables are flagged, though only the one receiving the row repositions immediately.
        SecondaryObjectiveTable.repositionNow= PrimaryObjectiveTable.repositionNow=true;
        if(!isSecondary)
        {
            PrimaryObjectiveTable.Reposition();
        }
        else
        {
            SecondaryObjectiveTable.Reposition();
        }
        try
        {
            // The coroutine starts only while this object is active in the hierarchy, and any
            // exception is logged so the new row is still returned.
            if (GameInfo.gameRole == GameRole.MC && this.gameObject.activeInHierarchy)
                StartCoroutine ("RespositionAfterDelay");
        }
        catch (System.Exception e)
        {
            Debug.LogError (e);
        }
        return objectiveMessageObject;
    }

    IEnumerator RespositionAfterDelay ()
    {
        // Waits 0.2 seconds of scaled time, then lays out both tables again.
        yield return new WaitForSeconds (0.2f);
        SecondaryObjectiveTable.Reposition();
        PrimaryObjectiveTable.Reposition();
    }

    private void RespositionTables()
    {
        Debug.Log("Repositioning the Hacker objectives tables");
        SecondaryObjectiveTable.Reposition ();
        PrimaryObjectiveTable.Reposition ();
    }
}
