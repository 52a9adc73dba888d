/*
 * Builds the conversation lookup from the XML text LocalizationManager currently holds, mapping
 * each element's first attribute value to its inner text.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationConversation : MonoBehaviour {

    Dictionary<string, string> localized_Data;
    public static LocalizationConversation instance;
	void Awake () {
        instance = this;
	}
	public Dictionary<string, string> Localized_Data
    {
        get { return localized_Data; }
    }

    public void LoadSource()
    {
        localized_Data = new Dictionary<string, string>();
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedConvXML);
        localized_Data.Clear();

        XmlElement b_Root = m_xmlDoc.DocumentElement;

        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            XmlNode inode = childLoop;
            // Comments and other non-element children are skipped, and each element that is kept
            // must carry at least one attribute.
            if (inode.NodeType != XmlNodeType.Element)
                continue;
            // Indexer assignment rather than Add, so a repeated key overwrites the earlier one and
            // the last element wins.
            localized_Data[inode.Attributes[0].Value] = inode.InnerText;
        }
    }
}
