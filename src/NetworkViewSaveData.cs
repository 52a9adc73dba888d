/*
 * Saves and restores network view node state in a mission save. On save, each non-null node in
 * NetworkViewLayout writes its own record into MissionSaveData, and the IDs of the remote modem
 * nodes are listed. On load, each saved record is matched back to a live node by id, the same
 * records are forwarded to other players in multiplayer, and remote access is rebuilt from the
 * saved IDs. The static instance is assigned in Awake, so callers can reach it only after this
 * component has woken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keys used in the serialized per-node records; this class reads only id, to pair a record with a
/// live node.
/// </summary>
public enum NetworkViewIconSavedData
{
    objectName,
    icon,
    position,
    currentState,
    markers,
    visibility,
    turret,
    connections,
    id
}

public class NetworkViewSaveData : MonoBehaviour
{
    /// <summary>
    /// Used to keep a reference to the NetWorkViewSaveData instance
    /// </summary>
    public static NetworkViewSaveData instance;

    void Awake()
    {
        // If several of these components wake, the last one to run Awake becomes the instance.
        instance = this;
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Used to Save data from the NetworkView
    /// </summary>
    /// <param name="data"></param>
    public void SaveNetworkViewIconData(ref MissionSaveData data)
    {
        for (int i = 0; i < NetworkViewLayout.instance.listNetworkNodes.Count; i++)
        {
            if (NetworkViewLayout.instance.listNetworkNodes[i] != null)
            {
                NetworkViewLayout.instance.listNetworkNodes[i].SaveData(ref data);
            }
        }

        for (int i = 0; i < NetworkViewLayout.instance.RemoteModemList.Count; i++)
        {
            if(NetworkViewLayout.instance.RemoteModemList[i] != null)
            {
                // Only IDs are stored; loading resolves each one back to a node by id.
                data.remoteModemIds.Add(NetworkViewLayout.instance.RemoteModemList[i].id);
            }
        }
    }

    /// <summary>
    /// Used to Load NetWorkViewData
    /// </summary>
    /// <param name="data"></param>
    public void LoadNetworkViewIconData(MissionSaveData data)
    {
        var loadedData = data.networkViewIconInfo;
        // The saved version string is parsed so that each node's LoadData can handle records
        // written by older versions.
        SyncNetworkViewData(loadedData, GameVersionUtil.StringToGV(data.gameVersion));

        //Syncs the network view icon data if game is multiplayer
        if (GameInfo.IsMulti())
        {
            // Other clients receive the raw node records as a byte array, plus the version as an
            // int, rather than the whole save.
            SaveManager.instance.photonView.RPC("SyncNetworkViewIconData", PhotonTargets.Others, MiscUtils.ObjectToByteArray(loadedData, true), (int)GameVersionUtil.StringToGV(data.gameVersion));
        }

        // Saves whose game version is below 8 skip this block, so their remoteModemIds list is
        // never read.
        if ((int)GameVersionUtil.StringToGV(data.gameVersion) >= 8)
        {
            // An exception stops the remaining IDs and is logged; nodes already given remote
            // access keep it.
            try
            {
                for (var index = 0; index < data.remoteModemIds.Count; index++)
                {
                    // An ID with no matching node yields null, which is logged below, and the loop
                    // continues.
                    var node = NetworkViewLayout.instance.listNetworkNodes.FirstOrDefault(n => n.id == data.remoteModemIds[index]);
                    if (node != null)
                    {
                        NetworkViewLayout.instance.AddRemoteAccess(node);
                    }
                    else
                    {
                        Debug.LogError("node shouldn't be null! Id was: " + data.remoteModemIds[index]);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }

    /// <summary>
    /// Synchronizes all of the network info icons
    /// </summary>
    /// <param name="loadedData">the loaded data from the SaveData class</param>
    public void SyncNetworkViewData(List<string> loadedData, GameVersion version)
    {
        Debug.Log("SyncData " + loadedData.Count);
        List<NetworkViewIconInfo> nvLayout = NetworkViewLayout.instance.listNetworkNodes;

        for (int i = 0; i < loadedData.Count; i++)
        {
            var loadedNodeInfo = SaveSerialization.DecodeSaveData(loadedData[i]);
            // Every record must contain an id key, since it is read through the indexer without a
            // check.
            string nodeId = loadedNodeInfo[NetworkViewIconSavedData.id.ToString()];

            // If two nodes share an id, the first in layout order receives the record; a record
            // with no match is logged and skipped.
            var netWorkIconInfo = nvLayout.Where(x => x.id == nodeId).FirstOrDefault();

            if (netWorkIconInfo != null)
            {
                netWorkIconInfo.LoadData(loadedNodeInfo, version);
            }
            else
            {
                ProdLog.Log("NetworkViewIconInfo of id: " + nodeId + " was not found!");
            }
        }
    }
}
