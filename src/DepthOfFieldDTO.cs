/*
 * Holds a snapshot of eleven DepthOfFieldScatter settings. The scatter constructor reads them in,
 * and ApplyTo writes the same eleven back. Several names differ from the scatter fields:
 * FocalDistance maps to focalLength, MaxBlurDistance to maxBlurSize, OverlapSize to
 * foregroundOverlap and DefocusType to blurType.
 */
using UnityEngine;

public class DepthOfFieldDTO
{
    /// <summary>
    /// Leaves every property at its default: false, 0 or null.
    /// </summary>
    public DepthOfFieldDTO()
    {
    }

    public DepthOfFieldDTO(DepthOfFieldScatter depthOfFieldScatter)
    {
        Visualize = depthOfFieldScatter.visualizeFocus;

        FocalDistance = depthOfFieldScatter.focalLength;
        FocalSize = depthOfFieldScatter.focalSize;

        // Stores a reference to the Transform, so later changes to that object show through the
        // snapshot.
        FocusOnTransform = depthOfFieldScatter.focalTransform;
                
        Aperture = depthOfFieldScatter.aperture;
                
        SampleCount = depthOfFieldScatter.blurSampleCount;

        DefocusType = depthOfFieldScatter.blurType;

        MaxBlurDistance = depthOfFieldScatter.maxBlurSize;

        HighResolution = depthOfFieldScatter.highResolution;

        NearBlur = depthOfFieldScatter.nearBlur;
        OverlapSize = depthOfFieldScatter.foregroundOverlap;
    }

    public bool Visualize { get; set; }

    public float FocalDistance { get; set; }
    public float FocalSize { get; set; }
    public Transform FocusOnTransform { get; set; }

    public float Aperture { get; set; }

    public DepthOfFieldScatter.BlurType DefocusType { get; set; }
    public DepthOfFieldScatter.BlurSampleCount SampleCount { get; set; }

    public float MaxBlurDistance { get; set; }
    public bool HighResolution { get; set; }

    public bool NearBlur { get; set; }

    public float OverlapSize { get; set; }

    public void ApplyTo(DepthOfFieldScatter depthOfFieldScatter)
    {
        depthOfFieldScatter.visualizeFocus = Visualize;

        depthOfFieldScatter.focalLength = FocalDistance;
        depthOfFieldScatter.focalSize = FocalSize;
        depthOfFieldScatter.focalTransform = FocusOnTransform;

        depthOfFieldScatter.aperture = Aperture;

        depthOfFieldScatter.blurSampleCount = SampleCount;

        depthOfFieldScatter.blurType = DefocusType;

        depthOfFieldScatter.maxBlurSize = MaxBlurDistance;
        depthOfFieldScatter.highResolution = HighResolution;

        depthOfFieldScatter.nearBlur = NearBlur;
        depthOfFieldScatter.foregroundOverlap = OverlapSize;
    }

    public DepthOfFieldDTO Clone()
    {
        var newSelf = new DepthOfFieldDTO();
        return newSelf;
    }
}
