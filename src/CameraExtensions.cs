/*
 * Camera extension methods that detect a short left click inside a camera's viewport and build a
 * ray from the mouse position.
 */
using UnityEngine;

public static class CameraExtensions
{
    /// <summary>
    /// Shared by every camera. ClickedInCameraRegion must also run on the press frame, or the
    /// release is timed from a stale value. Example: down at 10.0 and up at 10.25 gives 0.25, which
    /// is within the 0.3 delay, so the click counts.
    /// </summary>
    static float clickTime;
    static float delay = 0.3f;
    //Check if camera selected by checking if mouseclick was in the camera space
    public static bool ClickedInCameraRegion(this Camera camera)
    {
        bool quickClick = false;

        if (Input.GetMouseButtonDown(0))
        {
            clickTime = Time.time;
        }

        if (Input.GetMouseButtonUp(0))
        {
            float deltaTime = Time.time - clickTime;
            if (deltaTime <= delay)
            {
                quickClick = true;
            }
        }

        if (quickClick)
        {
            if (camera.pixelRect.Contains(Input.mousePosition))
            {
                return true;
            }            
        }

        return false;
    }

    public static Ray MousePosRelativeToCam(this Camera cam)
    {
        return cam.ScreenPointToRay(Input.mousePosition);
    }
}
