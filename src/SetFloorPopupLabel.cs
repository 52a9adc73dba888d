/*
 * In Start, looks up an object tagged "FloorButtonSelector" and replaces floorPopupLabel with this
 * object's own UILabel.
 */
using UnityEngine;

public class SetFloorPopupLabel : MonoBehaviour
{
    public UILabel floorButtonLabel;
    public UILabel floorPopupLabel;
    private GameObject floorPopupButton;

    // Use this for initialization
    void Start()
    {
        floorPopupButton = GameObject.FindGameObjectWithTag("FloorButtonSelector");
        floorPopupLabel = GetComponent<UILabel>();
    }
}
