/*
 * Returns the SecurityCamInteractable component from each active object tagged
 * "InteractableObject". Objects without that component are skipped, and the list comes back empty
 * when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;


public class SecurityCameraHelper : MonoBehaviour {

    public static List<SecurityCamInteractable> GetSecurityCameras()
    {
        GameObject[] interactableObject = GameObject.FindGameObjectsWithTag("InteractableObject");
        List<SecurityCamInteractable> cameras = new List<SecurityCamInteractable>();
        for (int i = 0; i < interactableObject.Length; i++)
        {
            // GetComponent runs twice for each matching object, once to test and once to add.
            if (interactableObject[i].GetComponent<SecurityCamInteractable>() != null)
            {
                cameras.Add(interactableObject[i].GetComponent<SecurityCamInteractable>());
            }
        }
        return cameras;
    }
}
