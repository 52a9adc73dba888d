public static class MathUtils
{
	/// <summary>
	/// Maps value linearly from [inMin, inMax] onto [outMin, outMax], without clamping.
	/// </summary>
	public static float ValueMapping(float value, float inMin, float inMax, float outMin, float outMax)
	{
		return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
	}
}
