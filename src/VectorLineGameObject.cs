/*
 * Serializable holder that pairs a Vectrosity VectorLine with a GameObject passed in alongside it.
 */
using System;
using UnityEngine;
using Vectrosity;

[Serializable]
public class VectorLineGameObject
{
    public GameObject lineGO;
    public VectorLine line;

    public VectorLineGameObject(GameObject lineGo, VectorLine vectorLine)
    {
        lineGO = lineGo;
        line = vectorLine;
    }
}
