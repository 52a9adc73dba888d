/*
 * Hides the assigned window object when this object is clicked.
 */
using UnityEngine;

public class DisableDatabaseWindow : MonoBehaviour {
    public GameObject window;

    void OnClick()
    {
        window.SetActive(false);
    }
}
