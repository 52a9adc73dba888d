/*
 * Box-collider trigger that feeds mission script functions to the MissionObjectiveManager
 * singleton. On the server, a Player-tagged collider entering queues this trigger with
 * AddTriggeredFunction and leaving removes it; FirstStart can also queue it at once when
 * triggerOnStart is set and the objective id is in the manager's dictionary. Related objects are
 * found by scanning every GameObject tagged "InteractableObject" for a tag equal to eventTag or
 * eventTagIObj, and ActivateEventObjects and DeactivateEventObjects switch their colliders or
 * deactivated state. Objective markers are spawned over Photon, and their tooltip is set locally
 * and on other clients by RPC.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(MissionScriptFunction))]
[RequireComponent(typeof(BoxCollider))]
public class MissionObjectiveTrigger : InteractableObject
{
    /// <summary>
    /// The setter keeps the collider in step with the flag, so a deactivated trigger receives no
    /// enter or exit events and cannot queue itself by contact.
    /// </summary>
    public override bool IsDeactivated
    {
        get { return _isDeactivated; }
        set { _isDeactivated = value;
            collider.enabled = !_isDeactivated;}
    }
    [Tooltip("Use this for tagging related interactable objects, so their status can be checked in the mission script")]
    public string eventTagIObj;

    public string objectiveId;
    [Tooltip("Start this function right away when the interactable object is started")]
    public bool triggerOnStart;

    [Tooltip("This trigger shows an objetive marker when it's associated objective is set to start")]
    public bool hasObjectiveMarker;

    /// <summary>
    /// Read once in Awake from the required MissionScriptFunction component, so later changes to
    /// that component's index are not seen here.
    /// </summary>
    private string _selectedFunction; public string SelectedFunction {get {return _selectedFunction;}}

    /// <summary>
    /// Set by ShowMarker on the spawning client, or by SetTooltip on an MC client that did not
    /// spawn it.
    /// </summary>
    private GameObject objectiveMarker;
    /// <summary>
    /// Filled only by OnDrawGizmos; runtime code goes through MissionObjectiveManager.instance
    /// instead.
    /// </summary>
    private MissionObjectiveManager missionObjectiveManager;

    public Color objectiveColor = Color.green;

    private bool _isShowingObjectiveMarker; public bool IsShowingObjectiveMarker{ get { return _isShowingObjectiveMarker;}}

    protected override void Awake()
    {
        base.Awake();
        // GetSelectedFunction resets an out-of-range index to 0 before reading, so an index of 5
        // with three entries returns function[0].
        _selectedFunction = GetComponent<MissionScriptFunction>().GetSelectedFunction();
        type = InteractableObjectType.ObjectiveTrigger;
    }

    //handle trigger entering
    void OnTriggerEnter(Collider col)
    {

        // Only the server records player entries, so the triggered list is kept in one place.
        if (GameInfo.isServer)
        {
            //trigger the interactable object

            //check that the trigger has the player tag (useful to avoid storing ai detections)
            if (col.transform.tag == "Player")
            {
                MissionObjectiveManager.instance.AddTriggeredFunction(this);
            }
        }
    }
    //handle trigger exiting
    void OnTriggerExit(Collider col)
    {
        if (GameInfo.isServer)
        {
            //check that the trigger has the player tag (useful to avoid storing ai detections)
            if (col.transform.tag == "Player")
            {
                MissionObjectiveManager.instance.RemoveTriggeredFunction(this, false);
            }
        }
    }

    public void ActivateEventObjects(bool activateAction = true)
    {
        List<InteractableObject> eventObjects = GetEventObjects();
        Debug.LogError("TriggerAction: " + eventObjects.Count);
        // Related triggers are re-armed, while other interactable objects are reactivated along
        // with a trigger found under their parent.
        for(int i = 0; i < eventObjects.Count; i++)
        {
            // Se è un MissionObjectiveTrigger lo attivo, trattasi di oggetto con istruzioni in catena
            if (eventObjects[i].GetType() == typeof(MissionObjectiveTrigger))
            {
                // The exact-type test sends subclasses to the else branch. Only the collider is
                // enabled, not _isDeactivated, so a chained trigger that was deactivated ignores
                // the TriggerAction call below.
                eventObjects[i].collider.enabled = true;
                if(activateAction)
                    eventObjects[i].TriggerAction();
            }
            else
            {
                // The InteractableObjectTrigger is searched for anywhere under the object's
                // parent, so a sibling's trigger collider is also enabled.
                eventObjects[i].IsDeactivated = false;
                // Prego il macchinista di impostare il suo trigger
                if (eventObjects[i].transform.parent != null && eventObjects[i].transform.parent.GetComponentInChildren<InteractableObjectTrigger>() != null)
                {
                    eventObjects[i].transform.parent.GetComponentInChildren<InteractableObjectTrigger>().collider.enabled = true;
                }
            }
        }
        // Only this trigger's collider is disabled; _isDeactivated stays as it was, so
        // TriggerAction and Action can still queue it.
        collider.enabled = false;
    }

    public override void FirstStart()
    {
        //start the function if "on start" is true
        if (triggerOnStart)
        {
            // The objective must already be in MissionObjectivesDict; otherwise an error is logged
            // and nothing is queued.
            if (MissionObjectiveManager.instance.MissionObjectivesDict.ContainsKey(objectiveId))
            {
                MissionObjectiveManager.instance.AddTriggeredFunction(this);
            }
            else
            {
                Debug.LogError("key not found: " + objectiveId + " IS this Objective suposed to be set to Started in the objectivesManager?", this);
            }
        }
    }

    public void DeactivateEventObjects()
    {
        List<InteractableObject> eventObjects = GetEventObjects();
        for (int i = 0; i < eventObjects.Count; i++)
        {

            // Se è un MissionObjectiveTrigger ne disattivo il collider, trattasi di oggetto con istruzioni in catena
            if (eventObjects[i].GetType() == typeof(MissionObjectiveTrigger))
            {
                // Related triggers only lose their collider here and are not marked deactivated,
                // which mirrors ActivateEventObjects.
                eventObjects[i].collider.enabled = false;
            }
            else
            {
                // Eseguo solo se l'oggetto non è deattivato.
                // Si è protetto da un uso di un trigger durante la sua cancellazione (Potrebbero cancellarlo più oggetti contemporaneamente)
                if (!eventObjects[i].IsDeactivated)
                {
                    Debug.LogError("DeactivateEventObjects");
                    eventObjects[i].IsDeactivated = true;
                    // Runs only on the first deactivation of an object, so its parent's trigger
                    // collider is switched off once.
                    if (eventObjects[i].transform.parent != null && eventObjects[i].transform.parent.GetComponentInChildren<InteractableObjectTrigger>() != null)
                    {
                        eventObjects[i].transform.parent.GetComponentInChildren<InteractableObjectTrigger>().collider.enabled = false;
                    }
                }
            }
        }
    }

    public override void InitAfterLoading()
    {
    }

    public override void TriggerActionFromMC()
    {
    }

    public override void TriggerAction(bool isholding = false)
    {
        // This is the path that respects the deactivated flag, used by ActivateEventObjects and
        // TriggerEvent.
        if (IsDeactivated == false)
            Action();
    }

    public override void TriggerEvent()
    {
        // Returns early when eventTag is empty, even if eventTagIObj is set.
        if (eventTag == string.Empty)
            return;

        // Takes the first matching component found, in the order FindGameObjectsWithTag returns
        // objects.
        InteractableObject eventObject = GetEventObject();

        if (eventObject != null)
        {
            eventObject.TriggerAction();
        }
    }

    public override void Action(int aiViewID = -1000)
    {
        Debug.LogError("Action: " + SelectedFunction);
        // Queues unconditionally; the deactivated check lives in TriggerAction.
        MissionObjectiveManager.instance.AddTriggeredFunction(this);
    }

    public override void SendPromptMessage()
    {

    }

    public override void RemovePromptMessage()
    {

    }

    //draw trigger area
    public override void OnDrawGizmos()
    {
        // Needs a GameObject tagged "MissionObjectiveManager" in the scene; the component is
        // cached after the first lookup.
        if(missionObjectiveManager == null)
            missionObjectiveManager = GameObject.FindGameObjectWithTag("MissionObjectiveManager").GetComponent<MissionObjectiveManager>();

        Gizmos.color = objectiveColor;
        // The cube is drawn at the transform position with the size of the collider's world
        // bounds, whatever the value of showGizmos.
        Gizmos.DrawCube(transform.position, collider.bounds.size);
        if (missionObjectiveManager.showGizmos)
        {
        }
    }

    private string GetObjectiveName(string objectiveID)
    {
        MissionObjectiveManager module = GameObject.FindGameObjectWithTag("MissionObjectiveManager").GetComponent<MissionObjectiveManager>();

        // Returns the name of the first objective whose idObjective matches, or an empty string
        // when none does.
        Objective objective = module.listObjectives.Where(x => x.idObjective == objectiveID).FirstOrDefault();
        if(objective != null)
            return objective.name;

        return string.Empty;
    }

    //get the interactable objects of this script. Using the tags as a reference
    public override List<InteractableObject> GetEventObjects()
    {
        List<InteractableObject> eventObjects = new List<InteractableObject>();
        // Both tags must be null or empty to skip the scan; either one being set is enough to
        // search.
        if ((eventTag == null || eventTag == string.Empty) && (eventTagIObj == null || eventTagIObj == string.Empty))
        {
            return eventObjects;
        }
        // Every call scans all tagged objects, so the cost grows with the number of interactable
        // objects in the scene.
        GameObject[] allObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        for (int i = 0; i < allObjects.Length; i++)
        {
            if (allObjects[i].GetComponent<InteractableObject>() == null)
            {
                Debug.LogError("ERROR: Interactable object with name " + allObjects[i].gameObject.name + " does not contain interactable object script attached");
            }
            else if ((eventTag != string.Empty && allObjects[i].GetComponent<InteractableObject>().tag == eventTag) 
                || (eventTagIObj != string.Empty && allObjects[i].GetComponent<InteractableObject>().tag == eventTagIObj))
            {
                // Only the first InteractableObject component of each GameObject is tested, unlike
                // GetEventObject, which checks all of them.
                eventObjects.Add(allObjects[i].GetComponent<InteractableObject>());
            }
        }
        return eventObjects;
    }

    //get the interactable objects of this script. Using the tags as a reference
    public List<InteractableObject> GetEventIObjects()
    {
        List<InteractableObject> eventObjects = new List<InteractableObject>();
        // Matches on eventTagIObj alone; an empty tag logs an error and gives an empty list.
        if (eventTagIObj == string.Empty)
        {
            Debug.LogError("ERROR: tag is empty");
            return eventObjects;   
        }

        GameObject[] allObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        for (int i = 0; i < allObjects.Length; i++)
        {
            if (allObjects[i].GetComponent<InteractableObject>() == null)
            {
                Debug.LogError("ERROR: Interactable object with name " + allObjects[i].gameObject.name + " does not contain interactable object script attached");
            }
            else if (allObjects[i].GetComponent<InteractableObject>().tag == eventTagIObj)
            {
                eventObjects.Add(allObjects[i].GetComponent<InteractableObject>());
            }
        }
        return eventObjects;
    }

    //search for the interactable object with a given tag
    public override InteractableObject GetEventObject()
    {
        // Returns null only when both tags are empty; with one tag set, only that tag can match.
        if (eventTag == string.Empty && eventTagIObj == string.Empty)
        {
            Debug.LogError("eventTag is empty");
            return null;
        }
        GameObject[] allObjects = GameObject.FindGameObjectsWithTag("InteractableObject");
        for (int i = 0; i < allObjects.Length; i++)
        {
            if (allObjects[i].GetComponent<InteractableObject>() == null)
            {
                Debug.LogError("ERROR: Interactable object with name " + allObjects[i].gameObject.name + " does not contain interactable object script attached");
            }
            else
            {
                // Every component on the object is checked, and the first match ends the search,
                // so at most one object is returned.
                InteractableObject[] scripts = allObjects[i].GetComponents<InteractableObject>();
                for (int c = 0; c < scripts.Length; c++)
                {
                    if ((eventTag != string.Empty && scripts[c].tag == eventTag) || (eventTagIObj != string.Empty && scripts[c].tag == eventTagIObj))
                    {
                        return scripts[c];
                    }
                }
            }
        }
        return null;
    }

    //show marker on map
    public void ShowMarker(bool isOptional, string tooltip)
    {
        Debug.LogError("Showing marker: " + tooltip);
        // Set before spawning, so IsShowingObjectiveMarker is true even if instantiation fails
        // afterwards.
        _isShowingObjectiveMarker = true;

        //spawn marker
        if (isOptional)
            objectiveMarker = PhotonNetwork.Instantiate("MapMarkers/SecondaryObjectiveMarker", transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), 0);
        else
            objectiveMarker = PhotonNetwork.Instantiate("MapMarkers/PrimaryObjectiveMarker", transform.position, Quaternion.Euler(new Vector3(90, 0, 0)), 0);

        //set marker data
        SetTooltip(tooltip, 0);
        // The local call passes view ID 0 because objectiveMarker is already assigned here; other
        // clients get the real view ID so an MC client can resolve the marker.
        photonView.RPC("SetTooltip", PhotonTargets.Others, tooltip, objectiveMarker.GetPhotonView().viewID);

        // Parenting makes the marker follow this trigger.
        objectiveMarker.transform.parent = transform;
    }

    [RPC]
    private void SetTooltip(string tooltip, int viedID)
    {
        //this rpc is execute also on operator site
        //in this case the referece to the spawn objectiveMarker doen't exist...
        if (GameInfo.gameRole == GameRole.MC && objectiveMarker == null)
        {
            // Resolved only for the MC role when no marker is known yet; the marker is then
            // parented like the one on the spawning side.
            objectiveMarker = PhotonView.Find(viedID).gameObject;
            objectiveMarker.transform.parent = transform;
        }
        objectiveMarker.GetComponent<MarkerHandler>().tooltipScript.tooltipText = tooltip;
    }
    //remove marker
    public void RemoveMarker()
    {
        // Cleared even when no marker exists, in which case only an error is logged.
        _isShowingObjectiveMarker = false;
        if (objectiveMarker != null)
            PhotonNetwork.Destroy(objectiveMarker);
        else
        {
            Debug.LogError("Trying to remove objectiveMarker but it is null");
        }
    }
}
