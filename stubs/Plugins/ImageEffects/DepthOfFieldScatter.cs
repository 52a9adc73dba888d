// Stand-in for Unity's standard-assets image effects: DepthOfFieldScatter, its settings held.
using UnityEngine;

public class DepthOfFieldScatter : PostEffectsBase
{
	public enum BlurType
	{
	}

	public enum BlurSampleCount
	{
	}

	public bool visualizeFocus;
	public float focalLength;
	public float focalSize;
	public Transform focalTransform;
	public float aperture;
	public float maxBlurSize;
	public bool highResolution;
	public bool nearBlur;
	public float foregroundOverlap;
	public BlurType blurType;
	public BlurSampleCount blurSampleCount;
}
