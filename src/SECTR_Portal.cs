using UnityEngine;

/// <summary>
/// A single sided portal between two SECTR_Sectors.
/// </summary>
/// <seealso cref="SECTR_Sector"/>
public class SECTR_Portal : MonoBehaviour
{

}
