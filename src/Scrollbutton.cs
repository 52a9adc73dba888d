/*
 * Moves the required UIScrollBar on this object back or forward by scrollAmount, 0.1 by default,
 * on each up or down click.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollBar))]
public class Scrollbutton : MonoBehaviour
{
    private UIScrollBar uiScrollBar;
    public float scrollAmount = 0.1f;

    void Awake()
    {
        uiScrollBar = GetComponent<UIScrollBar>();
    }

    public void OnClickUp()
    {
        uiScrollBar.value -= scrollAmount;
    }

    public void OnClickDown()
    {
        uiScrollBar.value += scrollAmount;
    }
}
