using Audio;
using UnityEngine;

/// <summary>
/// Wraps one Unity AudioSource. The volume and pitch interpolators write the final values into it,
/// and filters are added to the GameObject only when a setting needs them.
/// </summary>
public abstract class LA_AudioBase : LA_AudioBus
{
	private string _template = "DEFAULT";
	private float _playStartTimestamp;
	private bool _stopPlayingIfVolumeIsZero;

	private Audio.Interpolation.NInterpolator _volumeInterpolator;
	private Audio.Interpolation.NInterpolator _pitchInterpolator;
	private Audio.Interpolation.NInterpolator _reverbTimer;

	private float _clipVolume = 1f;
	private float _clipPitch = 1f;

	private bool _reverbDone;
	private bool _isPlaying;
	private bool _hasStartedPlaying;

	private AudioLowPassFilter _lpFilter;
	private AudioHighPassFilter _hpFilter;
	private AudioDistortionFilter _distortionFilter;
	private AudioSource _audioSource;
	private AudioReverbFilter _reverbFilter;
	private AudioSignalDetector _audioSignalDetector;
	private LevelBusResolver _levelBusResolver;

	protected LA_AudioBase()
	{
	}

	public string Template
	{
		get { return _template; }
		set { _template = value; }
	}

	public float ClipVolume
	{
		get { return _clipVolume; }
		set
		{
			_clipVolume = value;
			// Reporting the value again pushes the new clip factor into AudioSource.volume without
			// waiting for the next interpolation step.
			VolumeInterpolator.ReportValue();
		}
	}

	public float ClipPitch
	{
		get { return _clipPitch; }
		set
		{
			_clipPitch = value;
			PitchInterpolator.ReportValue();
		}
	}

	protected Audio.Interpolation.NInterpolator VolumeInterpolator
	{
		// Created lazily on first use. The value-changed handler is the only place that starts or
		// halts the underlying AudioSource because of volume.
		get
		{
			if (_volumeInterpolator == null)
			{
				_volumeInterpolator = Audio.Interpolation.NInterpolatorPool.GetInterpolator(this);
				_volumeInterpolator.SetStartAndEnd(AudibleVolume).AddValueChangedHandler(delegate (float value)
				{
					// The end value for the Volume interpolator is only
					// AudibleVolume. This not the real volume of this audio
					// source. The value emitted here is between zero and
					// AudibleVolume.
					float volume = value * ClipVolume;

					AudioPlaybackSource.volume = volume;

					// If the volume is greater than zero, or if we're allowed to play even
					// with zero volume (and not asked to stop on zero volume), play the audio, if possible.
					if ((volume > 0f || KeepPlayingOnZeroVolume) && (!_stopPlayingIfVolumeIsZero || volume > 0f))
					{
						// A source that does not loop is started only once per Play. After it ends
						// naturally, further volume reports will not restart it. A looping source
						// is restarted whenever it is found stopped.
						if (!AudioPlaybackSource.isPlaying && _isPlaying && !IsAudiblyPaused &&
							((!_hasStartedPlaying && !Loops) || Loops))
						{
							AudioPlaybackSource.Play();
							_hasStartedPlaying = true;
							_playStartTimestamp = Time.realtimeSinceStartup;
						}
					}
					else
					{
						// Volume is smaller or equal to 0. In this case, we got three options.

						if (_stopPlayingIfVolumeIsZero)
						{
							// 1. Stop playing the sound
							Stop();
						}
						else if (AudioPlaybackSource.isPlaying)
						{
							// 2. Stop only the underlying AudioSource, without stopping this audio source itself.
							AudioPlaybackSource.Stop();
						}
					}
				}).AddCompletedHandler(delegate (object sender)
				{
					// This handler should never do anything. If there's some
					// action needed upon COMPLETING the Volume interpolation,
					// do it in the ValueChangedHandler.
				}).ReportValue();
			}

			return _volumeInterpolator;
		}
	}

	public float VolumeInterpolationSpeed
	{
		get { return VolumeInterpolator.Speed; }
		set { VolumeInterpolator.SetSpeed(value); }
	}

	protected Audio.Interpolation.NInterpolator PitchInterpolator
	{
		get
		{
			if (_pitchInterpolator == null)
			{
				_pitchInterpolator = Audio.Interpolation.NInterpolatorPool.GetInterpolator(this);
				_pitchInterpolator.SetStartAndEnd(AudiblePitch).AddValueChangedHandler(delegate (float value)
				{
					// Same story as with the volume interpolator: The value
					// provided by the interpolator is between zero and
					// AudiblePitch. The real pitch value of the AudioSource
					// also depends on the ClipPitch, which is set individually
					// for each sound file.
					AudioPlaybackSource.pitch = value * ClipPitch;
				}).ReportValue();
			}
			return _pitchInterpolator;
		}
	}

	protected override void AudibleVolumeChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudibleVolumeChanged();
		VolumeInterpolator.SetEndValue(AudibleVolume).ReportValue();
	}

	protected override void AudiblePitchChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudiblePitchChanged();
		// Unlike volume, this does not report immediately. The new pitch takes effect on the
		// interpolator's next update.
		PitchInterpolator.SetEndValue(AudiblePitch);
	}

	protected override void AudibleLowpassChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudibleLowpassChanged();

		// Don't repin the LowpassFilter property if there hasn't
		// already been an LP filter added and its not a valid
		// setting.
		if (_lpFilter == null && AudibleLowpassCutoff >= 22000f)
		{
			return;
		}

		LowPassFilter.cutoffFrequency = AudibleLowpassCutoff;
	}

	protected override void AudibleHighpassChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudibleHighpassChanged();

		// Don't repin the HighpassChanged property if there hasn't
		// already been an HP filter added and its not a valid
		// setting.
		if (_hpFilter == null && AudibleHighpassCutoff <= 20f)
		{
			return;
		}

		HighPassFilter.cutoffFrequency = AudibleHighpassCutoff;
	}

	protected override void AudiblePan2DChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudiblePan2DChanged();

		AudioPlaybackSource.pan = AudiblePan2D;
	}

	protected override void AudibleDistortionChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudibleDistortionChanged();

		// Don't repin the DistortionFilter property if there hasn't already been
		// an Distortion filter added and its not a valid setting.
		if (_distortionFilter == null && AudibleDistortion <= 0f)
		{
			return;
		}

		DistortionFilter.distortionLevel = AudibleDistortion;
	}

	protected override void AudiblePausedChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudiblePausedChanged();

		if (IsAudiblyPaused)
		{
			AudioPlaybackSource.Pause();
			// Clearing this lets the volume handler call Play again after unpausing, even for a
			// clip that does not loop.
			_hasStartedPlaying = false;
		}
		else
		{
			VolumeInterpolator.ReportValue();
		}
	}

	protected override void AudibleReverbChanged()
	{
		if (!AudioManager.IsInstantiated)
		{
			return;
		}

		base.AudibleReverbChanged();

		if (AudibleReverb == null)
		{
			// Removing reverb destroys the component rather than leaving it disabled. The getter
			// will add a new one when it is needed again.
			if (_reverbFilter)
			{
				Object.Destroy(_reverbFilter);
				_reverbFilter = null;
			}
			return;
		}
		ReverbZoneDef.ApplyDefToReverbFilter(AudibleReverb, ReverbFilter);
	}

	public bool Loops
	{
		get { return AudioPlaybackSource.loop; }
		set { AudioPlaybackSource.loop = value; }
	}

	public bool KeepPlayingOnZeroVolume { get; set; }

	public int Priority
	{
		get { return AudioPlaybackSource.priority; }
		set { AudioPlaybackSource.priority = value; }
	}

	public AudioClip CurrentClip
	{
		get
		{
			return AudioPlaybackSource.clip;
		}
		set
		{
			AudioPlaybackSource.clip = value;
		}
	}

	public SECTR_AudioCue CurrentAsset
	{
		get
		{
			// The getter always returns null. Setting this only copies the first clip and its
			// volume, scaled by the cue's Volume.x.
			return null;
		}
		set
		{
			if (value != null && value.AudioClips.Count > 0)
			{
				// Get the volume of the first clip in the Audio Cue and the
				// volume of the Audio Cue itself. Both only apply to the audio
				// clip retrieved from the asset.
				float assetClipVolume = value.AudioClips[0].Volume;
				// Example: clip volume 0.5 and cue Volume.x of 0.8 give a ClipVolume of 0.4.
				float assetVolume = value.Volume.x;

				// So. Many. Types. of. Volume.
				ClipVolume = assetClipVolume * assetVolume;

				AudioPlaybackSource.clip = value.AudioClips[0].Clip;
			}
		}
	}

	private bool IsReverbDone
	{
		get
		{
			if (_reverbDone)
			{
				return true;
			}

			// The first check after playback starts a timer of length decayTime. Checking again
			// does not restart it.
			if (_reverbTimer == null)
			{
				_reverbTimer = Audio.Interpolation.NInterpolatorPool.GetTimer(Reverb.decayTime, delegate (object sender)
				{
					// Setting IsReverbDone discards the timer reference, so an older timer that
					// fires afterwards is ignored here.
					if (sender != _reverbTimer)
					{
						return;
					}
					_reverbTimer = null;
					_reverbDone = true;
				});
			}
			return false;
		}
		set
		{
			_reverbDone = value;
			_reverbTimer = null;
		}
	}

	public bool IsPlaying
	{
		get
		{
			if (Loops)
			{
				// If set to loop, this source will be set to playing until it's stopped
				return _isPlaying;
			}

			if (AudioPlaybackSource.isPlaying || (_isPlaying && IsAudiblyPaused))
			{
				return true;
			}

			// This covers the gap before the volume handler has actually started the AudioSource,
			// or a stop caused by zero volume while the clip's time has not run out.
			float elapsedDuration = Time.realtimeSinceStartup - _playStartTimestamp;
			if (elapsedDuration >= 0f && elapsedDuration <= DurationSeconds)
			{
				// This audio source hasn't been stopped via scripting, and its audio
				// file is still playing.
				return _isPlaying;
			}

			if (Reverb != null)
			{
				// The sound has been stopped/has ended, but it has reverb, which should still follow the sound.
				return !IsReverbDone;
			}

			// Audio source is stopped, actively or due to reaching the end of the sound file.
			return false;
		}
	}

	public bool IsScheduled { get; private set; }

	// These should not hit the AudioSource and instead should hit the clip,
	// which is a common trap to fall into for some designers.
	public float DurationSeconds
	{
		get
		{
			if (AudioPlaybackSource.clip == null)
			{
				return 0f;
			}

			return AudioPlaybackSource.clip.length;
		}
	}

	public int DurationSamples
	{
		get
		{
			if (AudioPlaybackSource.clip == null)
			{
				return 0;
			}

			return AudioPlaybackSource.clip.samples;
		}
	}

	public float Progress
	{
		// Progress and SecondsLeft need a clip. Progress is clamped to the range 0 to 1.
		get { return Mathf.Clamp01(AudioPlaybackSource.time / AudioPlaybackSource.clip.length); }
	}

	public float SecondsLeft
	{
		get { return AudioPlaybackSource.clip.length - AudioPlaybackSource.time; }
	}

	public float PlaybackPositionSeconds
	{
		get { return AudioPlaybackSource.time; }
		set
		{
			if (AudioPlaybackSource.isPlaying)
			{
				// If the sound source is already playing, the mixer resets to zero when setting .time.
				// So we have to stop the sound, reset the time, and start it, to make things...work.
				AudioPlaybackSource.Stop();
				AudioPlaybackSource.time = value;
				AudioPlaybackSource.Play();
			}
			else
			{
				AudioPlaybackSource.time = value;
			}
		}
	}

	public int PlaybackPositionSamples
	{
		get { return AudioPlaybackSource.timeSamples; }
		set
		{
			if (AudioPlaybackSource.clip != null)
			{
				if (_isPlaying)
				{
					_isPlaying = false;
					IsScheduled = false;
					_hasStartedPlaying = false;
					AudioPlaybackSource.Stop();
				}
				// The sample position wraps modulo the clip length. Setting it also marks the
				// source as not playing and stops the AudioSource.
				AudioPlaybackSource.timeSamples = value % AudioPlaybackSource.clip.samples;
			}
		}
	}

	public LA_AudioBase Play()
	{
		Play(true);
		return this;
	}

	/// <summary>
	/// When resetVolume is false, a fade-in can set the start value to 0 before playback and that
	/// value is kept.
	/// </summary>
	private void Play(bool resetVolume)
	{
		if (_isPlaying)
		{
			return;
		}
		// The reverb tail state is reset so IsPlaying can wait for a new decay after this play
		// ends.
		IsReverbDone = false;
		_stopPlayingIfVolumeIsZero = false;
		_isPlaying = true;
		_hasStartedPlaying = false;
		IsScheduled = false;

		if (resetVolume)
		{
			VolumeInterpolator.SetStartAndEnd(AudibleVolume);
		}
		VolumeInterpolator.ReportValue();
	}

	public LA_AudioBase Stop()
	{
		if (!_isPlaying)
		{
			return this;
		}
		_isPlaying = false;
		IsScheduled = false;
		_hasStartedPlaying = false;

		if (AudioPlaybackSource.isPlaying)
		{
			// A sound cut off mid-play keeps reporting IsPlaying while its reverb tail decays.
			IsReverbDone = false;
		}
		AudioPlaybackSource.Stop();
		return this;
	}

	public LA_AudioBase SchedulePlay(float time)
	{
		// Both schedule methods share this one flag. Any Play, Stop or later schedule clears or
		// overrides it, which cancels the pending timer's effect.
		IsScheduled = true;
		Audio.Interpolation.NInterpolatorPool.GetTimer(time, delegate (object sender)
		{
			// The Unity null check skips the timer if the component has been destroyed before it
			// fires.
			if (this && IsScheduled)
			{
				Play();
			}
		});
		return this;
	}

	public LA_AudioBase ScheduleStop(float time)
	{
		IsScheduled = true;
		Audio.Interpolation.NInterpolatorPool.GetTimer(time, delegate (object sender)
		{
			if (this && IsScheduled)
			{
				Stop();
			}
		});
		return this;
	}

	public LA_AudioBase FadeInFixed(float fadeInTime, float targetVolume = 1f)
	{
		return FadeIn(fadeInTime, true, targetVolume);
	}

	public LA_AudioBase FadeOutFixed(float fadeOutTime, bool stopWhenDone = true)
	{
		return FadeOut(fadeOutTime, true, stopWhenDone);
	}

	public LA_AudioBase FadeIn(float fadeInSpeed, float targetVolume = 1f)
	{
		return FadeIn(fadeInSpeed, false, targetVolume);
	}

	public LA_AudioBase FadeOut(float fadeOutSpeed, bool stopWhenDone = true)
	{
		return FadeOut(fadeOutSpeed, false, stopWhenDone);
	}

	protected LA_AudioBase FadeIn(float fadeInSpeed, bool useSpeedAsFixedTime, float targetVolume)
	{
		if (!AudioManagerMember<Audio.Interpolation.NInterpolatorPool>.IsInstantiated)
		{
			return this;
		}
		// The base Volume is zeroed first so the interpolator fades from silence to the target.
		Volume = 0f;
		VolumeInterpolator.SetStartAndEnd(0f);
		InterpolateVolume(targetVolume, fadeInSpeed, useSpeedAsFixedTime);
		Play(false);
		return this;
	}

	protected LA_AudioBase FadeOut(float fadeOutSpeed, bool useSpeedAsFixedTime, bool stopPlayingOnZeroVolume)
	{
		if (!AudioManagerMember<Audio.Interpolation.NInterpolatorPool>.IsInstantiated)
		{
			return this;
		}
		InterpolateVolume(0f, fadeOutSpeed, useSpeedAsFixedTime);
		// This is set after the interpolation starts, so the stop decision applies when zero is
		// reached. The next Play clears it.
		_stopPlayingIfVolumeIsZero = stopPlayingOnZeroVolume;
		return this;
	}

	public AudioLowPassFilter LowPassFilter
	{
		get
		{
			if (_lpFilter == null)
			{
				// If a LowPassFilter gets enabled due to the Reverb and Filter GameObjects, enable the DistortionFilter
				// Is this really a good idea? We don't know.
				DistortionFilter.enabled = true;

				_lpFilter = GetComponent<AudioLowPassFilter>();
				// LA_AudioBase will only get a LowPass filter added when necessary (22000 Hz, max setting)
				if (_lpFilter == null)
				{
					_lpFilter = gameObject.AddComponent<AudioLowPassFilter>();
					_lpFilter.cutoffFrequency = 22000f;
					_lpFilter.lowpassResonaceQ = 1f;
				}
			}
			return _lpFilter;
		}
	}

	public AudioHighPassFilter HighPassFilter
	{
		get
		{
			if (_hpFilter == null)
			{
				LowPassFilter.enabled = true;
				_hpFilter = GetComponent<AudioHighPassFilter>();

				// LA_AudioBase will only get a HighPass filter added when necessary (something like 20 Hz, min setting)
				if (_hpFilter == null)
				{
					_hpFilter = gameObject.AddComponent<AudioHighPassFilter>();
					_hpFilter.cutoffFrequency = 20f;
					_hpFilter.highpassResonaceQ = 1f;
				}
			}
			return _hpFilter;
		}
	}

	public AudioDistortionFilter DistortionFilter
	{
		get
		{
			if (_distortionFilter == null)
			{
				_distortionFilter = GetComponent<AudioDistortionFilter>();
				// LA_AudioBase will only get Distortion added when necessary
				if (_distortionFilter == null)
				{
					_distortionFilter = gameObject.AddComponent<AudioDistortionFilter>();
					_distortionFilter.distortionLevel = 0f;
				}
			}
			return _distortionFilter;
		}
	}

	public AudioSource AudioPlaybackSource
	{
		get
		{
			if (!_audioSource)
			{
				_audioSource = gameObject.GetComponent<AudioSource>();

				if (_audioSource == null)
				{
					_audioSource = gameObject.AddComponent<AudioSource>();
				}

				// Set on every lookup, because a found or pooled AudioSource may have playOnAwake
				// turned on.
				_audioSource.playOnAwake = false;
			}

			return _audioSource;
		}
	}

	public AudioReverbFilter ReverbFilter
	{
		get
		{
			if (_reverbFilter == null)
			{
				HighPassFilter.enabled = true;
				_reverbFilter = GetComponent<AudioReverbFilter>();
				if (_reverbFilter == null)
				{
					_reverbFilter = gameObject.AddComponent<AudioReverbFilter>();
					_reverbFilter.reverbPreset = AudioReverbPreset.Off;
				}
			}
			return _reverbFilter;
		}
	}

	public AudioSignalDetector AudioSignalDetector
	{
		get
		{
			if (_audioSignalDetector == null)
			{
				_audioSignalDetector = GetComponent<AudioSignalDetector>();
				if (_audioSignalDetector == null)
				{
					_audioSignalDetector = gameObject.AddComponent<AudioSignalDetector>();
				}
				_audioSignalDetector.AudioBase = this;
			}

			return _audioSignalDetector;
		}
	}

	public bool HasAudioSignalDetector
	{
		get { return _audioSignalDetector != null; }
	}

	public LevelBusResolver LevelBusResolver
	{
		get
		{
			if (_levelBusResolver == null)
			{
				_levelBusResolver = GetComponent<LevelBusResolver>();
				if (_levelBusResolver == null)
				{
					_levelBusResolver = gameObject.AddComponent<LevelBusResolver>();
				}
				_levelBusResolver.audioSource = this;
			}

			return _levelBusResolver;
		}
	}

	public override LA_AudioBus Reset()
	{
		// Stop runs before base.Reset so that bus changes made during the reset don't restart
		// playback.
		Stop();

		if (_audioSignalDetector != null)
		{
			Object.Destroy(_audioSignalDetector);
			_audioSignalDetector = null;
		}

		if (_levelBusResolver != null)
		{
			_levelBusResolver.Disable();
		}

		// Maximum speed makes the following volume resets apply instantly instead of fading.
		VolumeInterpolationSpeed = float.MaxValue;
		base.Reset();
		ClipVolume = 1f;
		IsScheduled = false;
		Loops = false;
		Priority = 128;
		AudioPlaybackSource.clip = null;
		KeepPlayingOnZeroVolume = false;
		IsReverbDone = false;
		return this;
	}
}
