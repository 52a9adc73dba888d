/*
 * Packs values into one string and splits that string back apart. Each value is appended as text,
 * followed by '|' between values of one section and '^' to close a section; unpacking splits on
 * those characters and parses each piece. Floats use the invariant culture both ways, so 5.8 is
 * written and read as "5.8" on any locale. Values are not escaped, so a string value containing
 * '^' or '|' would split into extra sections.
 */
using UnityEngine;
using System.Text;
using System;
using System.Globalization;


public class RPCHelper : MonoBehaviour
{
    public static char SUPERSPLIT = '^', SUBSPLIT = '|';


    #region "Section-SubSection Splitters"
    /// <summary>
    /// Splits on '^' and returns the section at index. A trailing '^' leaves an empty last piece,
    /// so "a|b^c^" splits into three pieces and index 1 gives "c". An index outside the split array
    /// logs an error and returns an empty string.
    /// </summary>
    public static string GetSuperSection(string inputString, int index)
    {
        string[] inputSections = inputString.Split(SUPERSPLIT);

        if (inputString == string.Empty || index < 0 || index >= inputSections.Length)
        {
            Debug.LogError("Couldn't find SuperSection " + index + " in " + inputString + ", fatal error");
            return string.Empty;
        } else
        {
            return inputSections[index];
        }
    }


    /// <summary>
    /// Same rule one level down on '|': for "4|5.8|TestString", index 2 gives "TestString".
    /// </summary>
    public static string GetSubSection(string inputString, int index)
    {
        string[] inputSections = inputString.Split(SUBSPLIT);

        if (inputString == string.Empty || index < 0 || index >= inputSections.Length)
        {
            Debug.LogError("Couldn't find SubSection " + index + " in " + inputString + ", fatal error");
            return string.Empty;
        } else
        {
            return inputSections[index];
        }
    }


    /// <summary>
    /// Every piece is returned, empty ones included, with no range check.
    /// </summary>
    public static string[] GetAllSubSections(string inputString)
    {
        string[] inputSections = inputString.Split(SUBSPLIT);
        return inputSections;

    }


    public static string[] GetAllSuperSections(string inputString)
    {
        string[] inputSections = inputString.Split(SUPERSPLIT);
        return inputSections;
    }
    #endregion
    #region "COMPLEX TYPE PACKERS"
    /// <summary>
    /// Writes three values separated by '|' and closed by '^', producing "4|5.8|TestString^".
    /// </summary>
    public static void PackComplexExample(MissionFlowManager mfm, StringBuilder stringBuilder)
    {
        PackInt(4, true, false, stringBuilder);
        PackFloat(5.8f, true, false, stringBuilder);
        PackString("TestString", false, true, stringBuilder);
    }

    public static MissionFlowManager UnpackComplexExample(string superSection)
    {
        // Reads values by '|' position, so packing must put '|' between them for this to split;
        // the packer above does so.
        string[] subsections = GetAllSubSections(superSection);

        int _intExample = UnpackInt(subsections[0]);
        float _floatExample = UnpackFloat(subsections[1]);
        string _stringExample = UnpackString(subsections[2]);
        return null;
    }
    #endregion

    #region "UNPACKERS"
    public static string UnpackString(string inputString)
    {
        return inputString;
    }

    public static int UnpackInt(string intString)
    {
        // int.Parse uses the current culture and throws on text that is not an integer.
        return int.Parse(intString);
    }

    public static float UnpackFloat(string floatString)
    {
        return float.Parse(floatString, CultureInfo.InvariantCulture);
    }

    public static T UnpackEnum<T>(string enumString)
    {
        // Case is ignored, so a name that differs only in case still parses; an unknown name
        // throws.
        return (T)Enum.Parse(typeof(T), enumString, /*ignoreCase=*/true);
    }
    #endregion
    #region "PACKERS"

    public static void PackString(string inputString, bool subAfter, bool superAfter, StringBuilder stringBuilder)
    {
        stringBuilder.Append(inputString.ToString());
        PackSplit(subAfter, superAfter, stringBuilder);
    }

    public static void PackInt(int integerValue, bool subAfter, bool superAfter, StringBuilder stringBuilder)
    {
        stringBuilder.Append(integerValue.ToString());
        PackSplit(subAfter, superAfter, stringBuilder);
    }

    public static void PackFloat(float floatValue, bool subAfter, bool superAfter, StringBuilder stringBuilder)
    {
        stringBuilder.Append(floatValue.ToString(CultureInfo.InvariantCulture));
        PackSplit(subAfter, superAfter, stringBuilder);
    }

    public static void PackEnum<T>(T enumValue, bool subAfter, bool superAfter, StringBuilder stringBuilder)
    {
        string enumString = enumValue.ToString();
        stringBuilder.Append(enumString.ToString());
        PackSplit(subAfter, superAfter, stringBuilder);
    }
    /// <summary>
    /// At most one separator is written and '^' wins: passing both flags closes the section without
    /// a '|'.
    /// </summary>
    public static void PackSplit(bool subAfter, bool superAfter, StringBuilder stringBuilder)
    {
        if (superAfter)
        {
            stringBuilder.Append(SUPERSPLIT);
        } else if (subAfter)
        {
            stringBuilder.Append(SUBSPLIT);
        }

    }

    #endregion
}
