/*
 * Plays progress bar audio from a ProgressBarAudioDef: a start cue with a position-placed loop,
 * then an end or abort cue. Every entry point first stops the current loop, so only one loop from
 * this player plays at once. OnDestroy stops it as well.
 */
using UnityEngine;

namespace Audio.Player
{
	public class ProgressPlayer : PlayerBase<ProgressPlayer, ProgressBarAudioDef>
	{
		public ProgressBarAudioDef ProgressAsset;

		public LA_AudioBus AudioBus;
		
		protected override void Init(ProgressBarAudioDef asset)
		{
			ProgressAsset = asset;
		}

		void OnDestroy()
		{
			_RemoveAndStop();
		}
		

		/// <summary>
		/// Tracks the running loop, and DonePlaying clears it once that source reports it has
		/// finished.
		/// </summary>
		private LA_AudioSource _loop;
		public LA_AudioSource Begin()
		{
			_RemoveAndStop();

			// With no asset bound, any old loop is still stopped and null is returned.
			if (ProgressAsset == null)
				return null;

			// The start cue is created without a position argument, unlike the loop, end and abort
			// cues.
			JallaTec
				.Factory
				.NewWithHighestPriority(ProgressAsset.start)
					.SetAudioBus(AudioBus)
					.InstantiateAndPlay();

			_loop = JallaTec
				.Factory
				.NewWithHighestPriority(ProgressAsset.loop, transform.position)
				.SetAudioBus(AudioBus)
				.SetLoops(true)
				.InstantiateAndPlay(DonePlaying);

			return _loop;
		}

		public void End()
		{
			_RemoveAndStop();

			if (ProgressAsset == null)
				return;

			JallaTec
				.Factory
				.NewWithHighestPriority(ProgressAsset.end, transform.position)
				.SetAudioBus(AudioBus)
				.InstantiateAndPlay();
		}

		public void Abort()
		{
			_RemoveAndStop();

			if (ProgressAsset == null)
				return;

			JallaTec
				.Factory
				.NewWithHighestPriority(ProgressAsset.abort, transform.position)
				.SetAudioBus(AudioBus)
				.InstantiateAndPlay();
		}

		private void DonePlaying(LA_AudioSource laas)
		{
			// Only clears the field when the finished source is still the tracked loop, so an
			// older loop finishing cannot clear a newer one.
			if (_loop == laas)
				_loop = null;
		}

		void _RemoveAndStop()
		{
			if (_loop == null)
				return;

			_loop.Stop();
		}
	}
}
