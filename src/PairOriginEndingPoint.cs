/*
 * Value pair of an origin point and an ending point. Vector3 == treats vectors within a tiny
 * tolerance as equal, so Equals is approximate.
 */
using UnityEngine;

public struct PairOriginEndingPoint :System.IEquatable<PairOriginEndingPoint>
{
    public Vector3 origin;
    public Vector3 ending;

    public PairOriginEndingPoint(Vector3 origin, Vector3 ending)
    {
        this.origin = origin;
        this.ending = ending;
    }

    public bool Equals(PairOriginEndingPoint other)
    {
        return origin == other.origin && ending == other.ending;
    }
}
