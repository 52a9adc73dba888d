/*
 * Turns footstep sound events into AI noise reports. On the server or in single player it hooks
 * the SoundEventPlayer's will-play event, and the ids "StepRun" or "StepSprint" report noise just
 * above the character with range 10 or 20.
 */
using Audio;
using UnityEngine;

/// <summary>
/// This script will report noise from footsteps automatically. Just attach it to a character and it will report noise.
/// </summary>
public class FootstepNoiseReporter : MonoBehaviour
{
	private const float sprintNoiseRange = 20f;
	private const float runNoiseRange = 10f;

	private SoundEventPlayer _soundEventPlayer;
    private AICoordinator _aiCoordinator;
	private float _lastTimestamp;

    private void Start()
    {
        if (GameInfo.isServer || GameInfo.IsSingle())
        {
            var soundEventPlayer = GetComponent<SoundEventPlayer>();
            if (soundEventPlayer != null)
            {
                soundEventPlayer.OnSoundEventWillPlayEvent += soundEventPlayer_OnSoundEventWillPlayEvent;
                _soundEventPlayer = soundEventPlayer;
            }
            _aiCoordinator = GameObject.FindGameObjectWithTag("AIManager").GetComponent<AICoordinator>();
        }
    }

    private void soundEventPlayer_OnSoundEventWillPlayEvent(string id)
    {
        // This is null when no AICoordinator component was found on the AIManager object.
        if (!_aiCoordinator)
        {
            return;
        }
		var deltaTimestamp = Time.realtimeSinceStartup - _lastTimestamp;
		// Reports that come within 0.1 seconds of real time after the last one are dropped;
		// because _lastTimestamp starts at 0, this also drops events in the first 0.1 seconds
		// after startup.
		if (deltaTimestamp >= 0f && deltaTimestamp <= 0.1f)
		{
			return;
		}
        if (id == "StepRun")
        {
            _aiCoordinator.ReportNoise(transform.position + Vector3.up * 0.1f, gameObject, runNoiseRange, NoiseType.Curious);
			_lastTimestamp = Time.realtimeSinceStartup;
        } else if (id == "StepSprint")
        {
            _aiCoordinator.ReportNoise(transform.position + Vector3.up * 0.1f, gameObject, sprintNoiseRange, NoiseType.Curious);
			_lastTimestamp = Time.realtimeSinceStartup;
        }
    }
}
