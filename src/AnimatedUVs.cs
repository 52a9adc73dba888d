/*
 * Scrolls a material's texture by adding uvAnimationRate times frame time to an offset each
 * LateUpdate; the offset keeps growing while the renderer is hidden.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	public string textureName = "_MainTex";

	Vector2 uvOffset = Vector2.zero;

	// Update is called once per frame
	void LateUpdate ()
    {
        uvOffset += (uvAnimationRate * Time.deltaTime);

        if (renderer.enabled)
		{
            renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
