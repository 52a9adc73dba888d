/*
 * Sizes a button's sliced background sprite to fit its label text plus padding, then rebuilds the
 * button's collider to match. Awake runs this once with the text already on the child named Label.
 */
using UnityEngine;

public class LabelBackground : MonoBehaviour
{
    public void Awake()
    {
        ResizeButtonLabel(transform.FindChild("Label").GetComponent<UILabel>().text);

    }

    public void ResizeButtonLabel(string labeltext)
    {
        GameObject button = gameObject;
        UILabel label = button.GetComponentInChildren<UILabel>();
        label.text = labeltext;

        UISlicedSprite sprite = button.GetComponentInChildren<UISlicedSprite>();
        Transform spriteTransform = sprite.transform;

        //Local Scale
        Vector3 localScale = label.transform.localScale;

        Transform labelTransform = label.transform;
        Vector3 labelLocalPosition = labelTransform.localPosition;
        Vector3 labelLocalScale = labelTransform.localScale;

        localScale = label.relativeSize;
        localScale.x *= (labelLocalScale.x);
        // Height uses the label's y scale plus 5.3, so relativeSize.y 1 and scale.y 20 start at
        // 25.3.
        localScale.y *= (labelLocalScale.y + 5.3f);
        // Width adds both side borders and twice the label's offset past the left border. With
        // relativeSize.x 3, scale.x 20, local x 10 and borders of 5, it gives 60 + 10 + 10 = 80.
        localScale.x += sprite.border.x + sprite.border.z + (labelLocalPosition.x - sprite.border.x) * 2;
        // The label's y is negated, so a label at y -8 with border 5 adds (8 - 5) * 2 = 6.
        localScale.y += sprite.border.y + sprite.border.w + (-labelLocalPosition.y - sprite.border.y) * 2;
        localScale.z = 1;

        //UpdateLocalScale
        spriteTransform.localScale = localScale;

        //Finally we update the Button Collider to accomodate the new label background size. 
        NGUITools.AddWidgetCollider(button.GetComponent<UIButton>().gameObject);
        Debug.Log("Mock_Monitoring");
    }
}
