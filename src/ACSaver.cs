using UnityEngine;
using System.Xml;

/// <summary>
/// Base for per-object savers. The string fields are labels set on each saver, such as the spawner
/// type.
/// </summary>
public abstract class ACSaver : MonoBehaviour
{
    public string spawnerType; 
    // Danish Police, French Police, Mercenary (Heavy, Medium, Stealth), ClosedAI, OpenAI
    public string spawnedEnumType;
    // DanishPoliceType, FrenchPoliceType, MercenaryType, Aggressive, Curious
    public string spawnedEnumElement;
    // Heavy for mercenaries, A for civilians, etc
    public string agentRoleID;

    public abstract void PrepareForSaving();

    public abstract XmlNode GetSaveXML();
}
