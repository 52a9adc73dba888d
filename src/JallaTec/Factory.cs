/*
 * Builds pooled audio sources through a reusable configuration object whose setters can be
 * chained. New takes a factory from a shared static free list, or creates one if the list is
 * empty, then resets it and sets the cue, bus and position. The chained setters only record
 * settings in fields and touch no audio source. Instantiate copies those settings onto a source
 * requested from LA_AudioSourcePool. On every exit, whether it succeeds or not, Instantiate
 * appends the factory back to the free list, so a factory must not be used after Instantiate or
 * InstantiateAndPlay because the next New may hand it out again.
 */
using JallaTec;
using System.Collections.Generic;
using UnityEngine;

namespace JallaTec
{
	public class Factory
	{
		/// <summary>
		/// New removes factories from the front of this list, and every exit from Instantiate
		/// appends the factory at the back.
		/// </summary>
		private static readonly LinkedList<Factory> _AvailableFactories = new LinkedList<Factory>();
		private SECTR_AudioCue _audioAsset;
		private AudioClip _audioClip;
		private LA_AudioBus _audioBus;
		private LA_AudioBus _remoteVCA;
		private Vector3 _position = new Vector3();
		private Transform _parent;
		private float _volume = 1f;
		private float _clipVolume = 1f;
		private float _pitch = 1f;
		private float _clipPitch = 1f;
		private float _lowpassCutoff = 22000f;
		private float _highpassCutoff = 20f;
		private ReverbZoneDef _reverbPreset;
		private float _pan2d;
		private int _priority = 128;
		private string _template = "DEFAULT";
		private bool _loops;
		/// <summary>
		/// SetAudioZoneBus sets this and SetAudioBus and Reset clear it; while it is true,
		/// Instantiate returns null unless a remote VCA has been set.
		/// </summary>
		private bool _mustHaveRemoteVCA;
		private bool _playsForMC = true;
		private bool _useRemoteVCAVolume;
		private bool _useRemoteVCALowpass;
		private bool _useRemoteVCAHighpass;
		private bool _isPausable = true;
		private bool _keepPlayingOnZeroVolume;

		/// <summary>
		/// The constructor is private so that instances come only from New, which always runs Reset
		/// before handing one out.
		/// </summary>
		private Factory() { }

		public static Factory New(SECTR_AudioCue audioCue = null, Vector3 position = new Vector3(), LA_AudioBus audioBus = null)
		{
			Factory factory = _AvailableFactories.First != null ? _AvailableFactories.First.Value : null;
			if (factory != null)
			{
				_AvailableFactories.RemoveFirst();
			}
			else
			{
				factory = new Factory();
			}

			// Reset is needed here because a factory taken from the pool still holds the previous
			// caller's settings.
			factory.Reset();
			factory._audioAsset = audioCue;
			factory._audioBus = audioBus;
			factory._position = position;

			return factory;
		}

		public static Factory NewWithLowestPriority(SECTR_AudioCue audioCue = null, Vector3 position = new Vector3(), LA_AudioBus audioBus = null)
		{
			// This delegates straight to New, so the priority stays at the 128 that Reset sets
			// unless SetPriority is called.
			Factory factory = New(audioCue, position, audioBus);
			return factory;
		}

		public static Factory NewWithHighestPriority(SECTR_AudioCue audioCue = null, Vector3 position = new Vector3(), LA_AudioBus audioBus = null)
		{
			// Like NewWithLowestPriority, this leaves the priority at the Reset default.
			Factory factory = New(audioCue, position, audioBus);
			return factory;
		}

		public Factory Reset()
		{
			_audioAsset = null;
			_audioClip = null;
			_audioBus = null;
			_remoteVCA = null;
			_position = new Vector3();
			_parent = null;
			_volume = 1f;
			_clipVolume = 1f;
			_pitch = 1f;
			_clipPitch = 1f;
			_lowpassCutoff = 22000f;
			_highpassCutoff = 20f;
			_reverbPreset = null;
			_pan2d = 0f;
			_priority = 128;
			_template = "DEFAULT";
			_loops = false;
			_mustHaveRemoteVCA = false;
			_playsForMC = true;
			_isPausable = true;
			_keepPlayingOnZeroVolume = false;
			return this;
		}

		public Factory SetAudioClip(AudioClip audioClip)
		{
			_audioClip = audioClip;

			// Clip and cue exclude each other: a non-null clip clears the cue and SetAudioCue does
			// the reverse, so the last non-null one set wins, while passing null leaves the other
			// unchanged.
			if (audioClip != null)
			{
				_audioAsset = null;
			}

			return this;
		}

		public Factory SetVolume(float volume)
		{
			_volume = volume;
			return this;
		}

		public Factory SetClipVolume(float clipVolume)
		{
			_clipVolume = clipVolume;
			return this;
		}

		public Factory SetPitch(float pitch)
		{
			_pitch = pitch;
			return this;
		}

		public Factory SetClipPitch(float clipPitch)
		{
			_clipPitch = clipPitch;
			return this;
		}

		public Factory SetPan2D(float pan2D)
		{
			_pan2d = pan2D;
			return this;
		}

		public Factory SetLowpassCutoff(float lowpassCutoff)
		{
			_lowpassCutoff = lowpassCutoff;
			return this;
		}

		public Factory SetHighpassCutoff(float highpassCutoff)
		{
			_highpassCutoff = highpassCutoff;
			return this;
		}

		public Factory SetReverbPreset(ReverbZoneDef reverbPreset)
		{
			_reverbPreset = reverbPreset;
			return this;
		}

		public Factory SetKeepPlayingOnZeroVolume(bool keepPlaying)
		{
			_keepPlayingOnZeroVolume = keepPlaying;
			return this;
		}

		public Factory SetAudioCue(SECTR_AudioCue audioCue)
		{
			_audioAsset = audioCue;

			if (_audioAsset != null)
			{
				// If the user assigned an Audio Cue, the clip from the Audio
				// Cue take priority.
				_audioClip = null;
			}

			return this;
		}

		public Factory SetAudioBus(LA_AudioBus audioBus)
		{
			// Choosing a bus directly drops the remote VCA requirement, so calling SetAudioBus
			// after SetAudioZoneBus lets Instantiate succeed without a remote VCA.
			_mustHaveRemoteVCA = false;
			_audioBus = audioBus;
			return this;
		}

		public Factory SetRemoteVCA(LA_AudioBus audioBus)
		{
			_remoteVCA = audioBus;
			return this;
		}

		public Factory UseLevelBus()
		{
			_audioBus = AudioBusManager.GetLevelBus();
			return this;
		}

		public Factory SetPosition(Vector3 position)
		{
			_position = position;
			return this;
		}

		public Factory SetPriority(int priority)
		{
			_priority = priority;
			return this;
		}

		public Factory SetTemplate(string template)
		{
			_template = template;
			return this;
		}

		public Factory SetLoops(bool loops)
		{
			_loops = loops;
			return this;
		}

		public Factory SetUseRemoteVCAVolume(bool use)
		{
			_useRemoteVCAVolume = use;
			return this;
		}

		public Factory SetUseRemoteVCALowpass(bool use)
		{
			_useRemoteVCALowpass = use;
			return this;
		}

		public Factory SetUseRemoteVCAHighpass(bool use)
		{
			_useRemoteVCAHighpass = use;
			return this;
		}

		public Factory SetParent(Transform parent)
		{
			_parent = parent;
			// The parent's position is copied once at this point, so the parent must be non-null;
			// a later SetPosition overrides it, and Instantiate places the source at this position
			// before attaching it to the parent.
			_position = parent.position;
			return this;
		}

		public Factory SetAudioZoneBus(LA_AudioBus audioBus)
		{
			// A zone sound plays on the level SFX bus and uses the zone bus as its remote VCA,
			// taking volume, lowpass and highpass from it; a null zone bus makes Instantiate
			// return null.
			_mustHaveRemoteVCA = true;
			_audioBus = AudioBusManager.GetLevelSFXBus();
			_remoteVCA = audioBus;
			_useRemoteVCAHighpass = true;
			_useRemoteVCALowpass = true;
			_useRemoteVCAVolume = true;
			return this;
		}

		public Factory SetPlaysForMC(bool playsForMC)
		{
			_playsForMC = playsForMC;
			return this;
		}

		public Factory SetPausable(bool pausable)
		{
			_isPausable = pausable;
			return this;
		}

		public LA_AudioSource Instantiate(LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler releaseCallback = null)
		{
			// With nothing to play, the factory still goes back to the pool and the caller gets
			// null.
			if (_audioAsset == null && _audioClip == null)
			{
				_AvailableFactories.AddLast(this);
				return null;
			}

			// If our audio clip doesn't play in MC environment, return null
			if (!_playsForMC && GameInfo.gameRole == GameRole.MC)
			{
				_AvailableFactories.AddLast(this);
				return null;
			}

			// If no remote vca was set, but we must have one, return null
			if (_mustHaveRemoteVCA && _remoteVCA == null)
			{
				_AvailableFactories.AddLast(this);
				return null;
			}

			// Default the volumes
			LA_AudioSource audioSource = null;
			float assetClipVolume = 1f;
			float assetClipPitch = 1f;

			// Audio Cue overrides any Audio Clip that has been set
			if (_audioAsset != null)
			{
				// The cue's clip replaces any stored clip; if GetClip yields null, no source is
				// requested and the null path below is taken.
				_audioClip = _audioAsset.GetClip();
				assetClipVolume = _audioAsset.GetClipVolume();
				assetClipPitch = _audioAsset.GetClipPitch();
			}

			// We got an Audio Clip
			if (_audioClip != null)
			{
				audioSource = LA_AudioSourcePool.RequestNewAudioSource(_template, null);
				audioSource.CurrentClip = _audioClip;

				// The asset volume and the defined volume apply multiplicative
				audioSource.ClipVolume = assetClipVolume * _clipVolume;
				// For example, a cue clip volume of 0.5 combined with SetClipVolume(0.8) gives a
				// ClipVolume of 0.4, and pitch is combined the same way.
				audioSource.ClipPitch = assetClipPitch * _clipPitch;

				if (_audioBus != null)
				{
					audioSource.AddToBus(_audioBus);
				}
				else
				{
					// Without an explicit bus, the source goes to the SFX bus.
					audioSource.AddToSFXBus();
				}

				audioSource.transform.position = _position;
			}

			// In case we weren't able to create an audio source, keep cleaning
			// up the factory
			if (audioSource == null)
			{
				_AvailableFactories.AddLast(this);
				return null;
			}

			// Assign general parameters
			audioSource.Volume = _volume;
			audioSource.Pitch = _pitch;
			audioSource.Pan2D = _pan2d;
			audioSource.LowpassCutoff = _lowpassCutoff;
			audioSource.HighpassCutoff = _highpassCutoff;

			// Add Reverb Preset if applicable
			if (_reverbPreset)
			{
				audioSource.Reverb = _reverbPreset;
			}

			audioSource.Priority = _priority;
			audioSource.Loops = _loops;
			audioSource.KeepPlayingOnZeroVolume = _keepPlayingOnZeroVolume;

			if (_parent != null)
			{
				audioSource.transform.parent = _parent;
			}

			if (_remoteVCA != null)
			{
				audioSource.RemoteVCA = _remoteVCA;
				// The three remote VCA flags are applied only when a remote VCA is set; otherwise
				// the flags set on the factory have no effect.
				audioSource.UseRemoteVCAVolume = _useRemoteVCAVolume;
				audioSource.UseRemoteVCALowpass = _useRemoteVCALowpass;
				audioSource.UseRemoteVCAHighpass = _useRemoteVCAHighpass;
			}
			audioSource.IsPausable = _isPausable;

			if (releaseCallback != null)
			{
				LA_AudioSourcePool.SetReleaseCallback(audioSource, releaseCallback);
			}

			// The source is fully configured before the factory rejoins the free list, so later
			// reuse of the factory does not change this source.
			_AvailableFactories.AddLast(this);
			return audioSource;
		}

		public LA_AudioSource InstantiateAndPlay(LA_AudioSourcePool.AudioSourceReleasedFromPoolHandler releaseCallback = null)
		{
			LA_AudioSource audioSource = Instantiate(releaseCallback);
			// Play is called only when Instantiate produced a source; every refusal above reaches
			// the caller as null.
			return audioSource != null ? audioSource.Play() as LA_AudioSource : null;
		}

	}
}
