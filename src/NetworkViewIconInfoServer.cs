using UnityEngine;

/// <summary>
/// Server node: hackable only while the mission lets it be, through
/// MissionControllerManager.ChangeServerNodeState.
/// </summary>
public class NetworkViewIconInfoServer : NetworkViewIconInfoDevice
{
}
