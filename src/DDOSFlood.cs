/*
 * Reports each click on this object to the linked DDOSFloodLogic through AddTimeUsed.
 */
using UnityEngine;

public class DDOSFlood : MonoBehaviour
{
    public DDOSFloodLogic floodLogic;

    void OnClick()
    {
        floodLogic.AddTimeUsed();
    }
}
