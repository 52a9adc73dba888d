/*
 * Play style that succeeds while the digital evidence footprint is zero or below.
 */
using UnityEngine;

public class PlayStyleAnonymous : MonoBehaviour, IPlayStyle
{
    public bool HasSucceeded()
    {
        var fp = FootprintManager.instance;
        return fp.DigitalEvidenceFootprint <= 0;
    }

    public bool IsStillValid()
    {
        return HasSucceeded();
    }
}
