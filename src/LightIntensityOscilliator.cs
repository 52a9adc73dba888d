/*
 * Sets the light's intensity every frame, either by sampling a custom curve that loops over its
 * last key's time, or from a sine wave between 0 and maxIntensity. Start picks where the curve
 * playback begins.
 */
using UnityEngine;

public class LightIntensityOscilliator : MonoBehaviour
{

    public int maxIntensity = 8;
    public int oscilliationSpeed = 1;

    public bool useCustomCurve;
    public AnimationCurve curve;
    public bool useCustomStartingOffset;
    public float customStartingOffset;

    private float curveProgress;

    void Start()
    {
        if(useCustomStartingOffset)
        {
            curveProgress = customStartingOffset;
        }
        else if(useCustomCurve)
        {
            // A random start within the curve's length puts lights with the same curve out of
            // step. An empty curve has no keys, so this would throw.
            curveProgress = Random.Range(0, curve.keys[curve.length - 1].time);
        }
    }

    void Update()
    {
        if (light != null)
        {
            if(useCustomCurve)
            {
                light.intensity = curve.Evaluate(curveProgress);
                curveProgress += Time.deltaTime;
                if(curveProgress > curve.keys[curve.length-1].time)
                {
                    // Wraps to 0 instead of keeping the overshoot, so the time past the last key
                    // is dropped.
                    curveProgress = 0; //reset
                }
            }
            else
            {
                // For example, with maxIntensity 8 and sin 0.5 the intensity is 8 - 4 = 4. It
                // peaks at 8 when the sine is 0 and repeats every π/oscilliationSpeed seconds.
                light.intensity = maxIntensity - Mathf.Abs(Mathf.Sin(Time.time * oscilliationSpeed) * maxIntensity);
            }
        }
    }
}
