using UnityEngine;

/// <summary>
/// Value pair of a LineInfo and a float distance for that line.
/// </summary>
public struct VectorLineDistance
{
    public LineInfo vectorLine;
    public float distance;

    public VectorLineDistance(LineInfo go, float dist)
    {
        vectorLine = go;
        distance = dist;
    }
}
