/*
 * Plain value pair of a position and a GameObject, with no equality defined.
 */
using UnityEngine;

public struct PairVectorGameObject
{
    public Vector3 vec;
    public GameObject go;

    public PairVectorGameObject(Vector3 vec, GameObject go)
    {
        this.vec = vec;
        this.go = go;
    }
}
