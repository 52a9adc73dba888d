// Stand-in for the FractalNoise sample class: Musgrave's hybrid multifractal over 2D gradient (Perlin) noise.
using System;

public class FractalNoise
{
	private readonly float[] exponent;
	private readonly float lacunarity;
	private readonly float octaves;

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		lacunarity = inLacunarity;
		octaves = inOctaves;
		// The weight of each octave falls with its frequency: lacunarity^(-i*H).
		exponent = new float[(int)inOctaves + 1];
		float frequency = 1f;
		for (int i = 0; i < exponent.Length; i++)
		{
			exponent[i] = (float)Math.Pow(frequency, -inH);
			frequency *= lacunarity;
		}
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (Noise(x, y) + offset) * exponent[0];
		float weight = result;
		x *= lacunarity;
		y *= lacunarity;
		int i;
		for (i = 1; i < (int)octaves; i++)
		{
			if (weight > 1f)
				weight = 1f;
			float signal = (Noise(x, y) + offset) * exponent[i];
			result += weight * signal;
			weight *= signal;
			x *= lacunarity;
			y *= lacunarity;
		}
		// The fractional part of the octave count adds a part of one more octave.
		float remainder = octaves - (int)octaves;
		if (remainder > 0f)
			result += remainder * Noise(x, y) * exponent[i];
		return result;
	}

	// Gradient (Perlin) noise in about [-1, 1]: the engine's, moved from [0, 1].
	private static float Noise(float x, float y)
	{
		return UnityEngine.Mathf.PerlinNoise(x, y) * 2f - 1f;
	}
}
