/*
 * Serializable bus settings: volume plus lowpass and highpass cutoffs.
 */
using System;


namespace Audio
{
	[Serializable]
	public class AudioBusValues
	{
		public float Volume = 1f;
		public float LowpassCutoff = 22000f;
		public float HighpassCutoff = 20f;
	}
}
