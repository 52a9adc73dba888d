/*
 * Value pair of an origin GameObject and an ending GameObject. Equals uses Unity's == operator,
 * under which a destroyed object compares equal to null.
 */
using UnityEngine;

public struct PairOriginEndingGameObject  : System.IEquatable<PairOriginEndingGameObject>
{
    public GameObject origin;
    public GameObject ending;

    public PairOriginEndingGameObject(GameObject origin, GameObject ending)
    {
        this.origin = origin;
        this.ending = ending;
    }

    public bool Equals(PairOriginEndingGameObject other)
    {
        return origin==other.origin && ending == other.ending;
    }
}
