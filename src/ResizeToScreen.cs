/*
 * Sizes this object's GUITexture to the full screen width at a 16:9 height, centred by negative
 * half-size offsets.
 */
using UnityEngine;

public class ResizeToScreen : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		ResizeToScreenSize();
	}
	
	public void ResizeToScreenSize()
	{
		float width = Screen.width;
		// Example: width 1920 gives height 1080 and an inset of (-960, -540, 1920, 1080).
		float height = width*9/16;
		float heightUIAdd = -height/2;
		float widthUIAdd = -width/2;
		guiTexture.pixelInset = new Rect(widthUIAdd, heightUIAdd, width, height);
}
}
