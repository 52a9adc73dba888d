/*
 * Holds an integer id with a reinforcement flag, and bases equality, hashing and the == and !=
 * operators on the id alone, so instances with the same id but different flags compare equal.
 */
using UnityEngine;

public class FootprintAI
{
    [SerializeField]
    public int aiId;
    [SerializeField]
    public bool reinforcement;

    public FootprintAI(int aiId, bool reinforcement)
    {
        this.aiId = aiId;
        this.reinforcement = reinforcement;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        FootprintAI p = obj as FootprintAI;
        // The cast to object makes this a reference null check that skips the overloaded operator.
        if ((object)p == null)
        {
            return false;
        }

        return (this.aiId == p.aiId);
    }

    public bool Equals(FootprintAI p)
    {
        if ((object)p == null)
        {
            return false;
        }
        return (this.aiId == p.aiId);
    }

    public override int GetHashCode()
    {
        // Using the id as the hash keeps it consistent with Equals.
        return this.aiId;
    }

    public static bool operator == (FootprintAI a, FootprintAI b)
    {
        // Returns true when both are null or both are the same instance.
        if (System.Object.ReferenceEquals(a, b))
        {
            return true;
        }
        if (((object)a == null) || ((object)b == null))
        {
            return false;
        }
        return a.aiId == b.aiId;
    }

    public static bool operator !=(FootprintAI a, FootprintAI b)
    {
        return !(a == b);
    }
}
