namespace Audio.Interpolation
{
	/// <summary>
	/// How an NInterpolator steps toward its end value: by adding, or by multiplying in log space.
	/// </summary>
	public enum InterpolationType
	{
		Linear,
		Logarithmic
	}
}
