using System.Xml;
using System.Collections.Generic;

using UnityEngine;

public class LocalizationGUI : MonoBehaviour {

    // possible result of comparing current mission and the one written in the xml tag
    public enum MissionProgressComparison
    {
        /// <summary>
        /// Returned when either name lacks the "Mission" prefix.
        /// </summary>
        NotValid = 0,   // Not valid
        Further = 1,    // if the tag level is before the current level
        Equal = 2,      // same level
        Before = 3// This is the remaining scenario, tag level is after current level. As it is already incrementing the player progress, it should not be taken into account
    };
	protected Dictionary<string, string> localized_Data;

    public static LocalizationGUI instance;
    public Dictionary<string, string> Localized_Data
    {
        get { return localized_Data; }
    }
    
    protected void Awake()
    {
        instance = this;
    }

    public void LoadDictionary()
    {
        localized_Data = new Dictionary<string, string>();
        XmlDocument m_xmlDoc = new XmlDocument();
        m_xmlDoc.XmlResolver = null;
        m_xmlDoc.LoadXml(LocalizationManager.instance.CurrentLocalizedGUIXML);
        localized_Data.Clear();

        XmlElement b_Root = m_xmlDoc.DocumentElement;
    
        foreach (XmlNode childLoop in b_Root.ChildNodes)
        {
            // Comments are skipped here, since they have no attributes or usable name.
            if (childLoop.NodeType == XmlNodeType.Comment) continue;

			MissionProgressComparison missionComparison = MissionProgressComparison.NotValid;

            if (childLoop.Attributes["mission"] != null)
            {
                // The current scene is compared with the tag's mission; only entries for this
                // mission or earlier ones are kept.
                missionComparison = IsLevelAFurtherThanLevelB(Application.loadedLevelName, childLoop.Attributes["mission"].Value);
                if (missionComparison == MissionProgressComparison.NotValid && childLoop.Attributes["mission"].Value == "Mission00_Mexico")
                {
                    // Mission00_Mexico entries are always kept, even when the current scene is not
                    // a "Mission" level.
                    missionComparison = MissionProgressComparison.Further; // we need this, in the tutorial, intro changes are the first thing that is blocked and the comparison is out of logic
                }
            }

            // Entries without a mission attribute are always kept; entries for later missions are
            // left out, so their key is missing here.
            if (childLoop.Attributes["mission"] == null || missionComparison == MissionProgressComparison.Further || missionComparison == MissionProgressComparison.Equal)
            {
                if (!localized_Data.ContainsKey(childLoop.Name))
                {
                    localized_Data.Add(childLoop.Name, childLoop.InnerText);
                }
                else
                {
                    // The first occurrence wins; later duplicates are only logged.
                    Debug.LogError("GUI xml contains two or more of the same tags " + childLoop.Name);
                }
            }
        }
    }

    // Returns if the specified level is further in progress than the one that has been passed as argument
    static MissionProgressComparison IsLevelAFurtherThanLevelB(string levelA, string levelB)
    {
        // Both names must start with "Mission", or the result is NotValid.
        if (levelA.StartsWith("Mission") && levelB.StartsWith("Mission"))
        {
            {
                int missionNumA = GetNumberFromMissionName(levelA);
                int missionNumB = GetNumberFromMissionName(levelB);

                if (missionNumA > missionNumB)
                {
                    return MissionProgressComparison.Further;
                }
                else if (missionNumA == missionNumB)
                {
                    return MissionProgressComparison.Equal;
                }
                else if (missionNumA < missionNumB)
                {
                    return MissionProgressComparison.Before;
                }
            }
        }

        return MissionProgressComparison.NotValid;
    }

    static int GetNumberFromMissionName(string missionName)
    {
        // numbers are got from "MissionXX_MissionName", where XX is the level number represented on the name
        string missionNum = missionName.Split('_')[0];
        // remove "Mission" string
        missionNum = missionNum.Replace("Mission", string.Empty);
        // For "Mission03_City" this gives 3; a name without a number after "Mission" makes
        // int.Parse throw.
        return int.Parse(missionNum);
    }

    /// <summary>
    /// Returns a localized text based on a given id
    /// </summary>
    public string GetLocalizedText(string id)
    {
        // Missing ids log an error and return an empty string, not an exception.
        if (Localized_Data.ContainsKey(id))
        {
            return Localized_Data[id];
        }

        Debug.LogError("ERROR: Id " + id + " nor found in Localization GUI xml");
        return string.Empty;
    }
}
