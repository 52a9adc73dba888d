using UnityEngine;

/// <summary>
/// *NON-PUBLIC CLASS*
/// Base class definition for a scene object that's in a sector.
/// </summary>
/// <seealso cref="SECTR_Portal"/>
/// <seealso cref="SECTR_Sector"/>
public class SECTR_Member : MonoBehaviour
{
}
