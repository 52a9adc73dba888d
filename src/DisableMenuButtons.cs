/*
 * Hides every GameObject in buttons when this object is clicked.
 */
using UnityEngine;

public class DisableMenuButtons : MonoBehaviour {

    public GameObject[] buttons;

    void OnClick()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
    }
}
