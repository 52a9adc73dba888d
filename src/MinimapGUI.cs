using UnityEngine;

public class MinimapGUI : MonoBehaviour {
	
	public RenderTexture minimapTex;
	public Material minimapMat;			// This is the base that gets applied to the map renderer. just a black material.
	public Material minimapMatMask;		//This is the material used to show the mask of a minimap.

	// Draws the texture to the GUI if needed
	void OnGUI () {
        // OnGUI runs several times per frame; drawing only on the Repaint pass keeps layout and
        // input passes from drawing too.
        if (Event.current.type == EventType.Repaint) {
            // Fills the bottom-right quarter: it starts at the screen centre and is half the
            // screen wide and high.
            Graphics.DrawTexture(new Rect(Screen.width / 2f, Screen.height / 2f, Screen.width / 2f, Screen.height / 2f),  minimapTex, minimapMatMask);
        }
	}
}
