/*
 * Lets AI agents work a door, on non-client peers only: AI-tagged colliders inside this trigger
 * are tracked, and while the door is closed each one is checked every frame. An agent within 5
 * units makes DoorManager act when its path crosses the door near its centre, or when it is in
 * combat within 2 units. A path crossing also records the agent and arms a timer, after which a
 * still-open door is triggered again with that agent's view ID.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

//expected to be used with any collider trigger object

public class DoorTrigger : InteractableObjectTrigger
{
    private const float openDistanceThreshold = 2.0f;

    private LogicTimer closeDoorTimer;
    /// <summary>
    /// Set, together with aiWhoOpenedDoor, only on a path crossing, so a door opened for combat is
    /// not triggered again by the timer.
    /// </summary>
    private bool aiCloseDoor;
    private GameObject aiWhoOpenedDoor = null;
    private DoorManager doorManager;
    /// <summary>
    /// Filled on trigger enter and emptied on exit for AI-tagged objects; an entry may become null,
    /// which CheckAIDoorOpening skips.
    /// </summary>
    private List<GameObject> aiAtDoor;

    // Use this for initialization
    void Awake()
    {
        doorManager = transform.parent.GetComponentInChildren<DoorManager>();
        closeDoorTimer = new LogicTimer(8f);

        aiAtDoor = new List<GameObject>();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (GameInfo.isClient)
            return;

        if (doorManager.CurrentDoorState == DoorState.Closed)
        {
            for (int i = 0; i < aiAtDoor.Count; i++)
            {
                CheckAIDoorOpening(aiAtDoor[i]);
            }
        }

        if (aiCloseDoor)
        {
            if (closeDoorTimer.Check())
            {
                if (doorManager.CurrentDoorState == DoorState.Opened &&
                    aiWhoOpenedDoor != null)
                {
                    doorManager.TriggerActionFromAI(PhotonView.Get(aiWhoOpenedDoor).viewID);
                }
                aiWhoOpenedDoor = null;
                aiCloseDoor = false;
            }
        }
    }

    public override void OnTriggerEnter(Collider col)
    {
        base.OnTriggerEnter(col);

        if (GameInfo.isClient)
            return;

        if (!col.CompareTag("AI"))
            return;

        aiAtDoor.Add(col.gameObject);
    }

    public override void OnTriggerExit(Collider col)
    {
        base.OnTriggerExit(col);

        if (GameInfo.isClient)
            return;

        if (!col.CompareTag("AI"))
            return;

        aiAtDoor.Remove(col.gameObject);
    }

    void CheckAIDoorOpening(GameObject ai)
    {
        if (ai == null || !ai.GetComponent<AIHealth>().IsConscious())
            return;

        if (!MiscUtils.WithinDistance(transform.position, ai.transform.position, 5f))
            return;

        bool willPassIntoDoor = CheckPathPassThrough(ai);
        bool combatClose = AINearbyCombat(ai);
        if (!willPassIntoDoor && !combatClose)
            return;

        // The timer restarts on every frame a crossing agent is seen while the door is closed, so
        // the delay counts from the last such check.
        if (willPassIntoDoor)
        {
            aiCloseDoor = true;
            closeDoorTimer.Reset();
            aiWhoOpenedDoor = ai;
        }

        if (doorManager.CurrentDoorState == DoorState.Opened)
            return;

        int aiViewID = PhotonView.Get(ai).viewID;

        doorManager.TriggerActionFromAI(aiViewID);
    }

    bool CheckPathPassThrough(GameObject ai)
    {
        NavMeshPath path = ai.GetComponent<NavMeshAgent>().path;

        if (path == null)
            return false;

        // The plane passes through the door with its forward axis as normal, and a path with fewer
        // than two corners gives false. Example: corners (0,0,-3) and (0,0,3) with the door at the
        // origin facing +z hit the plane at distance 3, at the origin, which is within 1 unit, so
        // the result is true.
        Plane plane = new Plane(transform.forward, transform.position);

        for (int i = 0; i < path.corners.Length - 1; i++)
        {
            Vector3 a = path.corners[i];
            Vector3 b = path.corners[i + 1];

            float hitdist;
            if (plane.Raycast(new Ray(a, b - a), out hitdist))
            {
                Vector3 hit = a + (b - a).normalized * hitdist;

                if (MiscUtils.WithinDistance(transform.position, hit, 1f))
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool AINearbyCombat(GameObject ai)
    {
        return (MiscUtils.WithinDistance(ai.transform.position, transform.position, openDistanceThreshold) &&
            ai.GetComponent<AIKnowledge>().IsInCombat());
    }
}
