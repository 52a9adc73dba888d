/*
 * Stores, per dictionary key, the list of mission numbers finished in one play style as a string
 * such as "Missions:1,3" in the global story dictionary. TryAdd appends a number only if it is not
 * there yet. FinishedMissions parses the string back, and HasFinishedAllMissions checks it against
 * every story-line mission.
 */
using System.Text;
using UnityEngine;
using System.Linq;

public static class TrackingSerialization
{
    const string GLOBAL_DIC_VAL_PREFIX = "Missions:";
    const char STYLE_SEPARATOR_CHAR = ',';

    /// <summary>
    /// Strips the "Missions:" prefix and splits on commas, so "Missions:1,3" becomes missions 1 and
    /// 3; an empty or missing value gives an empty array.
    /// </summary>
    public static MissionNumber[] FinishedMissions(string key)
    {
        string serializedOld = GlobalStoryDictionary.instance.GetString(key);
        if (!string.IsNullOrEmpty(serializedOld))
        {
            serializedOld = serializedOld.Remove(0, GLOBAL_DIC_VAL_PREFIX.Length);
            var parse = Parse(serializedOld);
            MissionNumber[] asInt = new MissionNumber[parse.Length];
            for (int i = 0; i < parse.Length; i++)
            {
                int l = int.Parse(parse[i]);
                asInt[i] = new MissionNumber(l);
            }
            return asInt;
        }
        else
        {
            return new MissionNumber[0];
        }
    }

    static string[] Parse(string str)
    {
        str = str.Trim();
        return str.Split(STYLE_SEPARATOR_CHAR);
    }

    public static bool ContainsValue(string key, MissionNumber missionNumber)
    {
        MissionNumber[] styles = FinishedMissions(key);
        return styles.Any(mission => mission.Value == missionNumber.Value);
    }

    /// <summary>
    /// The first entry writes the prefix and later entries a comma. For example, adding 4 to
    /// "Missions:1,3" stores "Missions:1,3,4", and adding 2 to an empty value stores "Missions:2".
    /// </summary>
    public static void TryAdd(string key, MissionNumber missionNumber)
    {
        if (ContainsValue(key, missionNumber))
        {
            return;
        }

        string serializedOld = GlobalStoryDictionary.instance.GetString(key);
        if (!string.IsNullOrEmpty(serializedOld))
        {
            serializedOld += STYLE_SEPARATOR_CHAR;
        }
        else
        {
            serializedOld += GLOBAL_DIC_VAL_PREFIX;
        }
        serializedOld += missionNumber.Value;

        GlobalStoryDictionary.instance.SetVariable(key, serializedOld);
    }

    /// <summary>
    /// Returns false at the first story-line mission missing from the list; extra missions in the
    /// list do not matter.
    /// </summary>
    public static bool HasFinishedAllMissions(string key)
    {
        MissionNumber[] styles = FinishedMissions(key);
        foreach (int storyLineMission in GameInfoHelper.StoryLineMissionNumbers)
        {
            if (!styles.Any(finishedMission => finishedMission.Value == storyLineMission))
            {
                return false;
            }
        }
        return true;
    }
}
