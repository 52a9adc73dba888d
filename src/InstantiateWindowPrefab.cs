/*
 * Opens a new window of the chosen type on double-click. The prefab comes from the desktop panel's
 * SetWindowID and is placed under the panel's first child. Its WindowID is then registered and
 * marked active, and Shift moves it to the front and renumbers all windows.
 */
using UnityEngine;

public class InstantiateWindowPrefab : MonoBehaviour
{
    public enum WindowType
    {
        Directory, Folder, Dialog
    };

    public GameObject desktopPanel;

    private GameObject selectWindowType;

    public WindowType windowType;

    void OnDoubleClick()
    {
        switch (windowType)
        {
            case WindowType.Dialog:
                selectWindowType = desktopPanel.GetComponent<SetWindowID>().dialogPrefab;
                break;

            case WindowType.Directory:
                selectWindowType = desktopPanel.GetComponent<SetWindowID>().directoryPrefab;
                break;

            case WindowType.Folder:
                selectWindowType = desktopPanel.GetComponent<SetWindowID>().folderPrefab;
                break;
        }

        // Reparenting keeps world values, so scale and position are set locally afterwards, with
        // the prefab's stored position becoming the new local position.
        Vector3 position = selectWindowType.transform.position;
        selectWindowType = (GameObject)Instantiate(selectWindowType, Vector3.zero, Quaternion.identity);
        selectWindowType.transform.parent = desktopPanel.transform.GetChild(0).transform;
        selectWindowType.transform.localScale = Vector3.one;
        selectWindowType.transform.localPosition = position;

        // Index 1 means the button needs at least two UIButtonMessage components, and the second
        // is pointed at the desktop panel.
        selectWindowType.transform.GetChild(0).GetChild(0).GetComponents<UIButtonMessage>()[1].target = desktopPanel;
        desktopPanel.GetComponent<SetWindowID>().RefreshWindowList(selectWindowType.transform.GetChild(0).GetComponent<WindowID>());
        // This must come before Shift, which looks for the active entry to move to the front.
        selectWindowType.transform.GetChild(0).GetComponent<WindowID>().SetToActiveWindow();

        desktopPanel.GetComponent<SetWindowID>().Shift();
    }

}
