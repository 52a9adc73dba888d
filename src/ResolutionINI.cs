/*
 * Converts a Resolution to and from option text of the form width x height at rate Hz, for example
 * "1920x1080 at 60Hz".
 */
using System;
using UnityEngine;

public static class ResolutionINI
{
	private const string resolutionSeparator = "x";
	private const string refreshRateSeparator = " at ";
	private const string refreshRateSuffix = "Hz";
	
	public static Resolution ParseOptionsLine(string line)
	{
		//create strings of the parts of the char array
		//separated by the separatortags
		var split = line.Split(new string[]{resolutionSeparator, refreshRateSeparator, refreshRateSuffix},
			StringSplitOptions.None);
		
		return new Resolution
		{
			width       = int.Parse(split[0]),
			height      = int.Parse(split[1]),
			refreshRate = int.Parse(split[2])
		};
	}
	
	public static string ToOptionsLine(this Resolution resolution)
	{
		return resolution.width + resolutionSeparator + resolution.height + refreshRateSeparator + resolution.refreshRate + refreshRateSuffix;
	}
}
