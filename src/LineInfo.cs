/*
 * Holds a line GameObject with its reversal and connection flags. isConnecting and hasBeenReversed
 * start false in both constructors.
 */
using UnityEngine;

public class LineInfo
{
    public GameObject lineGO;
    public bool isLineReversed;
    public bool isConnecting;
    public bool hasBeenReversed;

    public LineInfo(GameObject lineGo, bool isReversed)
    {
        lineGO = lineGo;
        isLineReversed = isReversed;
    }

    public LineInfo()
    {
        lineGO = null;
        isLineReversed = false;
    }
}
