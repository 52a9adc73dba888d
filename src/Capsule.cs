/*
 * Holds a capsule as two sphere centres plus a radius for overlap tests with Physics.CheckCapsule.
 */
using UnityEngine;

// Light-weight capsule.
public class Capsule
{
    public Vector3 start;
    public Vector3 end;
    public float radius;

    public Capsule(Vector3 start, Vector3 end, float radius)
    {
        this.start = start;
        this.end = end;
        this.radius = radius;
    }

    /// <summary>
    /// Builds an upright capsule from its base: radius 0.5 and height 2 put the centres 0.5 and 1.5
    /// above position.
    /// </summary>
    public Capsule(Vector3 position, float radius, float height)
    {
        start = position + Vector3.up * radius;
        end = position + Vector3.up * (height - radius);

        this.radius = radius;
    }

    public Vector3 position
    {
        get
        {
            // Undoes the radius offset to return the base point.
            return start - Vector3.up * radius;
        }
    }

    public bool Check(int layerMask)
    {
        return Physics.CheckCapsule(start, end, radius, layerMask);
    }
}
