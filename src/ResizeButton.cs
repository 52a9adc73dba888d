/*
 * Sets a button's label text and scales its sliced background to fit.
 */
using UnityEngine;

public class ResizeButton : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

    public void ResizeButtonLabel(string labeltext)
    {
        GameObject inputField = gameObject;
        
        UILabel label = inputField.GetComponentInChildren<UILabel>();
        label.text = labeltext;
        UISlicedSprite background = inputField.GetComponentInChildren<UISlicedSprite>();
        Transform bg = background.transform;
        Vector3 backgroundSize = label.transform.localScale;
        Transform t = label.transform;
        Vector3 labelPosition = t.localPosition;
        Vector3 s = t.localScale;
        // The label's relative size times its scale gives its drawn size, and the background adds
        // both borders plus twice the label's offset past the first border. For example, width
        // 100, scale 1, borders 5 and 5 and label x 10 give 100 + 5 + 5 + (10 − 5)·2 = 120.
        backgroundSize = (Vector3)label.relativeSize;
        backgroundSize.x *= s.x;
        backgroundSize.y *= s.y;
        backgroundSize.x += background.border.x + background.border.z + (labelPosition.x - background.border.x) * 2;
        backgroundSize.y += background.border.y + background.border.w + (-labelPosition.y - background.border.y) * 2;
        backgroundSize.z = 1f;
         bg.localScale =backgroundSize;
        NGUITools.AddWidgetCollider(inputField.GetComponent<UIButton>().gameObject);
        // The collider added for the button is then given a fixed 200 by 40 size, regardless of
        // the computed background.
        inputField.GetComponent<UIButton>().gameObject.GetComponent<BoxCollider>().size = new Vector3(200f, 40f, 1f);

    }
}
