/*
 * Abstract hook subclasses implement to react when an AI reaches a waypoint.
 */
using UnityEngine;

public abstract class ACWaypointReactor
{
    public abstract void AIReachedWP(GameObject AIGameObject);
}
