/*
 * Switches to the new track only when the old one reaches its end. With no old track it switches
 * at once; otherwise Update polls the old track's Progress every frame.
 */
using UnityEngine;

namespace Audio.Music
{
	public class MusicTransitionWarsawIntro : MusicTrackTransition
	{
		float _lastProgress;
		bool _ready;
		protected override void PerformActualTransition()
		{
			if(CurrentFromTrack == null)
			{
				DoTransition();
			}
			else
			{
				_ready = true;
			}
		}
		
		protected void Update()
		{
			if(!_ready)
			{
				return;
			}
			
			// Close to end or was reset
			if(CurrentFromTrack.Progress > 0.97f || CurrentFromTrack.Progress < _lastProgress)
			{
				DoTransition();
				return;
			}
			
			// _lastProgress is kept so that a drop, such as 0.90 to 0.02 after the track loops,
			// also counts as reaching the end.
			_lastProgress = CurrentFromTrack.Progress;
		}
		
		void DoTransition()
		{
			_ready = false;
			if(CurrentFromTrack != null)
			{
				CurrentFromTrack.FadeOut(1f, true);
			}
			
			if(ToTrack != null)
			{
				ToTrack.Volume = 1f;
				ToTrack.Play();
			}
			
			Done();
		}
	}
}
