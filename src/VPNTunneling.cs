/*
 * Tracks which remote-modem node is the current VPN node and cycles through the modem list. Awake
 * sets the static instance and an empty list. Start replaces that list with the layout's
 * RemoteModemList and picks its first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class VPNTunneling : MonoBehaviour {
    public static VPNTunneling instance;
    public NetworkViewIconInfo currentVPNNode;

    private List<NetworkViewIconInfo>homeNodeList;

    public List<NetworkViewIconInfo> HomeNodeList {
		get { return homeNodeList; }
    }

    void  Awake (){
        instance = this;
        homeNodeList = new List<NetworkViewIconInfo>();
    }

    // Use this for initialization
    void Start () {
        homeNodeList = NetworkViewLayout.instance.RemoteModemList;
        if(homeNodeList.Count > 0)
        {
            currentVPNNode = homeNodeList[0];
        }
    }

    public NetworkViewIconInfo GetNextVPNNode(NetworkViewIconInfo currentNode)
    {
        // Every path indexes the list, so at least one modem is required.
        if (currentVPNNode != null)
        {
            if(homeNodeList.Contains(currentVPNNode))
            {
                currentVPNNode = GetNextVPNNode();

                // Skips the caller's own node. With [A, B, C], current A and currentNode B, the
                // first advance gives B, so a second advance gives C.
                if (currentVPNNode == currentNode)
                {
                    currentVPNNode = GetNextVPNNode();
                }
            }
            else
            {
                // A current node that is no longer listed restarts the cycle at the first entry.
                currentVPNNode = homeNodeList[0];
            }
        }
        else
        {
            if (homeNodeList.Count > 1)
            { 
                // With no current node, the second entry is chosen when one exists.
                currentVPNNode = homeNodeList[1];
            }
            else
            {
                currentVPNNode = homeNodeList[0];
            }
        }

        return currentVPNNode;
    }

    //get the next VPN node in the list
    private NetworkViewIconInfo GetNextVPNNode()
    {
        int numberOfVPNNodes = homeNodeList.Count;
        int currentIndex = homeNodeList.IndexOf(currentVPNNode);
        // Wraps around the list. With three nodes and index 2, the next index is 0.
        int nextIndex = (currentIndex + 1) % numberOfVPNNodes;

        return homeNodeList[nextIndex];
    }

   
}
