/*
 * Shows every GameObject in buttons when this object is clicked, undoing what DisableMenuButtons
 * hides.
 */
using UnityEngine;

public class EnableMenuButtons : MonoBehaviour {

    public GameObject[] buttons;

    void OnClick()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(true);
        }
    }
}
