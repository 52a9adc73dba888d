/*
 * Keeps one map selection visible at a time, like TacticalMapPopup, and first closes that sibling
 * component's current popup.
 */
using UnityEngine;

public class TacticalMapSelection : MonoBehaviour
{
    public GameObject currentSelection;

    private GameObject activatedSelection;
    private GameObject previousSelection;
    private TacticalMapPopup popup;

    void Awake()
    {
        popup = GetComponent<TacticalMapPopup>();
    }

    public void SetActive(GameObject selection)
    {
        // The popup's currentSelection is cleared here, but TacticalMapPopup's own
        // previousSelection stays set.
        if (popup.currentSelection != null)
        {
            popup.currentSelection.SetActive(false);
            popup.currentSelection = null;
        }

        if (previousSelection != null)
        {
            previousSelection.SetActive(false);
        }

        activatedSelection = selection;
        activatedSelection.SetActive(true);
        currentSelection = activatedSelection;

        previousSelection = activatedSelection;
    }
}
