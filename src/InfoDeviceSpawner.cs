/*
 * Marks a spot where an intel device may appear, and spawns that device over the Photon network.
 * The static CreateInfoDevice casts a ray straight down from the given position and places the
 * chosen prefab just above whatever the ray hits, with a random yaw. It then tags the device and
 * reparents it. The spawner component itself only carries the settings that
 * InfoDeviceSpawnerManager reads, and OnDrawGizmos draws each spawner in the editor in its
 * manager's colour.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class InfoDeviceSpawner : Photon.MonoBehaviour
{
    private Vector3 gizmoCube = new Vector3(0.2f, 0.2f, 0.2f);

    [HideInInspector]                                                        // hide it in the inspector, because we're not 
    [SerializeField]                                                        // using floorToOverwrite from FloorZoneActor
    private int floorToOverwrite;                                            // anymore. But the values have to be persistent.

    [HideInInspector]                                                        // hide it in the inspector, because we're not 
    [SerializeField]                                                        // using manuallySetFloor from FloorZoneActor
    private bool manuallySetFloor;                                            // anymore. But the values have to be persistent.
   
    /// <summary>
    /// Which device to spawn here; Random picks one of the five prefab names in devices.
    /// </summary>
    public IntelObject selectedIntelObject;
    public string tag;

    private static string[] devices = {"InfoDeviceCasette", "InfoDeviceCD", "InfoDeviceFloppy", "InfoDeviceMD", "InfoDeviceVHS"};
    private static string folder = "InfoDevices/";

    public static void CreateInfoDevice(IntelObject selectedIntelObject, Vector3 spawnPosition, string tag, Transform parent = null)
    {
        // Integer Random.Range excludes the upper bound, so objectId lies in 0 to 4 and floorId,
        // used as a yaw in degrees, lies in 0 to 359.
        int objectId = Random.Range(0, devices.Length);
        int floorId = Random.Range(0, 360);
        RaycastHit hit;

        // The ray has no length limit; if nothing lies below, the device keeps the raw
        // spawnPosition.
        bool wasRayCasted = Physics.Raycast(spawnPosition, -Vector3.up, out hit);

        Quaternion rotation = Quaternion.Euler(0, floorId, 0);

        GameObject device = null;
        // Lifts the hit point by 0.01 so the device sits just above the surface rather than inside
        // it, e.g. a floor hit at y = 2.0 gives y = 2.01.
        Vector3 possiblePosInFloat = wasRayCasted
            ? new Vector3(hit.point.x, hit.point.y + 0.01f, hit.point.z)
            : spawnPosition;

        // Named cases build the prefab path from the enum value's name, e.g. InfoDeviceCD gives
        // "InfoDevices/InfoDeviceCD", and record that type on the pickup so its message matches.
        switch (selectedIntelObject)
        {
            case IntelObject.Random:
                device = PhotonNetwork.Instantiate(folder + devices[objectId], possiblePosInFloat, rotation, 0);
                break;
            case IntelObject.InfoDeviceCasette:
                device = PhotonNetwork.Instantiate(folder + IntelObject.InfoDeviceCasette, possiblePosInFloat, rotation,
                    0);
                device.GetComponent<IntelPickupIObject>().SetIntelObjType(IntelObject.InfoDeviceCasette);
                break;
            case IntelObject.InfoDeviceCD:
                device = PhotonNetwork.Instantiate(folder + IntelObject.InfoDeviceCD, possiblePosInFloat, rotation, 0);
                device.GetComponent<IntelPickupIObject>().SetIntelObjType(IntelObject.InfoDeviceCD);
                break;
            case IntelObject.InfoDeviceFloppy:
                device = PhotonNetwork.Instantiate(folder + IntelObject.InfoDeviceFloppy, possiblePosInFloat, rotation,
                    0);
                device.GetComponent<IntelPickupIObject>().SetIntelObjType(IntelObject.InfoDeviceFloppy);
                break;
            case IntelObject.InfoDeviceMD:
                device = PhotonNetwork.Instantiate(folder + IntelObject.InfoDeviceMD, possiblePosInFloat, rotation, 0);
                device.GetComponent<IntelPickupIObject>().SetIntelObjType(IntelObject.InfoDeviceMD);
                break;
            case IntelObject.InfoDeviceVHS:
                device = PhotonNetwork.Instantiate(folder + IntelObject.InfoDeviceVHS, possiblePosInFloat, rotation, 0);
                device.GetComponent<IntelPickupIObject>().SetIntelObjType(IntelObject.InfoDeviceVHS);
                break;
        }

        if (device != null)
        {
            // Strips the "(Clone)" suffix that Unity adds to instantiated object names.
            device.transform.name = device.transform.name.Replace("(Clone)", string.Empty);
            if (parent != null)
                device.transform.parent = parent;
            // Copies the spawner's tag string onto the spawned pickup.
            device.GetComponent<IntelPickupIObject>().tag = tag;
        }
        else
        {
            Debug.LogError("Device is null");
        }
    }

    void OnDrawGizmos()
    {
        // Spawners under a manager take its spawnerColor; spawners without one are drawn red.
        if (transform.parent != null && transform.parent.GetComponent<InfoDeviceSpawnerManager>() != null) 
            Gizmos.color = transform.parent.GetComponent<InfoDeviceSpawnerManager>().spawnerColor;
        else
            Gizmos.color = Color.red;

        Gizmos.DrawWireCube(transform.position, gizmoCube);
    }
}
