/*
 * Parses the prompt XML text held by LocalizationManager into a map from each child's element name
 * to its inner text. The virtual members let a subclass replace the setup or the loading.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationPrompts : MonoBehaviour {

	protected Dictionary<string, string> localized_Data;

    public static LocalizationPrompts instance;
    public Dictionary<string, string> Localized_Data
    {
        get { return localized_Data; }
    }

    protected virtual void Awake()
    {
        instance = this;
    }

    public virtual void LoadDictionary()
    {
        // A new dictionary is made on each load, so references taken from Localized_Data before a
        // reload keep the old strings.
        localized_Data = new Dictionary<string, string>();
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedPromptXML);
        localized_Data.Clear();

        XmlElement b_Root = m_xmlDoc.DocumentElement;

        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            // Comments are skipped. For a repeated element name the first text is kept and the
            // repeat is only logged.
            if (childLoop.NodeType == XmlNodeType.Comment) continue;

            if (localized_Data.ContainsKey(childLoop.Name))
                Debug.LogError("localized_Data.Name 1 repeated: " + childLoop.Name);
            else
                localized_Data.Add(childLoop.Name, childLoop.InnerText);
        }
    }
}
