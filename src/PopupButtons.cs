/*
 * Caches the UIButton and UILabel of the OK and Cancel objects at Start, then lets callers enable
 * or disable each button and recolour its label to match.
 */
using UnityEngine;

public class PopupButtons : MonoBehaviour {

    /// <summary>
    /// Either object may be left unassigned; the setters then do nothing for that button.
    /// </summary>
    public GameObject OK_Button;
    public GameObject Cancel_Button;

    UIButton okButton;
    UILabel okLabel;
    UIButton cancelButton;
    UILabel cancelLabel;

    public Color enabledColor;
    public Color disabledColor;


    void Start()
    {
        if (OK_Button != null)
        {
            okButton = OK_Button.GetComponent<UIButton>();
            okLabel = OK_Button.GetComponentInChildren<UILabel>();
        }
        if (Cancel_Button != null)
        {
            cancelButton = Cancel_Button.GetComponent<UIButton>();
            cancelLabel = Cancel_Button.GetComponentInChildren<UILabel>();
        }
    }

    public void SetOKButtonActive(bool isActive)
    {
        if (OK_Button == null)
        {
            return;
        }
        // The cached references are set only in Start, so calling this earlier with OK_Button
        // assigned hits a null okButton.
        okButton.isEnabled = isActive;
        // An active button gets enabledColor on its label, an inactive one gets disabledColor.
        okLabel.color = isActive ? enabledColor : disabledColor;
    }

    public void SetCancelButtonActive(bool isActive)
    {
        if (Cancel_Button == null)
        {
            return;
        }
        cancelButton.isEnabled = isActive;
        cancelLabel.color = isActive ? enabledColor : disabledColor;
    }
}
