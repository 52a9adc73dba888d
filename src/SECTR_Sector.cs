using UnityEngine;

/// <summary>
/// The main component of SECTR. Attach to each room or collection of
/// SECTR_Members that should be considered a single culling unit.
/// </summary>
/// <seealso cref="SECTR_Portal"/>
/// <seealso cref="SECTR_Member"/>.
public class SECTR_Sector : SECTR_Member
{
}
