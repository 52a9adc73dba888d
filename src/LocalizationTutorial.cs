/*
 * Loads tutorial text from LocalizationManager's stored XML into two maps: objective elements
 * keyed by their id attribute, and every other element keyed by name. TryGetLocalizedData looks
 * for a mode-specific variant of a key before trying the plain key.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationTutorial : MonoBehaviour
{

    const string KEYBIND_ENCODE_TAG_ENTER = "[input]";
    const string KEYBIND_ENCODE_TAG_EXIT = "[/input]";

    const string MODE_SUFFIX_SP = "Singleplayer";
    const string MODE_SUFFIX_MP = "Multiplayer";

    public static LocalizationTutorial instance;

    /// <summary>
    /// Both maps are created here and only cleared on reload, so they stay the same objects across
    /// loads.
    /// </summary>
    Dictionary<string, string> localizedData = new Dictionary<string, string>();
    public Dictionary<string, string> LocalizedObjectives { get { return localizedObjectives; } }
    Dictionary<string, string> localizedObjectives = new Dictionary<string, string>();

    protected void Awake()
    {
        instance = this;
    }

    public string TryGetLocalizedData(string key)
    {
        string toReturn;
        // For key Intro it tries IntroSingleplayer in single-player and IntroMultiplayer
        // otherwise, then plain Intro. If all of these miss, it logs an error and returns an empty
        // string.
        if (!localizedData.TryGetValue(key + (GameInfo.IsSingle() ? MODE_SUFFIX_SP : MODE_SUFFIX_MP), out toReturn))
            if (!localizedData.TryGetValue(key, out toReturn))
            {
                Debug.LogError("Localization string not found: " + key);
                toReturn = string.Empty;
            }
        return toReturn;
    }

    public void LoadDictionary()
    {
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedTutorialXML);
        localizedData.Clear();
        localizedObjectives.Clear();

        XmlElement b_Root = m_xmlDoc.DocumentElement;
        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            if (childLoop.NodeType == XmlNodeType.Comment) continue;
            if (childLoop.Name == "objective")
            {
                // An objective with no id attribute throws here. A repeated id keeps the first
                // text and logs an error.
                string id = childLoop.Attributes["id"].Value;
                if (!localizedObjectives.ContainsKey(id))
                    localizedObjectives.Add(childLoop.Attributes["id"].Value, childLoop.InnerText);
                else
                    Debug.LogError("You are adding " + id + " twice, check the XML for the id tags");
            }
            else
            {
                // Add throws on a repeated element name, which ends the load partway through.
                localizedData.Add(childLoop.Name, childLoop.InnerText);
            }
        }
    }
}
