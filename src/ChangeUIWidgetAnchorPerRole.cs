using UnityEngine;

/// <summary>
/// Change the position of a UIWidget with the given role (server or client in multiplayer). Useful for the LobbyInterface.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class ChangeUIWidgetAnchorPerRole : MonoBehaviour
{
    public enum ServerClient { Server, Client }
    public enum AnchorSide { Left, Right, Bottom, Top }

    [System.Serializable]
    public class AnchorChange
    {
        public ServerClient role;
        public AnchorSide anchorSide = AnchorSide.Left;
        public int value = 0;
    }

    public AnchorChange[] anchorChanges;

    /// <summary>
    /// Changes the anchors for the objects linked to this script with the role connected to the role of this device.
    /// </summary>
    public void Awake()
    {
        UIWidget uiWidget = GetComponent<UIWidget>();
        for (int i = 0; i < anchorChanges.Length; i++)
        {
            // Every entry whose role matches applies in array order; later entries for the same
            // side overwrite earlier ones.
            if (anchorChanges[i].role == ServerClient.Client && GameInfo.isClient
            || anchorChanges[i].role == ServerClient.Server && GameInfo.isServer)
            {
                if (uiWidget != null)
                {
                    switch (anchorChanges[i].anchorSide)
                    {
                        case AnchorSide.Bottom:
                            // Keeps the relative anchor point and replaces only the pixel offset.
                            uiWidget.bottomAnchor.Set(uiWidget.bottomAnchor.relative, anchorChanges[i].value);
                            break;
                        case AnchorSide.Top:
                            uiWidget.topAnchor.Set(uiWidget.topAnchor.relative, anchorChanges[i].value);
                            break;
                        case AnchorSide.Left:
                            uiWidget.leftAnchor.Set(uiWidget.leftAnchor.relative, anchorChanges[i].value);
                            break;
                        case AnchorSide.Right:
                            uiWidget.rightAnchor.Set(uiWidget.rightAnchor.relative, anchorChanges[i].value);
                            break;
                    }

                    uiWidget.UpdateAnchors();
                }
            }
        }
    }
}
