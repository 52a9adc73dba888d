/*
 * Defines a sound cue asset that holds clips, each with its own volume and pitch, plus nested
 * cues, and picks one entry per play. GetClip must be called before GetClipVolume and
 * GetClipPitch. GetClip runs ResolveNextClipData, which applies the probability and retrigger
 * gates, picks an index by playback mode across clips followed by nested cues, and caches the
 * choice. The volume and pitch getters read that cached choice, multiply in random ranges and
 * recurse into a nested cue. Lanrelia_GetClipData picks only among AudioClips and keeps its own
 * previous-index state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tuple of an audio clip with volume and pitch control, for use with a randomized or sequenced audio cue.
/// </summary>
public class SECTR_AudioCue : ScriptableObject
{
	/// <summary>
	/// Used only when the cue has two or more entries in total.
	/// </summary>
	public enum PlaybackModes
	{
        RandomExcludePrevious,
        RandomQueue,
		Random,
		Forward
	}

	[System.Serializable]
	public class ClipData
	{
		[SerializeField] private AudioClip clip;
		[SerializeField] private float volume = 1.0f;
		[SerializeField] private float pitch = 1.0f;

		public ClipData(AudioClip clip)
		{
			this.clip = clip;
			volume = 1.0f;
			pitch = 1.0f;
		}

		public AudioClip Clip { get { return clip; } }
		public float Volume { get { return volume; } set { volume = value; } }
		public float Pitch
		{
			get
			{
				// A non-positive pitch is written back as 1 on read, so the stored value is
				// changed too.
				if (pitch <= 0.0f)
				{
					pitch = 1.0f;
				}
				return pitch;
			}
			set { pitch = value; }
		}
	}

	/// <summary>
	/// Combined indices run over AudioClips first, then AudioAssets.
	/// </summary>
	public List<ClipData> AudioClips = new List<ClipData>();
	public List<SECTR_AudioCue> AudioAssets = new List<SECTR_AudioCue>();
	public PlaybackModes PlaybackMode;
	public float MinimumTimeBetweenRetrigger;
	/// <summary>
	/// x and y are the lower and upper bounds of a random multiplier applied to the chosen entry.
	/// </summary>
	public Vector2 Volume = Vector2.one;
	public Vector2 Pitch = Vector2.one;
	/// <summary>
	/// Chance that a play happens at all. For example, 0.3 plays about 30% of the time.
	/// </summary>
	public float PlaybackProbability = 1.0f;

    /// <summary>
    /// Set to -1 when nothing has been picked yet or the last resolve found nothing.
    /// </summary>
    private int _currentClipIndex = -1;

    /// <summary>
    /// Separate from _currentClipIndex, so the two pickers do not affect each other.
    /// </summary>
    private int _previousClipIndex = -1;
	private float _lastRetriggerTimestamp = 0.0f;
	private ClipData _currentClipData = null;
	private SECTR_AudioCue _currentAudioAsset = null;

	public int TotalCount
	{
		get { return AudioClips.Count + AudioAssets.Count; }
	}

	private void ResolveNextClipData()
	{
		if (PlaybackProbability < 1.0f)
		{
			float rand = Random.Range(0.0f, 1.0f);
			// For example, with probability 0.25 and a roll of 0.6, the cue stays silent and the
			// cached choice is cleared.
			if (PlaybackProbability < rand)
			{
				_currentClipData = null;
				_currentAudioAsset = null;
				return;
			}
		}

		if (MinimumTimeBetweenRetrigger > 0.0f)
		{
			// If the stored time is ahead of the current realtime, it is zeroed so the gap check
			// below does not block forever.
			if (_lastRetriggerTimestamp > Time.realtimeSinceStartup)
			{
				_lastRetriggerTimestamp = 0.0f;
			}
			
			// For example, with a minimum of 0.5 s, a last trigger at 10.0 and now 10.3, the gap
			// is 0.3, so nothing plays and the timestamp is left unchanged.
			if (Time.realtimeSinceStartup - _lastRetriggerTimestamp < MinimumTimeBetweenRetrigger)
			{
				_currentClipData = null;
				_currentAudioAsset = null;
				return;
			}

			_lastRetriggerTimestamp = Time.realtimeSinceStartup;
		}

		int totalCount = TotalCount;
		int nextIndex = _currentClipIndex;
		if (totalCount == 0)
		{
			nextIndex = -1;
		}
		else if (totalCount == 1)
		{
			nextIndex = 0;
		}
		else
		{
			switch (PlaybackMode)
			{
                // RandomExcludePrevious:
                // Play random sound and make sure it's not the same sound as the last time
                case PlaybackModes.RandomExcludePrevious:
				{
					int lastIndex = nextIndex;
					if (lastIndex < 0)
					{
						nextIndex = Random.Range(0, totalCount);
					}
					else
					{
						// Integer Random.Range excludes the top value. With 4 entries and a last
						// index of 2, picks 0 to 2 become 0, 1 or 3, so the previous index never
						// repeats.
						nextIndex = Random.Range(0, totalCount - 1);
						if (nextIndex >= lastIndex)
						{
							nextIndex = (nextIndex + 1) % totalCount;
						}
					}
				}
				break;
                case PlaybackModes.Random:
				{
					nextIndex = Random.Range(0, totalCount);
				}
				break;
				case PlaybackModes.Forward:
				{
					// Starting from -1, the first pick is 0. After that it wraps, so 3 of 4 goes
					// back to 0.
					nextIndex = (nextIndex + 1) % totalCount;
					break;
				}
					
			}
		}

		// Guards against -1 and against stale indices, for example after the lists shrink.
		if (nextIndex < 0 || nextIndex >= totalCount)
		{
			_currentClipData = null;
			_currentAudioAsset = null;
		}
		else
		{
			// For example, with 3 clips and 2 assets, index 4 selects AudioAssets[1].
			if (nextIndex < AudioClips.Count)
			{
				_currentClipData = AudioClips[nextIndex];
				_currentAudioAsset = null;
			}
			else
			{
				_currentClipData = null;
				_currentAudioAsset = AudioAssets[nextIndex - AudioClips.Count];
			}
		}

		_currentClipIndex = nextIndex;
	}

	public AudioClip GetClip()
	{
        
        ResolveNextClipData();
		if (_currentClipData != null)
		{
			return _currentClipData.Clip;
		}
		else if (_currentAudioAsset != null)
		{
			// The nested cue applies its own gates and mode and caches its own choice for the
			// volume and pitch calls.
			return _currentAudioAsset.GetClip();
		}
		return null;
	}

	public float GetClipVolume()
	{
		if (_currentClipData != null)
		{
			return _currentClipData.Volume * Random.Range(Volume.x, Volume.y);
		}
		else if (_currentAudioAsset != null)
		{
			return _currentAudioAsset.GetClipVolume() * Random.Range(Volume.x, Volume.y);
		}

		// A neutral 1 is returned when the last resolve chose nothing.
		return 1.0f;
	}

	public float GetClipPitch()
	{
		if (_currentClipData != null)
		{
			return _currentClipData.Pitch * Random.Range(Pitch.x, Pitch.y);
		}
		else if (_currentAudioAsset != null)
		{
			return _currentAudioAsset.GetClipPitch() * Random.Range(Pitch.x, Pitch.y);
		}

		return 1.0f;
	}

    public ClipData Lanrelia_GetClipData()
    {
        ClipData currentClipData = null;

        if (AudioClips.Count == 1)
        {
            currentClipData = AudioClips[0];
        }
        else if (AudioClips.Count > 1)
        {
            int nextIndex = 0;
            if(_previousClipIndex != -1)
            {
                // Uses the same exclude-previous shift as ResolveNextClipData, but only over
                // AudioClips.
                nextIndex = Random.Range(0, AudioClips.Count - 1);
                if(nextIndex >= _previousClipIndex)
                {
                    nextIndex = (nextIndex + 1) % AudioClips.Count;
                }
            }
            else
            {
                nextIndex = Random.Range(0, AudioClips.Count);
            }

            _previousClipIndex = nextIndex;

            currentClipData = AudioClips[_previousClipIndex];
        }

        return currentClipData;
    }
};
