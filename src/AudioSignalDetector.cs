using System;
using UnityEngine;

/// <summary>
/// Watches one audio source and reports when its signal starts and stops, e.g. to move a
/// speaker's lips while the line sounds. The signal is there while the loaded clip plays at a
/// volume above zero.
/// </summary>
public class AudioSignalDetector : MonoBehaviour
{
	private AudioClip _clip;
	private Action<bool> _onSignalChanged;
	private bool _hasSignal;

	public LA_AudioBase AudioBase { get; set; }

	/// <summary>
	/// Takes the clip the source holds now; a later clip on the same source is no signal.
	/// </summary>
	public AudioSignalDetector LoadAudioData()
	{
		_clip = AudioBase.CurrentClip;
		return this;
	}

	public void Activate(Action<bool> onSignalChanged)
	{
		_onSignalChanged = onSignalChanged;
		_hasSignal = false;
	}

	private void Update()
	{
		if (_onSignalChanged == null)
		{
			return;
		}

		var source = AudioBase.AudioPlaybackSource;
		bool hasSignal = _clip != null && source.clip == _clip && source.isPlaying && source.volume > 0f;
		if (hasSignal != _hasSignal)
		{
			_hasSignal = hasSignal;
			_onSignalChanged(hasSignal);
		}
	}

	/// <summary>
	/// Reports the end of a signal still on and stops watching.
	/// </summary>
	public void Reset()
	{
		if (_hasSignal && _onSignalChanged != null)
		{
			_onSignalChanged(false);
		}
		_hasSignal = false;
		_onSignalChanged = null;
		_clip = null;
	}
}
