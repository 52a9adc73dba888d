using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of the game's audio: one object kept over scene loads that holds the audio
/// controllers, the audio source pool and the Audio.AudioManagerMember children. A copy that comes
/// with a later scene removes itself; the live one tells its listeners when a scene is in place.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	/// <summary>
	/// The one source each looping cue (an ambience loop) plays on, until the pool takes it back.
	/// </summary>
	private readonly Dictionary<SECTR_AudioCue, LA_AudioSource> _cueSources = new Dictionary<SECTR_AudioCue, LA_AudioSource>();

	private bool _hasRefreshedScene;

	/// <summary>
	/// Sent once each scene has woken up, so controllers can hook into the scene's objects.
	/// </summary>
	public static event Action<AudioManager> OnRefreshSceneEvent;

	public static AudioManager Instance
	{
		get
		{
			// Looked up on first use, so the controllers next to it can ask in their own Awake,
			// before this one's has run. It never creates one: without it, audio stays off.
			if (_instance == null)
			{
				_instance = FindObjectOfType<AudioManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Does not look for an instance, unlike Instance.
	/// </summary>
	public static bool IsInstantiated
	{
		get { return _instance != null; }
	}

	/// <summary>
	/// Where sounds are heard from; null until a character is set up as the auditor.
	/// </summary>
	public static Auditor ActiveAuditor { get; set; }

	public static MasterReverbZone MasterReverbZone { get; set; }

	public static Transform AudioManagerTransform
	{
		get { return Instance.Transform; }
	}

	public Transform Transform
	{
		get { return transform; }
	}

	/// <summary>
	/// A zone the auditor hears as if it stood in it, e.g. a dialog camera's; null hands the zone
	/// back to the triggers the auditor stands in.
	/// </summary>
	public AudioZone AuditorAudioZoneOverride
	{
		set
		{
			if (ActiveAuditor != null)
			{
				ActiveAuditor.AudioZoneOverride = value;
			}
		}
	}

	private void Awake()
	{
		if (Instance != this)
		{
			// A copy from a later scene; the live manager and its members carry on.
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		// The first scene gets no OnLevelWasLoaded in Unity; a scene that did is not refreshed twice.
		if (_instance == this && !_hasRefreshedScene)
		{
			RefreshScene();
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		if (_instance == this)
		{
			RefreshScene();
		}
	}

	private void RefreshScene()
	{
		_hasRefreshedScene = true;
		if (OnRefreshSceneEvent != null)
		{
			OnRefreshSceneEvent(this);
		}
	}

	public static void StopAudioCue(SECTR_AudioCue audioCue)
	{
		// Zones stop their loops as they are destroyed, which may be after the manager.
		if (!IsInstantiated)
		{
			return;
		}
		_instance._StopAudioCue(audioCue);
	}

	public static void FadeOutAudioCue(SECTR_AudioCue audioCue, float fadeOutSpeed)
	{
		if (!IsInstantiated)
		{
			return;
		}
		_instance._FadeOutAudioCue(audioCue, fadeOutSpeed);
	}

	/// <summary>
	/// The looping source of the cue, made when it has none; null when none could be made.
	/// </summary>
	public static LA_AudioSource GetAudioSourceForAudioCue(SECTR_AudioCue audioCue)
	{
		if (!IsInstantiated)
		{
			return null;
		}
		return _instance._GetAudioSourceForAudioCue(audioCue);
	}

	private void _StopAudioCue(SECTR_AudioCue audioCue)
	{
		LA_AudioSource audioSource;
		if (_cueSources.TryGetValue(audioCue, out audioSource) && audioSource != null)
		{
			audioSource.Stop();
		}
	}

	private void _FadeOutAudioCue(SECTR_AudioCue audioCue, float fadeOutSpeed)
	{
		// Called every frame for a loop nobody owns, so only a playing source is faded, and it
		// stops once silent.
		LA_AudioSource audioSource;
		if (_cueSources.TryGetValue(audioCue, out audioSource) && audioSource != null && audioSource.IsPlaying)
		{
			audioSource.FadeOut(fadeOutSpeed, true);
		}
	}

	private LA_AudioSource _GetAudioSourceForAudioCue(SECTR_AudioCue audioCue)
	{
		LA_AudioSource audioSource;
		if (_cueSources.TryGetValue(audioCue, out audioSource) && audioSource != null)
		{
			return audioSource;
		}

		audioSource = JallaTec.Factory.New(audioCue)
			.SetLoops(true)
			.Instantiate(OnCueSourceReleased);
		if (audioSource != null)
		{
			_cueSources[audioCue] = audioSource;
		}
		return audioSource;
	}

	private void OnCueSourceReleased(LA_AudioSource audioSource)
	{
		// The pool took the stopped source back, so the cue gets a fresh one next time.
		foreach (var cueSource in _cueSources)
		{
			if (cueSource.Value == audioSource)
			{
				_cueSources.Remove(cueSource.Key);
				return;
			}
		}
	}
}
