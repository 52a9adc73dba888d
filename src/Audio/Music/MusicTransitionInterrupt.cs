/*
 * Plays a reverse cue, then cuts from the old track to the new one exactly when that cue ends,
 * marking the cut with a hit cue before calling Done.
 */
using UnityEngine;

namespace Audio.Music
{
	using Audio.Interpolation;
	
	public class MusicTransitionInterrupt : MusicTrackTransition
	{
		public SECTR_AudioCue		reverseCue;
		public SECTR_AudioCue		hitCue;
		LA_AudioSource				_reverseSource;
		
		protected override void PerformActualTransition()
		{
			_reverseSource = JallaTec.Factory
					.NewWithHighestPriority(reverseCue)
					.SetAudioBus(AudioBusManager.GetMusicBus())
					.InstantiateAndPlay();
			
			// If no reverse source was created, the stop, start and hit all happen immediately.
			// ToTrack is used without a null check here, so this transition needs a target.
			if(_reverseSource == null)
			{
				if(CurrentFromTrack != null)
					CurrentFromTrack.Stop();
				ToTrack.Volume			= 1f;
				ToTrack.Play();
				JallaTec.Factory
							.NewWithHighestPriority(hitCue)
							.SetAudioBus(AudioBusManager.GetMusicBus())
							.InstantiateAndPlay();
				Done();
				return;
			}
			
			// Example: a 2.5 s reverse cue schedules the old track's stop and the new track's
			// start at 2.5 s, when the timer also plays the hit and finishes.
			float reverseDuration		= _reverseSource.DurationSeconds;
			if(CurrentFromTrack != null)
				CurrentFromTrack.ScheduleStop(reverseDuration);
			ToTrack.Volume				= 1f;
			ToTrack.SchedulePlay(reverseDuration);
			
			NInterpolatorPool.GetTimer(reverseDuration,
				(sender) =>
				{
					JallaTec.Factory
						.NewWithHighestPriority(hitCue)
						.SetAudioBus(AudioBusManager.GetMusicBus())
						.InstantiateAndPlay();
					_reverseSource		= null;
					Done();
				}
			);
			
		}
	}
}
