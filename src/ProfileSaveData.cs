/*
 * Holds a profile's saved name, story dictionary, and last-played time and date as strings, each
 * tagged with a key and a fallback value, such as "Unnamed profile" for the name.
 */
using System.Runtime.Serialization;using System;using System.Collections.Generic;

[Serializable]
public class ProfileSaveData : SaveData
{
    [SaveSerializedValue("profileName", "Unnamed profile")]
    public string profileName;

    [SaveSerializedValue("globalStoryDictionary", null)]
    public string globalStoryDictionary;

    [SaveSerializedValue("timeLastPlayed", null)]
    public string timeLastPlayed;

    [SaveSerializedValue("dateLastPlayed", null)]
    public string dateLastPlayed;

    public ProfileSaveData()
        : base()
    {
        
    }

    /// <summary>
    /// This signature matches the one .NET serialization uses to rebuild objects; the body is
    /// empty, so all reading is handed to the base class.
    /// </summary>
    public ProfileSaveData(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {

    }
}
