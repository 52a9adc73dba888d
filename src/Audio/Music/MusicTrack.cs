/*
 * Defines looping music tracks and the transitions between them. Each MusicTrack is an audio
 * object on the in-game music bus, and it collects the transitions that target it, which register
 * themselves in their Awake. EligibleTransition picks the best of those for whatever track is
 * playing now. DoTransition records the from-track and hands the transition to
 * MusicTrackTransitionManager, which later calls Begin. The subclass's PerformActualTransition
 * then does the audio work, and Done stops the old track and raises TransitionComplete so the
 * manager can release the slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Audio.Music;

namespace Audio.Music
{
	public class MusicTrack : LA_AudioBase
	{
		public delegate bool MusicStateChange(MusicTrack track);
		
		[SerializeField] private SECTR_AudioCue 	_audioCue;
		[SerializeField] private SECTR_AudioCue[] 	_stems;
		[SerializeField] private int 				_id;
		[SerializeField] private MusicController	_musicController;
		
		private List<MusicTrackTransition> 			_transitions = new List<MusicTrackTransition>();
		
		public int ID { get { return _id; } }
		public MusicController MusicController { get { return _musicController; } }
		
		public bool IsCurrent { get {return this == _musicController.CurrentMusicTrack; } }
		
		public void RegisterTransition(MusicTrackTransition transition)
		{
			_transitions.Add(transition);
		}
		
		/// <summary>
		/// Skips ineligible transitions and keeps the one with the highest Priority. Because the
		/// comparison is strict, a tie goes to the transition registered first. Example: a generic
		/// transition (no from-track, priority 0) registered first still loses to one whose
		/// from-track is current (priority 1).
		/// </summary>
		public MusicTrackTransition EligibleTransition
		{
			get
			{
				MusicTrackTransition result = null;
				foreach (MusicTrackTransition transition in _transitions) 
				{
					if(!transition.IsEligible)
					{
						continue;
					}
					
					if(result == null)
					{
						result = transition;
						continue;
					}
					
					if(transition.Priority > result.Priority)
					{
						result = transition;
						continue;
					}
				}
				
				return result;
			}
		}
		
		public LA_AudioBase GetActiveStemWithID(int id)
		{
			return null;
		}
		
		void Awake()
		{
			// IsCurrent reads the controller, so a track without one is destroyed instead of left
			// in the scene.
			if(_musicController == null)
			{
				Debug.LogError("Music track: " + gameObject.name + " not correcly configured. Removing from scene.");
				Destroy(gameObject);
				return;
			}
			
			CurrentAsset	= _audioCue;
			Loops			= true;
			IsPausable		= false;
			
			AddToBus(AudioBusManager.GetIngameMusicBus());
		}
	}
	
	public abstract class MusicTrackTransition : MonoBehaviour
	{
		public delegate void TransitionEvent(MusicTrackTransition transition);
		public event TransitionEvent TransitionBegin;
		public event TransitionEvent TransitionComplete;
		
		[SerializeField] private MusicTrack 	_fromTrack;
		[SerializeField] private MusicTrack 	_toTrack;
		
		public MusicTrack ToTrack
		{
			get
			{
				// When none was assigned, falls back to a MusicTrack on the same GameObject and
				// caches it.
				if(_toTrack == null)
				{
					_toTrack = GetComponent<MusicTrack>();
				}
				
				return _toTrack;
			}
		}
		
		bool 				_prepared;
		
		public bool IsRunning { get; private set; }
		
		public MusicTrack CurrentFromTrack { get; private set; }
		
		public void DoTransition(MusicTrack fromTrack)
		{
			if(IsRunning)
			{
				return;
			}
			
			CurrentFromTrack 	= fromTrack;
			
			// Begin returns early unless this flag is set, so a transition cannot start until
			// DoTransition has recorded its from-track.
			_prepared = true;
			
			AudioManagerMember<MusicTrackTransitionManager>.Instance.ScheduleTransition(this);
		}
		
		public void Begin()
		{
			if(IsRunning || !_prepared)
			{
				return;
			}
			
			// Switching to the track already playing finishes at once. Done still raises
			// TransitionComplete, so the manager clears its slot.
			if(ToTrack != null && ToTrack.IsCurrent)
			{
				Done();
				return;
			}
			
			IsRunning = true;
			
			if(TransitionBegin != null)
			{
				TransitionBegin(this);
			}
			
			PerformActualTransition();
		}
		
		protected abstract void PerformActualTransition();		
		
		protected void Done()
		{
			IsRunning = false;
			_prepared = false;
			
			// The old track is stopped here unless it is also the target.
			if(CurrentFromTrack != null && CurrentFromTrack != ToTrack)
			{
				CurrentFromTrack.Stop();
			}
			
			CurrentFromTrack = null;
			
			if(TransitionComplete != null)
			{
				TransitionComplete(this);
			}
		}
		
		void Awake()
		{
			if(ToTrack != null)
			{
				ToTrack.RegisterTransition(this);
			}
		}
		
		bool _FromTrackIsCurrent
		{
			get
			{
				// With no from-track, the transition applies whatever is playing.
				if(_fromTrack == null)
				{
					return true;
				}
				
				return _fromTrack.IsCurrent;
			}
		}
		
		public bool IsEligible
		{
			get
			{
				if(!enabled)
				{
					return false;
				}
				
				return _FromTrackIsCurrent;
			}
		}
		
		public int Priority
		{
			get
			{
				// Transitions tied to a specific from-track outrank those without one.
				if(_fromTrack == null)
				{
					return 0;
				}
				
				return 1;
			}
		}
	}
}
