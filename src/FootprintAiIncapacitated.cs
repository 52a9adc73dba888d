/*
 * Extends FootprintAI with an incapacitation type, stored in a serialized public field set by the
 * constructor.
 */
using UnityEngine;

public class FootprintAiIncapacitated : FootprintAI
{
    public FootprintAiIncapacitated(int aiId, bool reinforcement, IncapacitationType incapacitationType)
        : base(aiId, reinforcement)
    {
        this.incapacitationType = incapacitationType;
    }
    [SerializeField]
    public IncapacitationType incapacitationType;
}
