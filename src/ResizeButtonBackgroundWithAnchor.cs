/*
 * Runs in edit mode too, resizing a button's background sprite to its label's width every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeButtonBackgroundWithAnchor : MonoBehaviour {
	public float buttonSizeX;
	void Update () {
		ResizeSingleButton();
		
	}
	
	public void ResizeSingleButton()
	{		
		GameObject button = this.gameObject;
		
		UILabel label = button.GetComponentInChildren<UILabel>();
		UISprite sprite = button.GetComponentInChildren<UISprite>();

		Vector3 size = label.transform.localScale;
		Transform t = label.transform;
		Vector3 pos = t.localPosition;
		Vector3 itemScale = t.localScale;
		
		// Width is the label's relative size times its x scale plus 35 padding: relative 2 at
		// scale 20 gives 75.
		size = label.relativeSize;
		size.x *= itemScale.x;
		size.x += 35;
		size.z = 1;
		buttonSizeX = size.x;
		
		CSTransform.LocalScaleSetX(sprite.transform, size.x);
	
					
		// Refits the button's collider after the sprite has been resized.
		NGUITools.AddWidgetCollider(button.GetComponent<UIButton>().gameObject);
	}
	
}
