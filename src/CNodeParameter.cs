/*
 * Wraps one Parameter element: its guid names the parameter, and its value string is read back in
 * typed forms. Enum-like parameters keep a name guid in the value, which the global domain turns
 * into a name. The integer, float and boolean readers fall back to zero or false instead of
 * throwing.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class CNodeParameter
{
    /// <summary>
    /// Shared instance with an empty guid and value, built by the private constructor.
    /// </summary>
    static CNodeParameter _empty = new CNodeParameter();
    public static CNodeParameter Empty{get{return _empty;}}

    public static bool IsValidParameterNode(XmlNode node)
    {
        if (node == null)
            return false;
        
        return node.Name == "Parameter";
    }

    private CNodeParameter()
    {
        StringValue = string.Empty;
        Guid = string.Empty;
    }

    public CNodeParameter(XmlNode node)
    {
        StringValue = node.Attributes["value"].Value;
        Guid = node.Attributes["guid"].Value;
    }

    public string Guid { get; private set; }
    public string StringValue { get; private set; }
    public string StringLocalizedValue { 
        get 
        {
            // Values without a localized entry are shown as stored.
            if (!LocalizationConversation.instance.Localized_Data.ContainsKey(StringValue)) 
            {
                return StringValue;
            }
            return LocalizationConversation.instance.Localized_Data[StringValue];
        }
    }


    public string EnumStringValue
    {
        get { return CGlobalData.Instance.Domain.GetNameStringFromGuid(StringValue); }
    }

    public CName EnumValue
    {
        get { return CGlobalData.Instance.Domain.GetNameFromGuid(StringValue); }
    }

    public T AsEnumValue<T>()
    {
        string enumString = EnumStringValue;
        // An empty name gives default(T), the zero value of the enum. Otherwise Enum.Parse ignores
        // case and throws if the name is not a member.
        if(string.IsNullOrEmpty(enumString))
        {
            return default(T);
        }

        return (T)Enum.Parse(typeof(T), CDomain.FormatName(enumString), true);
    }

    public int IntegerValue
    {
        get 
        { 
            int value = 0;
            // Example: "12" gives 12, while "1.5" or "" gives 0.
            if(int.TryParse(StringValue, out value))
            {
                return value;
            }
            return 0; 
        }
    }

    public float FloatValue
    {
        get 
        {
			float value = 0;
			// Uses the invariant culture and allows thousands separators, so "1,234.5" reads as
			// 1234.5 whatever the machine's locale.
			if(float.TryParse(StringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return 0;

        } 
    }

    public bool BoolValue
    {
        get
        {
            bool value = false;
            // "TRUE" reads as true; anything else, such as "1" or "yes", reads as false.
            if (bool.TryParse(StringValue.ToLowerInvariant(), out value))
            {
                return value;
            }
            return false;
        }
    }

    public string NameString
    {
        get { return CGlobalData.Instance.Domain.GetNameStringFromGuid(Guid); }
    }

    public CName Name
    {
        get { return CGlobalData.Instance.Domain.GetNameFromGuid(Guid); }
    }
}
