/*
 * Static entry points that set the volume of the master, music, sound effect or voice bus from
 * AudioBusManager to the given value.
 */
using UnityEngine;

public static class JallaTecSettings
{	
	// Master Volume
	public static void ApplyMasterVolume(float volume)
	{
		AudioBusManager.GetMasterBus().Volume = volume;
	}

	// Music Volume
	public static void ApplyMusicVolume(float volume)
	{
		AudioBusManager.GetMusicBus().Volume = volume;
	}

	// Sound effects Volume
	public static void ApplyEffectsVolume(float volume)
	{
		AudioBusManager.GetSFXBus().Volume = volume;
	}

	// Voice Volume
	public static void ApplyVoiceVolume(float volume)
	{
		AudioBusManager.GetVoiceBus().Volume = volume;
	}
}
