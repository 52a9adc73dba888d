// Stand-in for Unity's standard-assets image effects: Tonemapping, its settings held.
using UnityEngine;

public class Tonemapping : PostEffectsBase
{
	public enum TonemapperType
	{
	}

	public enum AdaptiveTexSize
	{
	}

	public TonemapperType type;
	public AdaptiveTexSize adaptiveTextureSize;
	public AnimationCurve remapCurve;
	public float exposureAdjustment;
	public float middleGrey;
	public float white;
	public float adaptionSpeed;
	public Shader tonemapper;
	public bool validRenderTextureFormat;
}
