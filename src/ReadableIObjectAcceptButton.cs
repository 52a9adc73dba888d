/*
 * Closes the readable-object popup when its accept button is clicked.
 */
using UnityEngine;

public class ReadableIObjectAcceptButton : MonoBehaviour
{
    //called from UIButton
    void OnClick()
    {
        ReadableIObjectPopUp.instance.Deactivate();
    }
}
