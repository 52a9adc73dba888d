/*
 * Inspector toggles drive one-shot actions. applyTextureLimit sets the global master texture
 * limit, and printAllTextures logs the count and names of all loaded Texture2D objects. Each flag
 * resets after running, and unused assets are then unloaded.
 */
using UnityEngine;

public class TextureTest : MonoBehaviour {
	public int textureLimit;
	public bool applyTextureLimit;
	
	public bool printAllTextures;
	// Update is called once per frame
	void Update () {
		if(applyTextureLimit) {
			QualitySettings.masterTextureLimit = textureLimit;
			applyTextureLimit = false;
			Resources.UnloadUnusedAssets();
		}
		
		if(printAllTextures) {
			Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture2D));
			Debug.Log(textures.Length);
			string texture_names = string.Empty;
			for(int i = 0 ; i < textures.Length; ++i) {
				// Each name gets its own line, so the logged string starts with a newline.
				texture_names += "\n" + textures[i].name;
			}
			Debug.Log(texture_names);
			printAllTextures = false;
			Resources.UnloadUnusedAssets();
		}
	}
}
