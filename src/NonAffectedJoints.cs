/*
 * Serializable pairing of a joint transform with a float effect.
 */
using System;
using UnityEngine;

[Serializable]
public class NonAffectedJoints
{
    public Transform joint;
    public float effect;
}
