/*
 * Keeps one named bus per key and hands out the shared buses that other audio code routes through.
 * Every static accessor goes through Instance to _GetBus, which creates a bus on first request and
 * caches it, so a bus exists as soon as anything asks for it. Awake builds the default routing
 * graph once, on the manager that Instance resolves to. RemoveBus only drops the cache entry and
 * recovers the key from the bus GameObject's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioBusManager : Audio.AudioManagerMember<AudioBusManager>
{
	private const string MASTER_BUS = "MASTER";
	private const string MASTER_SUPPRESSOR_BUS = "MASTER_SUPPRESSOR";
	private const string SFX_BUS = "SFX";
	private const string MUSIC_BUS = "MUSIC";
	private const string MUSIC_INGAME_BUS = "MUSIC_INGAME";
	private const string MUSIC_SUPPRESSOR_BUS = "MUSIC_SUPPRESSOR";
	private const string VOICE_BUS = "VOICE";
	private const string LEVEL_BUS = "LEVEL";
	private const string LEVEL_SFX_BUS = "LEVEL_SFX";
	private const string LEVEL_AMBIENCE_BUS = "LEVEL_AMBIENCE";
	private const string LEVEL_VOICE_BUS = "LEVEL_VOICE";
	private const string AGENT_SFX_BUS = "AGENT_SFX";
	private const string AGENT_MC_BUS = "AGENT_MC";
	private const string AGENT_LEVEL_BUS = "AGENT_LEVEL";
	private const string MC_BUS = "MC";
	private const string MC_VOICE_BUS = "MC_VOICE";
	private const string MC_SFX_BUS = "MC_SFX";
	private const string MC_LEVEL_BUS = "MC_LEVEL";
	private const string GLOBAL_RADIO_BUS = "GLOBAL_RADIO";
	private const string LEVEL_RADIO_BUS = "LEVEL_RADIO";
	private const string VOICE_PROPAGATION_BUS = "VOICE_PROPAGATION";
	private const string LEVEL_SFX_PROPAGATION_BUS = "LEVEL_SFX_PROPAGATION";

	/// <summary>
	/// Filled lazily by _GetBus; each value sits on its own child GameObject named "AudioBus_" plus
	/// the key, and _RemoveBus depends on that naming.
	/// </summary>
	private Dictionary<string, LA_AudioBus> _managedAudioBusses = new Dictionary<string, LA_AudioBus>();

	/// <summary>
	/// Any name is accepted: an unknown name creates a new bus that this class never configures, so
	/// a misspelled name gives a fresh bus instead of an error.
	/// </summary>
	public static LA_AudioBus GetBus(string name)
	{
		return Instance._GetBus(name);
	}

	public static LA_AudioBus GetMasterBus()
	{
		return Instance._GetBus(MASTER_BUS);
	}

	public static LA_AudioBus GetMasterSuppressorBus()
	{
		return Instance._GetBus(MASTER_SUPPRESSOR_BUS);
	}

	public static LA_AudioBus GetSFXBus()
	{
		return Instance._GetBus(SFX_BUS);
	}

	public static LA_AudioBus GetMusicBus()
	{
		return Instance._GetBus(MUSIC_BUS);
	}

	public static LA_AudioBus GetMusicSuppressorBus()
	{
		return Instance._GetBus(MUSIC_SUPPRESSOR_BUS);
	}

	public static LA_AudioBus GetIngameMusicBus()
	{
		return Instance._GetBus(MUSIC_INGAME_BUS);
	}

	public static LA_AudioBus GetVoiceBus()
	{
		return Instance._GetBus(VOICE_BUS);
	}

	public static LA_AudioBus GetLevelBus()
	{
		return Instance._GetBus(LEVEL_BUS);
	}

	public static LA_AudioBus GetLevelSFXBus()
	{
		return Instance._GetBus(LEVEL_SFX_BUS);
	}

	public static LA_AudioBus GetLevelVoiceBus()
	{
		return Instance._GetBus(LEVEL_VOICE_BUS);
	}

	public static LA_AudioBus GetAgentSFXBus()
	{
		return Instance._GetBus(AGENT_SFX_BUS);
	}

	public static LA_AudioBus GetAgentMCBus()
	{
		return Instance._GetBus(AGENT_MC_BUS);
	}

	public static LA_AudioBus GetAgentLevelBus()
	{
		return Instance._GetBus(AGENT_LEVEL_BUS);
	}

	public static LA_AudioBus GetMCBus()
	{
		return Instance._GetBus(MC_BUS);
	}

	public static LA_AudioBus GetMCVoiceBus()
	{
		return Instance._GetBus(MC_VOICE_BUS);
	}

	public static LA_AudioBus GetMCSFXBus()
	{
		return Instance._GetBus(MC_SFX_BUS);
	}

	public static LA_AudioBus GetMCLevelBus()
	{
		return Instance._GetBus(MC_LEVEL_BUS);
	}

	public static LA_AudioBus GetVoicePropagationBus()
	{
		return Instance._GetBus(VOICE_PROPAGATION_BUS);
	}

	public static LA_AudioBus GetLevelSFXPropagationBus()
	{
		return Instance._GetBus(LEVEL_SFX_PROPAGATION_BUS);
	}

	public static LA_AudioBus GetGlobalRadioBus()
	{
		return Instance._GetBus(GLOBAL_RADIO_BUS);
	}

	public static LA_AudioBus GetLevelRadioBus()
	{
		return Instance._GetBus(LEVEL_RADIO_BUS);
	}

	/// <summary>
	/// Does nothing unless IsInstantiated is true, so it does not go through Instance when no
	/// manager exists.
	/// </summary>
	public static void RemoveBus(LA_AudioBus audioBus)
	{
		if (AudioBusManager.IsInstantiated)
		{
			AudioBusManager.Instance._RemoveBus(audioBus);
		}
	}

	private void Awake()
	{
		// Only this component is destroyed, not its GameObject, and the early return keeps a
		// duplicate from building a second graph.
		if (AudioBusManager.Instance != this)
		{
			Destroy(this);
			return;
		}
		_InitializeDefaultBusGraph();
	}

	/// <summary>
	/// The resulting tree is as follows. SFX, MUSIC, VOICE, MC, MC_LEVEL, AGENT_MC and AGENT_LEVEL
	/// feed MASTER. MUSIC_INGAME feeds MUSIC, AGENT_SFX and MC_SFX feed SFX, and MC_VOICE feeds MC.
	/// LEVEL_SFX and LEVEL_VOICE feed LEVEL. The propagation buses feed LEVEL_SFX or LEVEL_VOICE,
	/// LEVEL_RADIO feeds LEVEL_VOICE and GLOBAL_RADIO feeds VOICE.
	/// </summary>
	private void _InitializeDefaultBusGraph()
	{
		var mainBus = _GetBus(MASTER_BUS);
		// The suppressor is never added into the tree; it only serves as MASTER's remote VCA for
		// volume.
		mainBus.RemoteVCA = _GetBus(MASTER_SUPPRESSOR_BUS);
		mainBus.UseRemoteVCAVolume = true;

		_GetBus(SFX_BUS).AddToBus(mainBus);
		_GetBus(MUSIC_BUS).AddToBus(mainBus);
		_GetBus(MUSIC_BUS).RemoteVCA = _GetBus(MUSIC_SUPPRESSOR_BUS);
		_GetBus(MUSIC_BUS).UseRemoteVCAVolume = true;

		// Some calls pass a parent by name and others pass the bus object; both resolve to the
		// same cached bus.
		_GetBus(MUSIC_INGAME_BUS).AddToBus(MUSIC_BUS);

		_GetBus(VOICE_BUS).AddToBus(mainBus);
		_GetBus(VOICE_BUS).HighpassCutoff = 100;

		// LEVEL is given no parent here and starts at volume 0.
		_GetBus(LEVEL_BUS).Volume = 0;

		_GetBus(MC_LEVEL_BUS).AddToBus(mainBus);
		_GetBus(MC_BUS).AddToBus(mainBus);
		_GetBus(AGENT_MC_BUS).AddToBus(mainBus);
		_GetBus(AGENT_LEVEL_BUS).AddToBus(mainBus);

		_GetBus(AGENT_SFX_BUS).AddToBus(SFX_BUS);
		_GetBus(MC_SFX_BUS).AddToBus(SFX_BUS);

		_GetBus(LEVEL_SFX_BUS).AddToBus(LEVEL_BUS);
		// LEVEL_SFX is routed under LEVEL but takes its volume from SFX as remote VCA, so changing
		// SFX volume also scales level effects.
		_GetBus(LEVEL_SFX_BUS).RemoteVCA = _GetBus(SFX_BUS);
		_GetBus(LEVEL_SFX_BUS).UseRemoteVCAVolume = true;

		_GetBus(LEVEL_SFX_PROPAGATION_BUS).AddToBus(LEVEL_SFX_BUS);
		// Propagation buses cut everything above their lowpass cutoff and play at 0.4 volume.
		_GetBus(LEVEL_SFX_PROPAGATION_BUS).LowpassCutoff = 1200;
		_GetBus(LEVEL_SFX_PROPAGATION_BUS).Volume = 0.4f;

		_GetBus(LEVEL_VOICE_BUS).AddToBus(LEVEL_BUS);
		_GetBus(LEVEL_VOICE_BUS).RemoteVCA = _GetBus(VOICE_BUS);
		_GetBus(LEVEL_VOICE_BUS).UseRemoteVCAVolume = true;
		// LEVEL_VOICE also takes its highpass from VOICE, so the 100 Hz cutoff set on VOICE
		// carries over; MC_VOICE below does the same.
		_GetBus(LEVEL_VOICE_BUS).UseRemoteVCAHighpass = true;

		_GetBus(MC_VOICE_BUS).AddToBus(MC_BUS);
		_GetBus(MC_VOICE_BUS).RemoteVCA = _GetBus(VOICE_BUS);
		_GetBus(MC_VOICE_BUS).UseRemoteVCAVolume = true;
		_GetBus(MC_VOICE_BUS).UseRemoteVCAHighpass = true;

		_GetBus(VOICE_PROPAGATION_BUS).AddToBus(LEVEL_VOICE_BUS);
		_GetBus(VOICE_PROPAGATION_BUS).LowpassCutoff = 6200;
		_GetBus(VOICE_PROPAGATION_BUS).HighpassCutoff = 260;
		_GetBus(VOICE_PROPAGATION_BUS).Volume = 0.4f;

		_GetBus(GLOBAL_RADIO_BUS).AddToBus(VOICE_BUS);
		// Both radio buses band-limit to 1500–7000 Hz and add distortion: global at 0.6 distortion
		// and 0.4 volume, level at 0.5 and 0.5.
		_GetBus(GLOBAL_RADIO_BUS).LowpassCutoff = 7000;
		_GetBus(GLOBAL_RADIO_BUS).HighpassCutoff = 1500;
		_GetBus(GLOBAL_RADIO_BUS).Distortion = 0.6f;
		_GetBus(GLOBAL_RADIO_BUS).Volume = 0.4f;

		_GetBus(LEVEL_RADIO_BUS).AddToBus(LEVEL_VOICE_BUS);
		_GetBus(LEVEL_RADIO_BUS).LowpassCutoff = 7000;
		_GetBus(LEVEL_RADIO_BUS).HighpassCutoff = 1500;
		_GetBus(LEVEL_RADIO_BUS).Distortion = 0.5f;
		_GetBus(LEVEL_RADIO_BUS).Volume = 0.5f;
	}

	private LA_AudioBus _GetBus(string name)
	{
		if (!_managedAudioBusses.ContainsKey(name))
		{
			var audioBusGO = new GameObject("AudioBus_" + name);
			// Parenting under the manager means destroying the manager's GameObject also destroys
			// every bus it created.
			audioBusGO.transform.parent = transform;
			var audioBus = audioBusGO.AddMissingComponent<LA_AudioBus>();
			_managedAudioBusses[name] = audioBus;
		}

		return _managedAudioBusses[name];
	}

	private void _RemoveBus(LA_AudioBus audioBus)
	{
		// Strips the 9-character "AudioBus_" prefix to get the key back, e.g. "AudioBus_SFX" gives
		// "SFX". A renamed bus GameObject is therefore not found, and Remove then just returns
		// false.
		_managedAudioBusses.Remove(audioBus.name.Substring(9));
	}
}
