/*
 * Stores a window's order and pushes its parent in depth by that order each frame.
 */
using UnityEngine;

public class WindowID : MonoBehaviour
{


    public int windowID;
    public float windowsNumber;
    public bool isActive;

    public void SetToActiveWindow()
    {
        Debug.LogError("The window id : " + windowID);
        isActive = true;
    }
    void Update()
    {
        // With 3 windows, id 0 gets z -45 and id 2 gets z -15.
        CSTransform.LocalSetZ(transform.parent, -(windowsNumber * 15) + windowID * 15);
    }

}
