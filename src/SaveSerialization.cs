/*
 * Encodes save data as one flat string of key=value; entries and decodes it back into a
 * SaveDictionary. Collections are flattened into numbered keys: a list named Foo becomes FooCount,
 * Foo0, Foo1 and so on, and dictionary entries add Key and Value suffixes. Vectors and quaternions
 * pack their components with '|' in the invariant culture. Key names are built in shared static
 * builders, so a call that nests another call using the same builder overwrites the key it is
 * building.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Globalization;


public static class SaveSerialization
{
    public const string TRUE = "true";
    public const string NULL = "null";
    /// <summary>
    /// Every entry ends with this character, so splitting a well-formed string leaves one empty
    /// piece at the end.
    /// </summary>
    public const char DELIMETER = ';';
    /// <summary>
    /// Values must contain neither ';' nor '=', because decoding splits on both and keeps only the
    /// text between the first and second '='.
    /// </summary>
    public const char KEYVAL_DELIMETER = '=';
    public const char X = 'X';
    public const char Y = 'Y';
    public const char Z = 'Z';
    public const char W = 'W';
    public const string KEY = "Key";
    public const string VALUE = "Value";
    public const string COUNT = "Count";
    public const char VECQUAT_DELIMETER = '|';
    public const string VECQUAT_DELIMETER_STR = "|";
    public static readonly CultureInfo DefaultCultureInfo = CultureInfo.InvariantCulture;

    /// <summary>
    /// Scratch builder for key names and encoded vectors. Callers take its ToString right away, so
    /// the builder can be cleared again afterwards.
    /// </summary>
    static readonly StringBuilder _sb = new StringBuilder();

    #region Usage Builders
    /// <summary>
    /// The common builder for usage between the Monobehavior object
    /// specific serialization (constantly appended), and the temporary 
    /// objects to do stuff like serializing character memory.
    /// </summary>
    static readonly StringBuilder _sb_public = new StringBuilder();
    static readonly StringBuilder _sb_dict = new StringBuilder();
    /// <summary>
    /// Separate from _sb_dict, so AppendKeyValuePair can build its Key and Value names while
    /// AppendDictionary is iterating.
    /// </summary>
    static readonly StringBuilder _sb_kvp = new StringBuilder();
    static readonly StringBuilder _sb_objective = new StringBuilder();
    #endregion

    /// <summary>
    /// There is only one public builder, so a second call empties whatever the first caller was
    /// still building.
    /// </summary>
    public static StringBuilder GetNewSerializer()
    {
        _sb_public.Clear();
        return _sb_public;
    }

    public static SaveDictionary DecodeSaveData(object obj)
    {
        return DecodeSaveData((string)obj);
    }

    /// <summary>
    /// An empty or null input logs an error and returns an empty dictionary. An exception partway
    /// through is logged, and the entries added before it are returned.
    /// </summary>
    public static SaveDictionary DecodeSaveData(string s)
    {
        SaveDictionary infoToLoad = new SaveDictionary();
        if (string.IsNullOrEmpty(s))
        {
            Debug.LogError("Trying to decode save data with null or emptry string");
            return infoToLoad;
        }

        try
        {
            string[] infoSplit = s.Split(DELIMETER);

            // The last piece is skipped because a well-formed string ends with ';'. For example,
            // "a=1;b=2;" splits into "a=1", "b=2" and "", which gives two entries. A string
            // without the trailing ';' loses its last entry.
            for (int i = 0; i < infoSplit.Length - 1; i++)
            {
                string[] kvp = infoSplit[i].Split(KEYVAL_DELIMETER);

                // "a=" still splits into two parts and loads with an empty value. Only a piece
                // with no '=' at all is rejected.
                if (kvp.Length > 1) // Account for empty values. The key is enough to make it 
                    infoToLoad.Add(kvp[0], kvp[1]);
                else
                    Debug.LogError("ERROR loading: " + kvp[0] + " Val: " + infoSplit[i]);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception while trying to parse the save data: " + e);
        }
        return infoToLoad;
    }

    #region Append and parsing data
    // Boolean
    public static void Append(ref StringBuilder sb, string name, bool value)
    {
        // Writes True or False, which Boolean.TryParse in ParseStoryDictionary reads back
        // regardless of case.
        SaveSerialization.Append(ref sb, name, value.ToString());
    }

    // Integer
    public static void Append(ref StringBuilder sb, string name, int value)
    {
        Append(ref sb, name, value.ToString());
    }

    // Float
    public static void Append(ref StringBuilder sb, string name, float value)
    {
        // Uses the invariant culture, like the vector encoders, so '.' is always the decimal
        // separator here.
        SaveSerialization.Append(ref sb, name, value.ToString(DefaultCultureInfo));
    }

    // String - InfoBuilder
    public static void Append(ref StringBuilder sb, string name, StringBuilder value)
    {
        SaveSerialization.Append(ref sb, name, value.ToString());
    }

    // Enums
    public static void Append(ref StringBuilder sb, string name, Enum value)
    {
        // Writes the member name, such as Locked, not its number.
        SaveSerialization.Append(ref sb, name, value.ToString());
    }

    // Objects
    public static void Append(ref StringBuilder sb, string name, System.Object value)
    {
        // Generic T values from the list, hashset and dictionary helpers land here, so even a
        // float element goes through ToString() rather than the invariant-culture overload. A null
        // value throws.
        SaveSerialization.Append(ref sb, name, value.ToString());
    }

    // String
    public static void Append(ref StringBuilder sb, string name, string value)
    {
        // An empty name is only logged; the entry is still written, for example "=5;".
        if (string.IsNullOrEmpty(name))
        {
            Debug.LogError("Appending empty");
        }
        sb.Append(name).Append(KEYVAL_DELIMETER).Append(value).Append(DELIMETER);
    }


    #endregion

    #region List Serialization
    /// <summary>
    /// Writes the count, then each element under its index. For example, 'Ids' with [4,7] yields
    /// "IdsCount=2;Ids0=4;Ids1=7;".
    /// </summary>
    public static void AppendList<T>(ref StringBuilder sb, string listName, List<T> collection)
    {
        _sb.Clear();
        _sb.Append(listName);
        _sb.Append(COUNT);

        SaveSerialization.Append(ref sb, _sb.ToString(), collection.Count);

        for (int i = 0; i < collection.Count; i++)
        {
            _sb.Clear();
            _sb.Append(listName);
            _sb.Append(i);

            Append(ref sb, _sb.ToString(), collection[i]);
        }
    }

    public static List<string> ParseList(SaveDictionary data, string name)
    {
        List<string> parsedList = new List<string>();
        // int.Parse throws on a count that is not numeric.
        int count = int.Parse(data[name + COUNT]);

        for (int i = 0; i < count; i++)
        {
            parsedList.Add(data[name + i.ToString(DefaultCultureInfo)]);
        }

        return parsedList;
    }

    /// <summary>
    /// Same key layout as ParseList, but each stored string is handed to the delegate.
    /// </summary>
    public static List<T> ParseList<T>(SaveDictionary data, string name, Func<string, T> parsingMethodDelegate)
    {
        List<T> parsedList = new List<T>();

        int count = int.Parse(data[name + COUNT]);

        for (int i = 0; i < count; i++)
        {
            parsedList.Add(parsingMethodDelegate.Invoke(data[name + i.ToString(DefaultCultureInfo)]));
        }

        return parsedList;
    }

    /* Serializing a Character Memory list */
    public static void AppenCharacterMemoryList(ref StringBuilder sb, string listName,
                                                List<CharacterMemory> collection)
    {
        // Same count-and-index layout as AppendList, but each element is written by
        // CharacterMemory.SerializeCharacterMemory. The prefix is turned into a string before that
        // call, so its value stays fixed even if _sb is cleared afterwards.
        _sb.Clear();
        _sb.Append(listName);
        _sb.Append(COUNT);

        SaveSerialization.Append(ref sb, _sb.ToString(), collection.Count);

        for (int i = 0; i < collection.Count; i++)
        {
            _sb.Clear();
            _sb.Append(listName);
            _sb.Append(i);

            CharacterMemory.SerializeCharacterMemory(ref sb, collection[i], _sb.ToString());
        }
    }

    /// <summary>
    /// Mirror of AppenCharacterMemoryList: it rebuilds each prefix and passes it to
    /// CharacterMemory.DeserializeCharacterMemory.
    /// </summary>
    public static List<CharacterMemory> ParseCharacterMemoryList(SaveDictionary data, string listName)
    {
        List<CharacterMemory> parsedList = new List<CharacterMemory>();

        int count = int.Parse(data[listName + COUNT]);

        for (int i = 0; i < count; i++)
        {
            _sb.Clear();
            _sb.Append(listName);
            _sb.Append(i);

            parsedList.Add(CharacterMemory.DeserializeCharacterMemory(_sb.ToString(), data));
        }
        return parsedList;
    }
    #endregion

    #region Hashset Serialization

    /* Simple hashset serializer and Parser. Just needs easy types. */
    public static void AppendHashset<T>(ref StringBuilder sb, string name, HashSet<T> hashset)
    {
        // ElementAt re-enumerates the set from its start on every pass, so the index order is the
        // set's enumeration order and n items take about n²/2 steps.
        Append(ref sb, name + COUNT, hashset.Count);
        for (int i = 0; i < hashset.Count; i++)
        {
            SaveSerialization.Append(ref sb, name + i.ToString(), hashset.ElementAt(i));
        }
    }

    /// <summary>
    /// Strings that parse to equal values collapse into one element, so the resulting set can hold
    /// fewer items than the stored count.
    /// </summary>
    public static HashSet<T> ParseHashset<T>(SaveDictionary data, string name, Func<string, T> parsingMethodDelegate)
    {
        HashSet<T> parsedHashset = new HashSet<T>();
        int count = int.Parse(data[name + COUNT]);

        for (int i = 0; i < count; i++)
        {
            parsedHashset.Add(parsingMethodDelegate.Invoke(data[name + i.ToString()]));
        }

        return parsedHashset;
    }
    #endregion

    #region Parse Dictionaries
    /// <summary>
    /// Reads the {name}{i}Key and {name}{i}Value layout written by AppendDictionary. A count that
    /// is not numeric returns an empty dictionary instead of throwing.
    /// </summary>
    public static Dictionary<string, object> ParseStoryDictionary(SaveDictionary data, string name)
    {
       Dictionary<string, object> parsedStoryDictionary = new Dictionary<string, object>();
        
       int count;

       if (!Int32.TryParse(data[name + COUNT], out count))
       {
           return parsedStoryDictionary;
       }

       for (int i = 0; i < count; i++)
       {
           string key = data[name + i + KEY];
           string value = data[name + i + VALUE];

            // Try Case bool first, numerical second, and default to string value if everything else fails.

           bool resultBoolVal;
           // The order matters: "True" becomes a bool, "5" an int, "2.5" a float, and anything
           // else stays a string. A float saved as "3" therefore comes back as an int.
           if (Boolean.TryParse(value, out resultBoolVal))
           {
               parsedStoryDictionary.Add(key, resultBoolVal);
               continue;
           }

           int resultIntVal;
           if (Int32.TryParse(value, out resultIntVal))
           {
               parsedStoryDictionary.Add(key, resultIntVal);
               continue;
           }

           float resultFloatVal;
           if (Single.TryParse(value, out resultFloatVal))
           {
               parsedStoryDictionary.Add(key, resultFloatVal);
               continue;
           }

           parsedStoryDictionary.Add(key, value);
       }

       return parsedStoryDictionary;

    }

    /// <summary>
    /// Key and value strings go through the delegates. A duplicate parsed key makes Dictionary.Add
    /// throw.
    /// </summary>
    public static Dictionary<T, V> ParseDictionary<T, V>(SaveDictionary data, string name,
                                                        Func<string, T> parseKey, Func<string, V> parseValue)
    {
        Dictionary<T, V> parsedDictionary = new Dictionary<T, V>();

        int count = int.Parse(data[name + COUNT]);

        for (int i = 0; i < count; i++)
        {
            var kvp = GetKeyValuePair(data, name + i);

            parsedDictionary.Add(parseKey.Invoke(kvp.Key), parseValue.Invoke(kvp.Value));
        }

        return parsedDictionary;
    }


    /// <summary>
    /// Both lookups reuse _sb. The caller passes the name as a finished string, so clearing _sb
    /// does not alter it.
    /// </summary>
    private static KeyValuePair<string, string> GetKeyValuePair(SaveDictionary data, string name)
    {
        _sb.Clear();
        _sb.Append(name);
        _sb.Append(KEY);

        string key = data[_sb.ToString()];

        _sb.Clear();
        _sb.Append(name);
        _sb.Append(VALUE);

        string val = data[_sb.ToString()];

        return new KeyValuePair<string, string>(key, val);
    }
    #endregion

    #region Vector3 Parsing
    public static void AppendVec3(ref StringBuilder sb, string name, Vector3 vec3)
    {
        SaveSerialization.Append(ref sb, name, SaveSerialization.EncodeVec3(vec3));
    }

    /* For encoding a Vector3 for a list of Vector3s or something like that. Do not use for serializing an SO */
    public static string EncodeVec3(Vector3 vec3)
    {
        // The invariant culture keeps '.' as the decimal separator, so it never clashes with '|'
        // or ';'. For example, (1.5, 0, -2) encodes as "1.5|0|-2".
        _sb.Clear();
        _sb.Append(vec3.x.ToString(DefaultCultureInfo)); _sb.Append(VECQUAT_DELIMETER_STR);
        _sb.Append(vec3.y.ToString(DefaultCultureInfo)); _sb.Append(VECQUAT_DELIMETER_STR);
        _sb.Append(vec3.z.ToString(DefaultCultureInfo));
        return _sb.ToString();
    }

    public static Vector3 ParseVec3(SaveDictionary data, string name)
    {
        return DecodeVec3(data[name]);
    }

    /// <summary>
    /// Needs at least three parts: extra parts are ignored, and fewer throw
    /// IndexOutOfRangeException.
    /// </summary>
    public static Vector3 DecodeVec3(string encodedInfo)
    {
        string[] vecInfo = encodedInfo.Split(VECQUAT_DELIMETER);

        float x = float.Parse(vecInfo[0], DefaultCultureInfo);
        float y = float.Parse(vecInfo[1], DefaultCultureInfo);
        float z = float.Parse(vecInfo[2], DefaultCultureInfo);

        return new Vector3(x, y, z);
    }
    #endregion

    #region Quaternion Parsing
    public static void AppendQuaternion(ref StringBuilder sb, string name, Quaternion quat)
    {
        SaveSerialization.Append(ref sb, name, SaveSerialization.EncodeQuaternion(quat));
    }

    public static string EncodeQuaternion(Quaternion quat)
    {
        _sb.Clear();
        // Writes x|y|z|w in the order DecodeQuaternion reads them; the identity rotation encodes
        // as "0|0|0|1".
        _sb.Append(quat.x.ToString(DefaultCultureInfo)); _sb.Append(VECQUAT_DELIMETER);
        _sb.Append(quat.y.ToString(DefaultCultureInfo)); _sb.Append(VECQUAT_DELIMETER);
        _sb.Append(quat.z.ToString(DefaultCultureInfo)); _sb.Append(VECQUAT_DELIMETER);
        _sb.Append(quat.w.ToString(DefaultCultureInfo));
        return _sb.ToString();
    }

    public static Quaternion ParseQuaternion(SaveDictionary data, string name)
    {
        return DecodeQuaternion(data[name]);
    }

    public static Quaternion DecodeQuaternion(string encodedInfo)
    {
        // Needs four parts in x, y, z, w order, matching the Quaternion constructor.
        string[] quatInfo = encodedInfo.Split(VECQUAT_DELIMETER);

        float x = float.Parse(quatInfo[0], DefaultCultureInfo);
        float y = float.Parse(quatInfo[1], DefaultCultureInfo);
        float z = float.Parse(quatInfo[2], DefaultCultureInfo);
        float w = float.Parse(quatInfo[3], DefaultCultureInfo);

        return new Quaternion(x, y, z, w);
    }


    #endregion

    /// <notes>
    /// The following methods with the _sb_dict are very likely to create bugs. ALways try to use the most simple 
    /// method. If they are a basic object designed for the special case. Try to use a method that is more general use
    /// purposes. Don't use these more strange methods because they can introduce problems with the usage of the string 
    /// builder in nested serialization.
    /// </notes>
    public static void AppendDictionary<T, V>(ref StringBuilder sb, string name, Dictionary<T, V> dict)
    {
        // Writes the count, then each entry in the dictionary's enumeration order. For example,
        // 'Flags' holding {door: True} yields "FlagsCount=1;Flags0Key=door;Flags0Value=True;".
        _sb_dict.Clear();
        _sb_dict.Append(name);
        _sb_dict.Append(COUNT);

        SaveSerialization.Append(ref sb, _sb_dict.ToString(), dict.Count);

        int i = 0;

        foreach (var kvp in dict)
        {
            _sb_dict.Clear();
            _sb_dict.Append(name);
            _sb_dict.Append(i);

            // The prefix string is fixed before the call, and AppendKeyValuePair builds its names
            // in _sb_kvp, so _sb_dict is left untouched.
            AppendKeyValuePair(ref sb, _sb_dict.ToString(), kvp);
            i++;
        }
    }

    public static void AppendKeyValuePair<T, V>(ref StringBuilder sb, string name, KeyValuePair<T, V> kvp)
    {
        _sb_kvp.Clear();
        _sb_kvp.Append(name);
        _sb_kvp.Append(KEY);

        Append(ref sb, _sb_kvp.ToString(), kvp.Key);

        _sb_kvp.Clear();
        _sb_kvp.Append(name);
        _sb_kvp.Append(VALUE);

        Append(ref sb, _sb_kvp.ToString(), kvp.Value);
    }

    /// <summary>
    /// Used in serializing a string and bool pair for objectives.
    /// </summary>
    public static void AppendObjective<T, V>(ref StringBuilder sb, string name, KeyValuePair<T, V> kvp)
    {
        // Output is identical to AppendKeyValuePair. The only difference is that this method uses
        // _sb_objective as its scratch builder.
        _sb_objective.Clear();
        _sb_objective.Append(name);
        _sb_objective.Append(KEY);

        Append(ref sb, _sb_objective.ToString(), kvp.Key);

        _sb_objective.Clear();
        _sb_objective.Append(name);
        _sb_objective.Append(VALUE);

        Append(ref sb, _sb_objective.ToString(), kvp.Value);
    }

    /// <summary>
    /// Used on every shared builder here. Setting Length to zero empties the builder but keeps its
    /// capacity.
    /// </summary>
    public static void Clear(this StringBuilder sb)
    {
        if (sb.Length > 0)
        {
            sb.Length = 0;
        }
    }
}
