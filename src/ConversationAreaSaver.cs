/*
 * ACSaver whose preparation does nothing and whose save XML is null.
 */
using UnityEngine;
using System.Xml;

public class ConversationAreaSaver : ACSaver
{
    public override void PrepareForSaving()
    {
    }

    public override XmlNode GetSaveXML()
    {
        return null;
    }
}
