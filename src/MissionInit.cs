/*
 * Makes sure exactly one agent camera is in use by reusing an object tagged "AgentCamera" or
 * instantiating the prefab. For an MC player whose view is not third-person, it then hides that
 * camera and the object tagged "AgentHUDElements".
 */
using System;
using UnityEngine;

public class MissionInit : Photon.MonoBehaviour
{

    public GameObject agentCameraPrefab;

    public void InitiateCameras()
    {
        GameObject agentCamera = InstantiateAgentCameraLocally();

        // if not 3rd person MC view enabled and player is MC...hide agent camera for the MC
        if ((GameInfo.gameRole == GameRole.MC) && (GameInfo.MCGameView != MCView.Alnevan3rdPerson))
        {
            agentCamera.SetActive(false);
            // FindGameObjectWithTag returns only active objects, so an already hidden HUD is
            // skipped. The lookup is repeated on the next line.
            if (GameObject.FindGameObjectWithTag("AgentHUDElements") != null)
            {
                GameObject.FindGameObjectWithTag("AgentHUDElements").SetActive(false);
            }
        }
    }


    GameObject InstantiateAgentCameraLocally()
    {
        GameObject agentCamera = GameObject.FindGameObjectWithTag("AgentCamera");
        if (agentCamera == null)
        {
            agentCamera = Instantiate(agentCameraPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            // Removes Unity's "(Clone)" suffix so the instance has the prefab's plain name.
            agentCamera.name = agentCamera.name.Replace("(Clone)", string.Empty);
        }
        else
        {
            // An existing camera is detached and becomes a root object.
            agentCamera.transform.parent = null;
        }
        return agentCamera;
    }
}
