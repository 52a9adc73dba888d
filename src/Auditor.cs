using UnityEngine;

/// <summary>
/// The listening end of the audio: sits on the character the player hears from, follows the
/// audio zones it walks through, and is the AudioManager's active auditor.
/// </summary>
public class Auditor : AudioZoneMovingActor
{
	private AudioListener _audioListener;

	public static void SetupWithObject(GameObject auditorObject)
	{
		AudioManager.ActiveAuditor = auditorObject.AddMissingComponent<Auditor>();
	}

	public Transform Transform
	{
		get { return transform; }
	}

	/// <summary>
	/// The scene's listener (on the camera), whose facing pans the sound; with none in the scene
	/// the auditor gets one.
	/// </summary>
	public AudioListener AudioListener
	{
		get
		{
			if (_audioListener == null)
			{
				_audioListener = FindObjectOfType<AudioListener>();
				if (_audioListener == null)
				{
					_audioListener = gameObject.AddComponent<AudioListener>();
				}
			}
			return _audioListener;
		}
	}

	/// <summary>
	/// A zone heard in place of the one the auditor stands in; null ends the override.
	/// </summary>
	public AudioZone AudioZoneOverride
	{
		set
		{
			OverrideAudioZone = value != null;
			if (value != null)
			{
				AudioZone = value;
			}
		}
	}
}
