// Stand-in for Unity's standard-assets image effects: GlobalFog (Unity 4), its settings held.
using UnityEngine;

public class GlobalFog : PostEffectsBase
{
	public enum FogMode
	{
	}

	public FogMode fogMode;
	public float startDistance;
	public float globalDensity;
	public float heightScale;
	public float height;
	public Color globalFogColor;
	public Shader fogShader;
}
