/*
 * Holds serializable settings and runtime state for a chain of transforms from firstTransform to
 * lastTransform, including angle limits, responsiveness and saved original rotations.
 */
using System;
using UnityEngine;

[Serializable]
public class BendingSegment
{
    public Transform firstTransform;
    public Transform lastTransform;

    public float bendingMultiplier = 0.6f;

    public float maxAngleDifference = 30;

    public float maxBendingAngle = 80;
    public float responsiveness = 5.0f;

    internal float angleH = 0;
    internal float angleV = 0;
    public float thresholdAngleDifference = 0.0f;

    internal Vector3 dirUp;
    internal Vector3 referenceLookDir;
    internal Vector3 referenceUpDir;

    internal int chainLength;

    internal Quaternion[] origRotations;
}
