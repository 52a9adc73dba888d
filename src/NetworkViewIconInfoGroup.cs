/*
 * Node icon type that adds no members to NetworkViewIconInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkViewIconInfoGroup : NetworkViewIconInfo
{


}
