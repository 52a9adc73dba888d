/*
 * Holds the AudioZone that its collider stands for in zone lookups.
 */
using UnityEngine;

public class AudioZoneActivator : MonoBehaviour
{
    public AudioZone audioZone;
}
