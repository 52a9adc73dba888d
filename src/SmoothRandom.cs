/*
 * Produces slowly varying pseudo-random values from one shared FractalNoise, created on first use
 * and sampled at an offset that grows with time and speed.
 */
using UnityEngine;

public class SmoothRandom
{
    static FractalNoise s_Noise;

    public static Vector3 GetVector3(float speed)
    {
        // With Time.time 10 and speed 1, offs is 0.1; the three axes differ only by their second
        // noise argument.
        float offs = Time.time * .01f * speed;

        return new Vector3(Get().HybridMultifractal(offs, 15.73f, .58f), Get().HybridMultifractal(offs, 63.94f, .58f), Get().HybridMultifractal(offs, .2f, .58f));
    }

    public static float Get(float speed)
    {
        float offs = Time.time * .01f * speed;
        return Get().HybridMultifractal(offs * 0.01f, 15.7f, .65f);
    }

    static FractalNoise Get()
    {
        if (s_Noise == null)
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);

        return s_Noise;
    }
}
