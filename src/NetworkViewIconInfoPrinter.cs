using UnityEngine;

/// <summary>
/// Printer node; its action works the printer in the level.
/// </summary>
public class NetworkViewIconInfoPrinter : NetworkViewIconInfo
{
}
