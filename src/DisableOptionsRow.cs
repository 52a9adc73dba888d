/*
 * Makes an options row look disabled on Start: the child named Label has its alpha lowered by 0.5,
 * and the child named Widget is deactivated. Either child may be absent.
 */
using UnityEngine;

public class DisableOptionsRow : MonoBehaviour
{
    private UILabel uiLabel;
    private UIWidget widget;

    // Use this for initialization
    private void Start()
    {
        Transform labelTrans = transform.FindChild("Label");
        if (labelTrans != null)
        {
            Color color = labelTrans.GetComponent<UILabel>().color;
            // Subtracts from the current alpha rather than setting it, e.g. 1 becomes 0.5.
            labelTrans.GetComponent<UILabel>().color = new Color(color.r, color.g, color.b, color.a - .5f);
        }

        Transform widgetTrans = transform.FindChild("Widget");
        if (widgetTrans != null)
        {
            widgetTrans.gameObject.SetActive(false);
        }
    }
}
