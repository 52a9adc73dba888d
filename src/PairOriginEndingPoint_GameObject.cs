/*
 * Combines a point pair with a GameObject pair. Two values are equal only when both inner pairs
 * are equal under their own approximate and Unity-null rules.
 */
using UnityEngine;


public struct PairOriginEndingPoint_GameObject :System.IEquatable<PairOriginEndingPoint_GameObject>
{
    public PairOriginEndingPoint vec;
    public PairOriginEndingGameObject go;

    public PairOriginEndingPoint_GameObject(PairOriginEndingPoint vec, PairOriginEndingGameObject go)
    {
        this.vec = vec;
        this.go = go;
    }

    public bool Equals(PairOriginEndingPoint_GameObject other)
    {
        return vec.Equals(other.vec) && go.Equals(other.go);
    }
}
