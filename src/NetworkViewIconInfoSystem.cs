/*
 * Subclass of NetworkViewIconInfo that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkViewIconInfoSystem : NetworkViewIconInfo
{



}
