/*
 * Overwrites the object's rotation every frame with fixed Euler angles, in local or world space,
 * undoing any rotation applied elsewhere.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour {

    public Vector3 RotationFixed;

    public bool lockLocalRotation;

    void Update()
    {
        if (lockLocalRotation)
        {
            transform.localEulerAngles = RotationFixed;
        }
        else
        {
            transform.eulerAngles = RotationFixed;
        }
    }
}
