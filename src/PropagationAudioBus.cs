/*
 * Applies the inspector volume and filter cutoffs to this bus once, in Start.
 */
using UnityEngine;

public class PropagationAudioBus : LA_AudioBus
{
	public float volume = 1f;
	public float lowpassHz = 22000f;
	public float highpassHz = 20f;
	// Use this for initialization
	void Start ()
	{
		Volume			= volume;
		LowpassCutoff	= lowpassHz;
		HighpassCutoff	= highpassHz;
	}
}
