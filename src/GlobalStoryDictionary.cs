/*
 * Holds one profile-wide story dictionary behind a static instance and converts it to and from a
 * string in the profile save data. Saving and loading both pass the same enum member name to the
 * shared serialize and deserialize helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using EnumOptimization.Generics;

// _______________________________ GLOBAL STORY DICTIONARY

public class GlobalStoryDictionary : StoryDictionaryBase
{

    public static GlobalStoryDictionary instance;

	public enum SavedGlobalStoryDict
	{
		globalDictionary,
	};

    protected override void Awake()
    {
        base.Awake();
        // The static field is assigned in Awake, so it stays unset until then, and if several
        // components exist the one that wakes last is kept.
        instance = this;
    }

    public static string SerializeGlobalDictionary(Dictionary<string, object> dictionary)
    {
        // The enum member's name is the key given to the serializer; LoadData passes the same
        // name, so the two must stay matched.
        return SerializeStoryDictionary(dictionary, Enum<SavedGlobalStoryDict>.ToString(SavedGlobalStoryDict.globalDictionary));
    }

    // _______________________________ Save Data

    public void SaveData(ref ProfileSaveData data)
    {
        data.globalStoryDictionary = SerializeGlobalDictionary(storyDictionary);
    }

    public void LoadData(ProfileSaveData data)
    {
        // A null or empty saved string leaves the current dictionary as it is.
        if (!string.IsNullOrEmpty(data.globalStoryDictionary))
        {
            storyDictionary = DeserializeStoryDictionary(data.globalStoryDictionary, Enum<SavedGlobalStoryDict>.ToString(SavedGlobalStoryDict.globalDictionary));
        }
    }
}
