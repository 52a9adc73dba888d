/*
 * Static helpers that pick nodes from the NetworkViewLayout button list: all nodes, nodes of given
 * types, a random node of five playable types, or a random node that is neither a connector, a
 * firewall nor a given node. An empty list is only logged, so the random pickers need at least one
 * candidate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class LegalNodes :MonoBehaviour
{
    public static List<NetworkViewIconInfo> GetAllNetworkViewNodes()
    {
        NetworkViewLayout networkview = FindNetworkViewHelper.GetNetworkviewLayout();
        // An empty list is logged but still returned.
        if(networkview.GetNetworkViewButtonsList().Count==0)
        {
            Debug.LogError("Watch out... The network button count seems to be empty.");
        }
        return networkview.GetNetworkViewButtonsList();

    }
    public static List<NetworkViewIconInfo> GetNetworkViewNodeOfType(List<NetWorkViewTypeIcons> networkIconType)
    {
        NetworkViewLayout networkview = FindNetworkViewHelper.GetNetworkviewLayout();
        if (networkview.GetNetworkViewButtonsList().Count == 0)
        {
            Debug.LogError("Watch out... The network button count seems to be empty.");
        }
        List<NetworkViewIconInfo> types = new List<NetworkViewIconInfo>();
         types.Clear();
        for (int i = 0; i < networkIconType.Count; i++)
        {
          // ToList runs the filter at once, so each pass uses the current i; a type listed twice
          // adds its nodes twice.
          IEnumerable<NetworkViewIconInfo> addNewTypes = networkview.GetNetworkViewButtonsList().Where(networkType => networkType.type == networkIconType[i]);
          types.AddRange(addNewTypes.ToList());
            
        }
        return types;
    }

    public static NetworkViewIconInfo GetRandomLegalNode()
    {
        List<NetWorkViewTypeIcons> types = new List<NetWorkViewTypeIcons>();

        types.Add(NetWorkViewTypeIcons.FirewallLock);
        types.Add(NetWorkViewTypeIcons.Server);
        types.Add(NetWorkViewTypeIcons.Domain);
        types.Add(NetWorkViewTypeIcons.PC);
        types.Add(NetWorkViewTypeIcons.PCOff);
        
        List<NetworkViewIconInfo> legalNode = GetNetworkViewNodeOfType(types);

        // The integer Range excludes its upper bound, giving an index from 0 to Count-1.
        int rNode = UnityEngine.Random.Range(0, legalNode.Count);

        NetworkViewIconInfo node = legalNode[rNode];

        return node;

    }

    public static NetworkViewIconInfo GetRandomNonConnectorNode(NetworkViewIconInfo hackerNode)
    {
        NetworkViewLayout networkview = FindNetworkViewHelper.GetNetworkviewLayout();
        if (networkview.GetNetworkViewButtonsList().Count == 0)
        {
            Debug.LogError("Watch out... The network button count seems to be empty.");
        }

        List<NetworkViewIconInfo> nonLimitedNodes = new List<NetworkViewIconInfo>();

        // Excludes connectors, firewalls and the given node, such as the hacker's current node.
        IEnumerable<NetworkViewIconInfo> addNodes = networkview.GetNetworkViewButtonsList().Where(networkNode => networkNode.type != NetWorkViewTypeIcons.Connector && networkNode.type != NetWorkViewTypeIcons.Firewall && networkNode != hackerNode);
        nonLimitedNodes.AddRange(addNodes.ToList());
       
        int rNode = UnityEngine.Random.Range(0, nonLimitedNodes.Count);

        NetworkViewIconInfo node = nonLimitedNodes[rNode];

        return node;
    }

  
   
}
