/*
 * Maps each child element's id attribute to its inner text for the network view. The instance path
 * fills a kept dictionary from the text LocalizationManager stores, and the static path fills a
 * fresh dictionary read straight from the resource. The static path needs neither this component
 * nor LocalizationManager.instance.
 */
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class LocalizationNetworkViewIcons : MonoBehaviour {

    Dictionary<string, string> localized_Data;
    public static LocalizationNetworkViewIcons instance;
    void Awake()
    {
        instance = this;
    }
    public Dictionary<string, string> Localized_Data
    {
        get { return localized_Data; }
    }


    public static Dictionary<string, string> GetLocalizationDictionary()
    {
        return GetDictionary();
    }

    public Dictionary<string, string> LoadDictionary()
    {
        // The dictionary object is created once and only cleared on later reloads, so callers
        // holding the returned reference see those reloads.
        if (localized_Data == null)
        {
            localized_Data = new Dictionary<string, string>();
        }
            
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedNetworkViewXML);
        XmlElement b_Root = m_xmlDoc.DocumentElement;
        localized_Data.Clear();

        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            if (childLoop.Attributes != null && childLoop.Attributes["id"] != null)
            {
                // Add throws when two children share an id; children with no attributes or no id
                // are skipped.
                localized_Data.Add(childLoop.Attributes["id"].Value, childLoop.InnerText);
            }
        }
        return localized_Data;
    }

    public static Dictionary<string, string> GetDictionary()
    {
        // Built anew on each call and never stored, so every call parses the resource again.
        Dictionary<string, string> localized_Data = new Dictionary<string, string>();
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;

        m_xmlDoc.LoadXml(LocalizationManager.GetNetworkXML().text);
        XmlElement b_Root = m_xmlDoc.DocumentElement;
        localized_Data.Clear();

        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            if (childLoop.Attributes != null && childLoop.Attributes["id"] != null)
            {
                localized_Data.Add(childLoop.Attributes["id"].Value, childLoop.InnerText);
            }
        }
        return localized_Data;
    }
}
