using UnityEngine;

/// <summary>
/// A computer that is switched off.
/// </summary>
public class NetworkViewIconInfoPCOff : NetworkViewIconInfo
{
}
