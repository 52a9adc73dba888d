using UnityEngine;

/// <summary>
/// Attach to each camera that should perform culling via SECTR.
/// </summary>
public class SECTR_CullingCamera : MonoBehaviour
{
}
