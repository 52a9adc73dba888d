/*
 * Keeps one popup visible at a time: each SetActive hides the previous object, shows the new one
 * and records it as currentSelection.
 */
using UnityEngine;

public class TacticalMapPopup : MonoBehaviour
{
    public GameObject currentSelection;

    private GameObject activatedSelection;
    private GameObject previousSelection;

    public void SetActive(GameObject selection)
    {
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
