/*
 * Parses the KBE XML text held by LocalizationManager into a map from each child's guid attribute
 * to its inner text.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationKBE_Backend : MonoBehaviour {

    Dictionary<string,string> localized_Data;
    public static LocalizationKBE_Backend instance;
    Dictionary<string, string> KBElanguageDictionary;
	void Awake () {
        instance = this;
	}

	public Dictionary<string, string> Localized_Data
    {
        get { return localized_Data; }
    }
    public void LoadKBELanguageDictionary()
    {
        localized_Data = new Dictionary<string, string>();
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedKBEXML);
        localized_Data.Clear();

        XmlElement b_Root = m_xmlDoc.DocumentElement;

        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            // Children with no attributes, such as comments, or with no guid attribute are
            // skipped.
            if (childLoop.Attributes != null && childLoop.Attributes["guid"] != null)
            {
                // Add throws when a guid appears twice, so one duplicate stops the whole load.
                localized_Data.Add(childLoop.Attributes["guid"].Value, childLoop.InnerText);
            }
        }
    }
}
