/*
 * Keeps the desktop's windows in an ordered list and gives each its windowID, which WindowID turns
 * into depth. New windows are added and all children renumbered in hierarchy order. Shift then
 * moves the active window to index 0 and renumbers by list position, and DestroyWindow drops the
 * destroyed window before shifting.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetWindowID : MonoBehaviour
{

    public GameObject directoryPrefab;
    public GameObject dialogPrefab;
    public GameObject folderPrefab;

    private List<WindowID> list_WinIDs = new List<WindowID>();

    public void RefreshWindowList(WindowID winID)
    {
        WindowID[] winIDs = GetComponentsInChildren<WindowID>();
        list_WinIDs.Add(winID);
        SetupWindowID();
    }

    public void Shift()
    {
        WindowID[] winIDs = GetComponentsInChildren<WindowID>();
        WindowID temp = new WindowID();
        int lastActive = 0;
        for (int i = 0; i < list_WinIDs.Count; i++)
        {
            if (list_WinIDs[i].isActive == true)
            {
                list_WinIDs[i].isActive = false;
                WindowID currentID = list_WinIDs[i];
                // For example, [A, B, C] with B active becomes [B, A, C] with ids 0, 1, 2, and B's
                // active flag is cleared.
                list_WinIDs.RemoveAt(i);
                list_WinIDs.Insert(0, currentID);
                break;
            }
        }

        for (int i = 0; i < list_WinIDs.Count; i++)
        {
            list_WinIDs[i].windowID = i;
        } 

    }


    public void DestroyWindow(GameObject go)
    {
        DestroyImmediate(go);
        // After DestroyImmediate, Unity's overloaded == reports the removed window as null, so it
        // drops out here.
        list_WinIDs.RemoveAll(w => w == null);
        Shift();
    }

    private void SetupWindowID()
    {
        WindowID[] winIDs = GetComponentsInChildren<WindowID>();
        for (int i = 0; i < winIDs.Length; i++)
        {
            winIDs[i].windowID = i;
            winIDs[i].isActive = false;
            winIDs[i].windowsNumber = winIDs.Length;
        }
    }
}
