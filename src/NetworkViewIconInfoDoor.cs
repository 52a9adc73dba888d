using UnityEngine;

/// <summary>
/// Door node; its action works the door's keypad.
/// </summary>
public class NetworkViewIconInfoDoor : NetworkViewIconInfo
{
}
