/*
 * Each frame stores the transform's forward direction flattened onto the XZ plane as a unit
 * vector.
 */
using UnityEngine;

public class ForwardXZ : MonoBehaviour
{
    public Vector3 forward;

    void Update()
    {
        forward = transform.forward;
        forward.y = 0;
        forward.Normalize();
    }
}
