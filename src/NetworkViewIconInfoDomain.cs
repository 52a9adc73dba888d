using UnityEngine;

/// <summary>
/// Domain node; each domain starts an island of the network.
/// </summary>
public class NetworkViewIconInfoDomain : NetworkViewIconInfo
{
}
