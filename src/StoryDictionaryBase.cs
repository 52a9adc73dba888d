/*
 * Keeps a string-keyed store of story variables, seeded in Awake from the parallel keys and values
 * lists, so every seeded value starts out as a string. Setters store the raw value, and the typed
 * getters parse its ToString text, giving false, 0, 0.0 or an empty string when the key is absent
 * or the text does not parse. A debug OnGUI lists every entry, and two static helpers turn a
 * dictionary into text and back through SaveSerialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryDictionaryBase : Photon.MonoBehaviour
{
    /// <summary>
    /// Assigning StoryDictionary replaces the backing store itself, so later setters and getters
    /// use the assigned dictionary.
    /// </summary>
    public Dictionary<string, object> StoryDictionary { get { return storyDictionary; } set { storyDictionary = value; } }
    [SerializeField] private bool debug = true;
    public List<string> keys = new List<string>();
    public List<string> values = new List<string>();

    protected Dictionary<string, object> storyDictionary = new Dictionary<string, object>();

    protected virtual void Awake()
    {
        for (int i = 0; i < keys.Count; i++)
        {
            // Values pair with keys by index; a repeated key keeps its last value, since
            // SetVariable overwrites.
            SetVariable(keys[i], values[i]);
        }
    }

    public virtual void SetVariable(string key, int value)
    {
        storyDictionary[key] = value;
    }

    public virtual void SetVariable(string key, bool value)
    {
        storyDictionary[key] = value;
    }

    public virtual void SetVariable(string key, float value)
    {
        storyDictionary[key] = value;
    }

    public virtual void SetVariable(string key, string value)
    {
        storyDictionary[key] = value;
    }

    public bool HasKey(string key)
    {
        return storyDictionary.ContainsKey(key);
    }

    public bool GetBool(string key)
    {
        bool boolValue;
        // Because the text is parsed, a stored bool and a stored string such as "true" or "True"
        // both read as true.
        if (storyDictionary.ContainsKey(key) && storyDictionary[key] != null && bool.TryParse(storyDictionary[key].ToString(), out boolValue))
        {
            return boolValue;
        }
        return false;
    }

    public int GetInt(string key)
    {
        int intValue;
        if (storyDictionary.ContainsKey(key) && Int32.TryParse(storyDictionary[key].ToString(), out intValue))
        {
            return intValue;
        }
        return 0;
    }

    public float GetFloat(string key)
    {
        float floatValue;
        if (storyDictionary.ContainsKey(key) && float.TryParse(storyDictionary[key].ToString(), out floatValue))
        {
            return floatValue;
        }
        return 0.0f;
    }

    public string GetString(string key)
    {
        if (storyDictionary.ContainsKey(key))
        {
            return storyDictionary[key].ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Hands the stored value's text to parsingFunc, so the caller decides the format; an absent
    /// key gives default(T) without calling it.
    /// </summary>
    public T GetVariable<T>(string key, Func<string, T> parsingFunc)
    {
        if (storyDictionary.ContainsKey(key))
        {
            var variableValue = parsingFunc(storyDictionary[key].ToString());
            return variableValue;
        }
        return default(T);
    }

    void OnGUI()
    {
        if (debug)
        {
            foreach (KeyValuePair<string, object> item in storyDictionary)
            {
                GUILayout.Label("Key: " + item.Key + " value: " + item.Value);
            }
        }
    }

    public static string SerializeStoryDictionary(Dictionary<string, object> dictionaryToSerialize, string serializationName)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        SaveSerialization.AppendDictionary(ref sb, serializationName, dictionaryToSerialize);
        return sb.ToString();
    }

    public static Dictionary<string, object> DeserializeStoryDictionary(string encodedStoryDictionary, string serializationName)
    {
        var saveData = SaveSerialization.DecodeSaveData(encodedStoryDictionary);
        return SaveSerialization.ParseStoryDictionary(saveData, serializationName);
    }
}
