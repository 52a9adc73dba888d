/*
 * Holds one link element read from the XML: the guids of the two nodes it joins and of the
 * connector on each side. Helpers read the far end from either side.
 */
using System.Xml;
using UnityEngine;

public class CNodeLink
{
    public CNodeLink(XmlNode node, CNodeStructure nodeStructure)
    {
        // All four attributes must be present; for a missing one the indexer returns null and
        // reading .Value throws.
        Node1Guid = node.Attributes["node1"].Value;
        Node2Guid = node.Attributes["node2"].Value;
        Connector1Guid = node.Attributes["connector1"].Value;
        Connector2Guid = node.Attributes["connector2"].Value;
        _nodeStructure = nodeStructure;
    }

    public static bool IsValidLinkNode(XmlNode node)
    {
        return node.Name == "Link";
    }

    public string Node1Guid { get; private set; }
    public string Node2Guid { get; private set; }
    public string Connector1Guid { get; private set; }
    public string Connector2Guid { get; private set; }

    public bool HasNodeGuid(string guid)
    {
        return Node1Guid == guid || Node2Guid == guid;
    }

    public string GetOtherNodeGuid(string guid)
    {
        // Any guid other than Node1Guid yields Node1Guid, even one that is on neither end. The
        // connector lookup below works the same way.
        if (guid == Node1Guid)
        {
            return Node2Guid;
        }

        return Node1Guid;
    }

    public string GetOtherConnectorGuid(string guid)
    {
        if (guid == Connector1Guid)
        {
            return Connector2Guid;
        }

        return Connector1Guid;
    }

    public bool HasConnectorGuid(string guid)
    {
        return Connector1Guid == guid || Connector2Guid == guid;
    }

    CNodeStructure _nodeStructure;
}
