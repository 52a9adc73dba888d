/*
 * Scrolls a renderer material's texture offset in proportion to elapsed time, using separate
 * speeds per axis; DoActivateTrigger toggles scrolling.
 */
using UnityEngine;
public class UVPanning : MonoBehaviour {

	public int materialSlot;
	public float horizontalScrollSpeed = 0.25f;
	public float verticalScrollSpeed = 0.25f;
	public bool scroll = true;
	public void FixedUpdate() {
		if(scroll) {
			float oset1 = Time.time * verticalScrollSpeed;
			float oset2 = Time.time * horizontalScrollSpeed;
			// An out-of-range slot falls back to the renderer's main material.
			if(materialSlot < 0 || materialSlot >= renderer.materials.Length) {
				renderer.material.mainTextureOffset = new Vector2(oset2, oset1);
			}
			else {
				renderer.materials[materialSlot].mainTextureOffset = new Vector2(oset2, oset1);
			}
		}
	}
	public void DoActivateTrigger() {
		scroll = !scroll;
	}
}
