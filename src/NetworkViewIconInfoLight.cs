/*
 * Subclass of NetworkViewIconInfoSystem that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using BehaveMan;

public class NetworkViewIconInfoLight : NetworkViewIconInfoSystem
{
}
