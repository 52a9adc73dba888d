/*
 * Ties one mission-control window to one MC_View on the shared HackersControls. Start subscribes
 * to that view's enable and disable events. If the view is already active, Start enables the
 * window at once, because that event has already fired. Enabling tints the title and, for the tool
 * views, focuses the panel; disabling turns the title white. Releasing the left mouse button over
 * the window's camera asks HackersControls to switch to this view.
 */
using UnityEngine;

public class EnableView : MonoBehaviour
{
    public MC_View currentView;

    public UILabel windowName;

    public Camera importantCamera; //caamera of this view so we know when we actually clicked on it.

    public HackersControls hackerControl;
    public UIPanel panel;


    public void Start()
    {

        // Found by tag in Start, which replaces any value set in the Inspector.
        hackerControl = GameObject.FindGameObjectWithTag("Hacker").GetComponent<HackersControls>();

        switch (currentView)
        {          

            case MC_View.CameraFeed:
                hackerControl.CameraFeedEnableEvent += EnableMCView;
                hackerControl.CameraFeedDisableEvent += DisableMCView;
                break;
            case MC_View.NetworkView:
                hackerControl.NetworkViewEnableEvent += EnableMCView;
                hackerControl.NetworkViewDisableEvent += DisableMCView;
                break;
            case MC_View.TacticalMap:
                hackerControl.TacticalMapEnableEvent += EnableMCView;
                hackerControl.TacticalMapDisableEvent += DisableMCView;
                break;
            case MC_View.PasswordNuker:              
                hackerControl.PasswordNukerEnableEvent += EnableMCView;
                hackerControl.PasswordNukerDisableEvent += DisableMCView;
                break;
            case MC_View.HashRipper:
                hackerControl.HashRipperEnableEvent += EnableMCView;
                hackerControl.HashRipperDisableEvent += DisableMCView;
                break;
            case MC_View.LocalAssetList:
                hackerControl.LocalAssetListEnableEvent += EnableMCView;
                hackerControl.LocalAssetListDisableEvent += DisableMCView;
                break;
            case MC_View.NetworkPC:
                hackerControl.NetworkPCEnableEvent +=EnableMCView;
                hackerControl.NetworkPCDisableEvent += DisableMCView;
                break;

            // Views not listed here get no handlers, but the active-view check below still runs.
            default:
                break;

        }

        if (hackerControl.activeMCView == currentView)
        {
            EnableMCView();
        }
    }

    public void EnableMCView()
    {
        // Only PasswordNuker, HashRipper and LocalAssetList take window focus. Other views only
        // change the label color.
        if (currentView==MC_View.PasswordNuker || currentView== MC_View.HashRipper || currentView == MC_View.LocalAssetList)
        {
            hackerControl.GetComponent<HackerController>().SetActiveWindow(panel.gameObject);
        }        

        windowName.color = ColorHelper.EnableMCView;
    }

    public void DisableMCView()
    {
        windowName.color = Color.white;
    }

    public void ChangeToView()
    {
        HackersControls.instance.ChangeToView(currentView);
    }

    void Update()
    {
        if (importantCamera != null && Input.GetMouseButtonUp(0))
        {
            // Input.mousePosition and pixelRect both measure screen pixels from the bottom-left,
            // so Contains tests whether the release was over this camera's viewport. The click is
            // ignored while tools are enabled, while NetworkPC is the active view, or while
            // CurrentMaximeWindow is set.
            if (importantCamera.pixelRect.Contains(Input.mousePosition) && !hackerControl.toolsEnabled && hackerControl.activeMCView != MC_View.NetworkPC && NetworkViewLogic.instance.CurrentMaximeWindow==null)
            {
                hackerControl.ChangeToView(currentView);
                return;
            }
        }
    }
}
