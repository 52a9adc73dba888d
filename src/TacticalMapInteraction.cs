/*
 * Handles clicks on the minimap for the MC role once the game has started. The minimap camera is
 * looked up lazily by tag. A click inside its region casts a ray from the mouse through that
 * camera. A hit on the interaction layers looks up SetMapIcon on the hit collider's parent. A miss
 * clears both the map selection and the popup.
 */
using UnityEngine;

public class TacticalMapInteraction : MonoBehaviour
{
    //Cached Cameras and layermasks
    private GameObject minimapCamera;
    private LayerMask interactionLayers;

    //Cached scripts
    private GameObject tacticalMap;
    private TacticalMapSelection selection;
    private TacticalMapPopup popup;

    void Awake()
    {
        // Cached once, since the layer mask doesn't change at runtime.
        interactionLayers = TacticalMapHelper.InteractionLayers();

        tacticalMap = GameObject.FindGameObjectWithTag("TacticalMap");
        selection = tacticalMap.GetComponent<TacticalMapSelection>();
        popup = tacticalMap.GetComponent<TacticalMapPopup>();
    }

    void Update()
    {
        if (MissionFlowManager.gameHasStarted)
        {
            if (GameInfo.gameRole == GameRole.MC)
            {
                // The camera may not exist yet, so the lookup is retried each frame until it is
                // found.
                if (minimapCamera == null)
                {
                    minimapCamera = GameObject.FindGameObjectWithTag("MinimapCamera");
                }

                if (minimapCamera != null)
                {
                    Interact();
                }
            }
        }
    }

    void Interact()
    {
        if (minimapCamera.camera.ClickedInCameraRegion())
        {
            Ray ray = minimapCamera.camera.MousePosRelativeToCam();
            RaycastHit hit;

            // Rays reach 5000 units and only hit the "MinimapActive" layer.
            if (Physics.Raycast(ray, out hit, 5000f, interactionLayers))
            {
                // The SetMapIcon component is looked for on the hit collider's parent, not on the
                // hit object itself.
                Transform parent = hit.transform.parent;

                SetMapIcon _setMapIcon = parent.GetComponent<SetMapIcon>();
                if (_setMapIcon != null)
                {
                    GameObject targetObject = parent.GetComponent<SetMapIcon>().interactableObject.gameObject;
                }
            }
            else
            {
                DeselectCurrentMarker();
            }

        }
    }

    /// <summary>
    /// Hides and clears the current object of both TacticalMapSelection and TacticalMapPopup.
    /// </summary>
    public void DeselectCurrentMarker()
    {
        if (selection.currentSelection != null)
        {
            selection.currentSelection.SetActive(false);
            selection.currentSelection = null;
        }

        if (popup.currentSelection != null)
        {
            popup.currentSelection.SetActive(false);
            popup.currentSelection = null;
        }
    }
}
