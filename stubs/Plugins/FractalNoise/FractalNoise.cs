// Stand-in for the FractalNoise sample class: Musgrave's hybrid multifractal over 2D gradient (Perlin) noise.
using System;

public class FractalNoise
{
	private readonly float[] exponent;
	private readonly float lacunarity;
	private readonly float octaves;

	// A fixed permutation, so the same inputs always give the same noise.
	private static readonly int[] perm = MakePermutation();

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

	private static int[] MakePermutation()
	{
		int[] p = new int[512];
		Random random = new Random(0);
		for (int i = 0; i < 256; i++)
			p[i] = i;
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int swap = p[i];
			p[i] = p[j];
			p[j] = swap;
		}
		for (int i = 0; i < 256; i++)
			p[256 + i] = p[i];
		return p;
	}

	// Gradient noise in about [-1, 1], zero at the lattice points.
	private static float Noise(float x, float y)
	{
		int xi = (int)Math.Floor(x);
		int yi = (int)Math.Floor(y);
		float xf = x - xi;
		float yf = y - yi;
		xi &= 255;
		yi &= 255;
		float u = Fade(xf);
		float v = Fade(yf);
		int aa = perm[perm[xi] + yi];
		int ab = perm[perm[xi] + yi + 1];
		int ba = perm[perm[xi + 1] + yi];
		int bb = perm[perm[xi + 1] + yi + 1];
		float x1 = Lerp(u, Grad(aa, xf, yf), Grad(ba, xf - 1f, yf));
		float x2 = Lerp(u, Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f));
		return Lerp(v, x1, x2);
	}

	private static float Fade(float t)
	{
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	private static float Lerp(float t, float a, float b)
	{
		return a + t * (b - a);
	}

	// One of eight gradient directions, picked by the hash.
	private static float Grad(int hash, float x, float y)
	{
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return -x + y;
			case 2: return x - y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}
}
