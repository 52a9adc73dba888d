/*
 * Finds the ids of nodes linked to a given node in an XML document whose Link elements carry
 * node1, node2, connector1 and connector2 attributes. GetConnectedNodesIds queries both attribute
 * positions with XPath, reorients each match so the given node is the "from" side, and returns the
 * far-end ids. ToXPathLiteral quotes the id so any characters can be embedded in those queries.
 */
using System.Collections.Generic;
using System.Xml;

public static class LinksNodeHelper
{
	/// <summary>
	/// Holds one link seen from the queried node's side; only nodeTo is read afterwards, and
	/// targetNode is left null by the four-argument constructor used here.
	/// </summary>
	private struct LinkOutput
	{
		public string nodeFrom;
		public string nodeTo;
		public string connectorFrom;
		public string connectorTo;
		public XmlNode targetNode;

		public LinkOutput(string nodeFrom, string nodeTo, string connectorFrom, string connectorTo) : this(nodeFrom, nodeTo, connectorFrom, connectorTo, null)
		{
		}

		public LinkOutput(string nodeFrom, string nodeTo, string connectorFrom, string connectorTo, XmlNode targetNode)
		{
			this.nodeFrom = nodeFrom;
			this.nodeTo = nodeTo;
			this.connectorFrom = connectorFrom;
			this.connectorTo = connectorTo;
			this.targetNode = targetNode;
		}
	}

	public static List<string> GetConnectedNodesIds(XmlDocument xml, string nodeId)
    {
        List<LinksNodeHelper.LinkOutput> linkOutputs = new List<LinksNodeHelper.LinkOutput>();
        List<string> ids = new List<string>();

        // "//" searches the whole document, so Link elements at any depth match; results come in
        // document order.
        XmlNodeList xmlNodeList1 = ((XmlNode)xml.DocumentElement).SelectNodes("//Link[@node1=" + ToXPathLiteral(nodeId) + "]");
        XmlNodeList xmlNodeList2 = ((XmlNode)xml.DocumentElement).SelectNodes("//Link[@node2=" + ToXPathLiteral(nodeId) + "]");
        foreach (XmlNode xmlNode in xmlNodeList1)
        {
            linkOutputs.Add(new LinksNodeHelper.LinkOutput(xmlNode.Attributes["node1"].Value, xmlNode.Attributes["node2"].Value, xmlNode.Attributes["connector1"].Value, xmlNode.Attributes["connector2"].Value));
        }
        // Matches on node2 are stored with both node and connector pairs swapped so nodeTo is
        // always the far end. A link with the queried id in both node1 and node2 matches both
        // queries, so its id is returned twice.
        foreach (XmlNode xmlNode in xmlNodeList2)
        {
            linkOutputs.Add(new LinksNodeHelper.LinkOutput(xmlNode.Attributes["node2"].Value, xmlNode.Attributes["node1"].Value, xmlNode.Attributes["connector2"].Value, xmlNode.Attributes["connector1"].Value));
        }

        // Ids are not deduplicated; node1 matches come before node2 matches. An empty list means
        // no links, while a Link missing any of the four attributes throws a
        // NullReferenceException above.
        for (int i = 0; i < linkOutputs.Count; i++)
        {
            ids.Add(linkOutputs[i].nodeTo);
        }

        return ids;
    }

	/// <summary>
	/// XPath 1.0 string literals have no escape character, so the quote style is chosen by content.
	/// With both kinds present, a'b"c becomes concat('a',"'",'b"c').
	/// </summary>
	private static string ToXPathLiteral(string value)
    {
        if (value == null)
        {
            return "''";
        }
        if (!value.Contains("'"))
        {
            return "'" + value + "'";
        }
        if (!value.Contains("\""))
        {
            return "\"" + value + "\"";
        }
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }
}
