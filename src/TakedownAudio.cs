/*
 * Plays takedown sound effects for this GameObject in response to events from a TakedownController
 * on the same object, which Start subscribes to. A takedown start plays a fade-in cue and arms an
 * 8-second interpolator whose completion stops any loop still tracked. Impact and throw events go
 * through ScheduleAudioCue to PlayTakedownCue, which stops the fade-in and struggle loops, starts
 * the intensity loop only on the first cue after a takedown start, and plays the one-shot on the
 * audible zone bus. Looping sources live in fields that their finish callbacks clear only if the
 * field still holds that source. Complete and abort events fade out the intensity loop and stop
 * the others.
 */
using UnityEngine;
using Audio;
using Audio.Interpolation;

public class TakedownAudio : MonoBehaviour
{
	/// <summary>
	/// Public so Unity serializes them for assignment in the editor; each handler below plays one
	/// of these cues.
	/// </summary>
	public SECTR_AudioCue fadeIn;
	public SECTR_AudioCue fadeOut;
	public SECTR_AudioCue heavyHit;
	public SECTR_AudioCue heavyLethalHit;
	public SECTR_AudioCue lightHit;
	public SECTR_AudioCue slap;
	public SECTR_AudioCue gunHit;
	public SECTR_AudioCue dullHit;
	public SECTR_AudioCue slice;
	public SECTR_AudioCue stab;
	public SECTR_AudioCue spineSnap;
	public SECTR_AudioCue neckSnap;
	public SECTR_AudioCue pullKnife;
	public SECTR_AudioCue hideKnife;
	public SECTR_AudioCue struggleLoop;
	public SECTR_AudioCue armLock;
	public SECTR_AudioCue bodyThrow;
	public SECTR_AudioCue bodySoftThrow;
	public SECTR_AudioCue intensityLoop;
	
	private TakedownController _takedownController;
	private AudioZoneActor _audioZoneActor;	
	/// <summary>
	/// Created on the first takedown start and reused for later ones.
	/// </summary>
	private NInterpolator _loopStopEnsuring;
	
	/// <summary>
	/// Set by HandleTakedownStart and cleared by the next PlayTakedownCue, so the intensity loop
	/// can start at most once per takedown start.
	/// </summary>
	private bool _startCalled = false;
	
	/// <summary>
	/// Tracked sources for long or looping sounds; null means nothing is tracked.
	/// </summary>
	private LA_AudioBase _audioSourceFadeIn;
	private LA_AudioBase _audioSourceStruggle;
	private LA_AudioBase _audioSourceIntensityBuild;
	
	
	protected TakedownController TakedownController
	{
		get
		{
			// Caches the lookup; if no such component exists the field stays null and the lookup
			// repeats on every access.
			if (_takedownController == null)
			{
				_takedownController = gameObject.GetComponent<TakedownController>();
			}
			return _takedownController;
		}
	}
	
	
	protected AudioZoneActor AudioZoneActor
	{
		get
		{
			if (_audioZoneActor == null)
			{
				_audioZoneActor = gameObject.GetComponent<AudioZoneActor>();
			}
			return _audioZoneActor;
		}
	}
	
	
	void Start()
	{
		// Requires a TakedownController on this GameObject; without one the property returns null
		// and this first subscription throws.
		TakedownController.TakeDownEvent 			+= HandleTakedownStart;
		TakedownController.SoundStruggle 			+= HandleSoundStruggle;
		TakedownController.SoundArmLock 			+= HandleSoundArmLock;
		TakedownController.SoundHeavyHit 			+= HandleSoundHeavyHit;
		TakedownController.SoundHeavyLethalHit 		+= SoundHeavyLethalHit;
		TakedownController.SoundLightHit 			+= HandleSoundLightHit;
		TakedownController.SoundSlapHit 			+= HandleSoundSlapHit;
		TakedownController.SoundDullHit 			+= HandleSoundDullHit;
		TakedownController.SoundThrow 				+= HandleSoundThrow;
		TakedownController.SoundSoftThrow 			+= HandleSoundSoftThrow;
		TakedownController.SoundKnifeSlice 			+= HandleSoundKnifeSlice;
		TakedownController.SoundKnifeStab			+= HandleSoundKnifeStab;
		TakedownController.SoundGunHit 				+= HandleSoundGunHit;
		TakedownController.SoundNeckSnap 			+= HandleSoundNeckSnap;
		TakedownController.SoundSpineSnap 			+= HandleSoundSpineSnap;
		TakedownController.SoundAbort 				+= HandleSoundAbort;
		TakedownController.SoundCompleteCue 		+= HandleSoundCompleteCue;
	}
	
	/// <summary>
	/// Called when _loopStopEnsuring completes.
	/// Stops any still-playing loops
	/// </summary>
	void LoopStopEnsuringCompletedHandler (object sender)
	{
		if (_audioSourceFadeIn != null)
		{
			_audioSourceFadeIn.Stop();
		}
		if (_audioSourceStruggle != null)
		{
			_audioSourceStruggle.Stop();
		}
		// Unlike StopLoops, this also stops the intensity loop.
		if (_audioSourceIntensityBuild != null)
		{
			_audioSourceIntensityBuild.Stop();
		}
	}
	
	void StopLoops()
	{
		// Leaves the intensity loop running; EndIntensityBuild fades that one out separately.
		if (_audioSourceFadeIn != null)
		{
			_audioSourceFadeIn.Stop();
		}
		if (_audioSourceStruggle != null)
		{
			_audioSourceStruggle.Stop();
		}
	}
	
	
	void HandleTakedownStart ()
	{
		if (_loopStopEnsuring == null)
		{
			// The 0-to-1 interpolation over 8 seconds serves only as a timer whose completion
			// handler stops leftover loops.
			_loopStopEnsuring = NInterpolatorPool.GetInterpolator(this).SetStartAndEnd(0f, 1f).SetInterpolationTime(8f).AddCompletedHandler(LoopStopEnsuringCompletedHandler);
		}
		else
		{
			_loopStopEnsuring.SetStartAndEnd(0f, 1f);
		}
		
		_startCalled = true;
		
		_audioSourceFadeIn = JallaTec.Factory
			.NewWithHighestPriority(fadeIn, gameObject.transform.position, null)
			.SetAudioBus(AudioBusManager.GetAgentSFXBus())
			.InstantiateAndPlay((LA_AudioSource laas) =>
			                    {
									// Clears the field only if it still holds this source, so a
									// newer fade-in started before the old one finished is not
									// dropped.
									if (_audioSourceFadeIn == laas)
									{
										_audioSourceFadeIn = null;
									}
								}
			);
	}
	
	
	void StartIntensityBuild()
	{
		// Trace: takedown start sets _startCalled, a heavy hit then starts the loop; a following
		// light hit sees _startCalled false and starts nothing.
		if (_audioSourceIntensityBuild == null && _startCalled)
		{
			_audioSourceIntensityBuild = JallaTec.Factory
				.NewWithHighestPriority(intensityLoop, gameObject.transform.position, null)
				.SetAudioBus(AudioBusManager.GetAgentSFXBus())
				.SetLoops(true)
				.InstantiateAndPlay((LA_AudioSource laas) =>
				                    {
										// Same guard as the fade-in: only the source still tracked
										// is cleared when it finishes.
										if (_audioSourceIntensityBuild == laas)
										{
											_audioSourceIntensityBuild = null;
										}
									}
				)
				.FadeIn(.08f, 1f);
		}
	}
	
	
	void EndIntensityBuild()
	{
		if (_audioSourceIntensityBuild != null)
		{
			// The field is not cleared here; the finish callback clears it once the faded source
			// ends.
			_audioSourceIntensityBuild.FadeOutFixed(.1f, true);
		}
	}
	
	
	void PlayTakedownCue(SECTR_AudioCue cue, Vector3 position, float volume = 1f, bool stopLoops = true)
	{
		if (stopLoops)
		{
			StopLoops();
		}
		// Runs before _startCalled is cleared so the first cue after a takedown start can still
		// begin the intensity loop.
		StartIntensityBuild();
		
		_startCalled = false;

        LA_AudioBus audioZoneBus;

        audioZoneBus = AudioZoneActor.GetAudibleBus(0f);
        // With no audible bus the one-shot is skipped, but loops have already been stopped and the
        // intensity loop may have started.
        if (audioZoneBus == null)
        {
            return;
        }

		JallaTec.Factory
			.NewWithHighestPriority(cue, position, null)
            .SetAudioZoneBus(audioZoneBus)
			.SetClipVolume(volume)
			.InstantiateAndPlay(null);
	}
	
	
	void ScheduleAudioCue(SECTR_AudioCue cue, Vector3 position, float time, bool stopLoops = true)
	{
		// The float reaching this method is the event volume; zero or negative becomes 1, so 0
		// plays at 1 and 0.4 plays at 0.4.
		PlayTakedownCue(cue, position, time > 0 ? time : 1f, true);
	}
	

	void HandleSoundAbort(Vector3 position, float volume)
	{
		StopLoops();
		EndIntensityBuild();
	}
	
	
	void HandleSoundCompleteCue(Vector3 position, float volume)
	{
		JallaTec.Factory
			.NewWithHighestPriority(fadeOut, position, null)
			.SetClipVolume(volume > 0f ? volume : 1f)
			.SetAudioBus(AudioBusManager.GetAgentSFXBus())
			.InstantiateAndPlay(null);
		
		// Fades the intensity loop and stops the others, finishing every tracked loop for the
		// takedown.
		EndIntensityBuild();
		StopLoops();
	}
	
	
	void HandleSoundSpineSnap(Vector3 position, float volume)
	{
		ScheduleAudioCue(spineSnap, position, volume);
	}
	
	
	void HandleSoundNeckSnap(Vector3 position, float volume)
	{
		ScheduleAudioCue(neckSnap, position, volume);
	}
	
	
	void HandleSoundGunHit(Vector3 position, float volume)
	{
		ScheduleAudioCue(gunHit, position, volume);
	}
	
	
	void HandleSoundKnifeSlice(Vector3 position, float volume)
	{
		ScheduleAudioCue(slice, position, volume);
	}
	
	
	void HandleSoundKnifePull(Vector3 position, float volume)
	{
		ScheduleAudioCue(pullKnife, position, volume, false);
	}
	
	
	void HandleSoundKnifeHide(Vector3 position, float volume)
	{
		ScheduleAudioCue(hideKnife, position, volume, false);
	}
	
	
	void HandleSoundStruggle(Vector3 position, float volume)
	{
		LA_AudioBus audioZoneBus;

        audioZoneBus = AudioZoneActor.GetAudibleBus(0f);
        // The bus check runs first, so a struggle event with no audible bus neither starts nor
        // tracks a loop.
        if (audioZoneBus == null)
        {
            return;
        }

		// Only one struggle loop plays at a time; repeated struggle events are ignored while one
		// is tracked.
		if (_audioSourceStruggle != null) {
			return;
		}
		_audioSourceStruggle = JallaTec.Factory
			.New(struggleLoop, position, null)
            .SetAudioZoneBus(audioZoneBus)
			.SetClipVolume(volume > 0f ? volume : 1f)
			.SetLoops(true)
			.InstantiateAndPlay((LA_AudioSource laas) =>
			                    {
									// Clears the field when this loop ends, letting a later
									// struggle event start a new one.
									if (laas == _audioSourceStruggle)
									{
										_audioSourceStruggle = null;
									}
								}
			);
	}

	void HandleSoundThrow(Vector3 position, float volume)
	{
		ScheduleAudioCue(bodyThrow, position, volume);
	}
	
	
	void HandleSoundSoftThrow(Vector3 position, float volume)
	{
		ScheduleAudioCue(bodySoftThrow, position, volume);
	}
		
	
	/// <summary>
	/// The parameter named fadeIn carries the event volume, as in the handlers below.
	/// </summary>
	void HandleSoundArmLock (Vector3 position, float fadeIn)
	{
		ScheduleAudioCue(armLock, position, fadeIn);
	}
	
	
	void HandleSoundKnifeStab(Vector3 position, float fadeIn)
	{
		ScheduleAudioCue(stab, position, fadeIn);
	}
	
	
	void HandleSoundHeavyHit(Vector3 position, float fadeIn)
	{
		ScheduleAudioCue (heavyHit, position, fadeIn);
	}
	
	
	void HandleSoundLightHit(Vector3 position, float fadeIn)
	{
		ScheduleAudioCue( lightHit, position, fadeIn);
	}
	
	
	void HandleSoundSlapHit(Vector3 position, float fadeIn)
	{
		ScheduleAudioCue(slap, position, fadeIn);
	}
	
	
	void HandleSoundDullHit(Vector3 position, float fadeIn)
	{
		ScheduleAudioCue(dullHit, position, fadeIn);
	}	
	
	/// <summary>
	/// Subscribed to the controller's SoundHeavyLethalHit event in Start.
	/// </summary>
	void SoundHeavyLethalHit (Vector3 position, float fadeIn)
	{
		ScheduleAudioCue(heavyLethalHit, position, fadeIn);
	}
}
