/*
 * Runs every frame, in the editor too. It stretches the first child sprite's x scale to the
 * label's drawn width plus 35, recentres the sprite at the local origin and records that width in
 * buttonSizeX.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ResizeButtonBackground : MonoBehaviour {
    public float buttonSizeX;
    void Update()
    {
        ResizeSingleButton();
    }

   public void ResizeSingleButton()
    {
        GameObject inputField = gameObject;
        
        UILabel label = inputField.GetComponentInChildren<UILabel>();
        UISprite background = inputField.GetComponentInChildren<UISprite>();
        Vector3 backgroundSize = label.transform.localScale;
        Transform t = label.transform;
        Vector3 labelPosition = t.localPosition;
        Vector3 s = t.localScale;
        backgroundSize = (Vector3) label.relativeSize;
        backgroundSize.x *= s.x;
        // For example, relative width 4 at label scale 20 gives 80, so the sprite's x scale
        // becomes 115.
        backgroundSize.x += 35;
        backgroundSize.z = 1;
        buttonSizeX = backgroundSize.x;
        background.transform.LocalScaleSetX(backgroundSize.x);
        background.transform.LocalSetX(0f);
        background.transform.LocalSetY(0);
        background.transform.LocalSetZ(0);
        // Because this runs from Update, the collider call repeats every frame.
        NGUITools.AddWidgetCollider(inputField.GetComponent<UIButton>().gameObject);
    }
}
