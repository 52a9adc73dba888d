/*
 * Crossfades from the old music track to the new one over crossfadeTime seconds. It plays a hit
 * cue on the music bus at the start and calls Done from a timer once the fade time has passed.
 */
using UnityEngine;
using Audio.Interpolation;

namespace Audio.Music
{
	public class MusicTransitionCrossfade : MusicTrackTransition
	{
		public SECTR_AudioCue		hit;
		public float 				crossfadeTime 		= 1f;	
		public bool 				matchTrackPosition 	= true;
		
		protected override void PerformActualTransition()
		{
			// With matchTrackPosition, the new track resumes at the old track's sample position.
			// Otherwise it restarts at zero. If either track is missing while matching, the
			// position is left unchanged.
			if(matchTrackPosition && CurrentFromTrack != null && ToTrack != null)
			{
				ToTrack.PlaybackPositionSamples			= CurrentFromTrack.PlaybackPositionSamples;
			}
			else if(!matchTrackPosition && ToTrack != null)
			{
				ToTrack.PlaybackPositionSamples			= 0;
			}
			
			if(CurrentFromTrack != null)
			{
				CurrentFromTrack.FadeOutFixed(crossfadeTime, true);
			}
			
			if(ToTrack != null)
			{
				ToTrack.FadeInFixed(crossfadeTime, 1f);
			}
			
			JallaTec.Factory
					.NewWithHighestPriority(hit)
					.SetAudioBus(AudioBusManager.GetMusicBus())
					.InstantiateAndPlay();
			
			NInterpolatorPool.GetTimer(crossfadeTime,
				(sender) =>
				{
					Done();
				}
			);
		}
	}
}
