using UnityEngine;

/// <summary>
/// Marks the dropdown list of the video quality presets (InstantiateVideoSettingPrefab).
/// </summary>
public class OptionsVideoSettings : MonoBehaviour
{
}
