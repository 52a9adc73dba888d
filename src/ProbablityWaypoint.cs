/*
 * Serializable split entry: a link index, a percentage and an end-choice flag.
 */
using UnityEngine;

using System;

[Serializable]
public class ProbablityWaypoint
{
    public int index;
    public float percentage;
    [SerializeField]
    public bool endChoice;
}
