using UnityEngine;

/// <summary>
/// Attach to any game objects you'd like to act as occlusion volumes.
/// </summary>
public class SECTR_Occluder : MonoBehaviour
{
}
