/*
 * Keeps a public flag saying whether an object tagged Player is inside this trigger: set on enter,
 * cleared on exit, stay events ignored.
 */
using UnityEngine;

public class DoorObsructionTester : MonoBehaviour
{
    public bool playerInDoorFrame = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
            playerInDoorFrame = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
            playerInDoorFrame = false;
    }

    private void OnTriggerStay(Collider other)
    {
    }
}
