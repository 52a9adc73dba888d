// Stand-in for the Unity engine: audio (AudioClip, AudioSource playing for its clip's length, AudioListener, reverb zone and filters holding their settings); nothing is heard.
using System;

namespace UnityEngine
{
	public enum AudioReverbPreset
	{
		Off = 0,
		User = 27
	}

	public sealed class AudioClip : Object
	{
		// seconds; a placeholder clip is empty
		public float length { get; internal set; }

		public int samples { get; internal set; }
	}

	// Plays on real (unscaled) time, as audio ignores Time.timeScale: isPlaying until the clip's length has passed.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public int priority = 128;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;
		[NonSerialized] bool m_Playing;
		[NonSerialized] bool m_Paused;
		[NonSerialized] double m_StartTime;
		[NonSerialized] float m_PausedAt;

		void OnEnable()
		{
			if (playOnAwake && (object)clip != null && !m_Playing)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}

		float Elapsed
		{
			get { return m_Paused ? m_PausedAt : (float)(Time.s_Unscaled - m_StartTime); }
		}

		float ClipLength
		{
			get { return (object)clip != null ? clip.length : 0f; }
		}

		public bool isPlaying
		{
			get { return m_Playing && !m_Paused && (object)clip != null && (loop || Elapsed <= ClipLength); }
		}

		// the play position in seconds (wrapping when looping)
		public float time
		{
			get
			{
				if (!m_Playing)
					return 0f;
				float t = Elapsed;
				float length = ClipLength;
				if (length <= 0f)
					return 0f;
				return loop ? t % length : Mathf.Min(t, length);
			}
			set
			{
				if (m_Paused)
					m_PausedAt = value;
				else
					m_StartTime = Time.s_Unscaled - value;
			}
		}

		public int timeSamples
		{
			get { return ClipLength > 0f ? (int)(time / ClipLength * clip.samples) : 0; }
			set { time = (object)clip != null && clip.samples > 0 ? value * ClipLength / clip.samples : 0f; }
		}

		// from the start, or on from where Pause left it
		public void Play()
		{
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
				m_StartTime = Time.s_Unscaled - m_PausedAt;
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.s_Unscaled;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused)
				return;
			m_PausedAt = Elapsed;
			m_Paused = true;
		}

		// a "One shot audio" object at the point that plays the clip and goes when it ends
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Object.Destroy(go, (object)clip != null ? clip.length * Mathf.Max(Time.timeScale, 0.01f) : 0f);
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioReverbZone : Behaviour
	{
		public AudioReverbPreset reverbPreset;
		public float minDistance = 10f;
		public float maxDistance = 15f;
		public int room = -1000;
		public int roomHF = -100;
		public int roomLF;
		public float decayTime = 1.49f;
		public float decayHFRatio = 0.83f;
		public int reflections = -2602;
		public float reflectionsDelay = 0.007f;
		public int reverb = 200;
		public float reverbDelay = 0.011f;
		public float HFReference = 5000f;
		public float LFReference = 250f;
		public float roomRolloffFactor = 10f;
		public float diffusion = 100f;
		public float density = 100f;
	}

	public class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset;
		public float dryLevel;
		public float room;
		public float roomHF;
		public float roomLF;
		public float decayTime = 1f;
		public float decayHFRatio = 0.5f;
		public float reflectionsLevel = -10000f;
		public float reflectionsDelay;
		public float reverbLevel;
		public float reverbDelay = 0.04f;
		public float hfReference = 5000f;
		public float lFReference = 250f;
		public float roomRolloff = 10f;
		public float diffusion = 100f;
		public float density = 100f;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		// (sic) Unity 4's spelling
		public float lowpassResonaceQ = 1f;
	}

	public class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		// (sic) Unity 4's spelling
		public float highpassResonaceQ = 1f;
	}

	public class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel = 0.5f;
	}
}
