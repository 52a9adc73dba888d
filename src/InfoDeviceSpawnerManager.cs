/*
 * Places a limited number of intel devices at random among the InfoDeviceSpawner children of this
 * object, creating each through InfoDeviceSpawner.CreateInfoDevice and parenting it here.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class InfoDeviceSpawnerManager : MonoBehaviour
{
    public Color spawnerColor = Color.red;
    public int noRandomPlacedDevices = 10;

    void Awake()
    {
        if (transform.tag != "InfoDeviceSpawner")
        {
            transform.tag = "InfoDeviceSpawner";
        }
    }

    public void RandomlyInstantiateInfoDevices()
    {
        List<InfoDeviceSpawner> spawnLocations = new List<InfoDeviceSpawner>(GetComponentsInChildren<InfoDeviceSpawner>());

        int noDevices = 0;
        // Picks spawners without replacement because each chosen one is destroyed and removed from
        // the list. With 15 children and noRandomPlacedDevices at 10 it places 10 devices; with 4
        // children it places only 4.
        while (spawnLocations.Count > 0 && noDevices < noRandomPlacedDevices)
        {
            int index = Random.Range(0, spawnLocations.Count);
            InfoDeviceSpawner.CreateInfoDevice(spawnLocations[index].selectedIntelObject,
                spawnLocations[index].transform.position,
                spawnLocations[index].tag,
                transform);
            Destroy(spawnLocations[index].gameObject); 
            spawnLocations.RemoveAt(index);
            noDevices++;

            MiscUtils.RegisterWhileLoop(this);
        }
    }
}
