/*
 * Orders music transitions so that each one starts only after any transition still targeting its
 * from-track has finished. It keeps one active transition per target track, plus one slot for
 * transitions that target no track, and a table of callbacks waiting for a given transition to
 * clear. ScheduleTransition either adds the transition at once or parks an AddTransition callback
 * on the blocking transition. When that transition raises TransitionComplete, RemoveTransition
 * frees its slot and fires the callback, which starts the waiting transition.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Audio.Music
{
	public class MusicTrackTransitionManager : AudioManagerMember<MusicTrackTransitionManager>
	{
		private const string NOTIFICATIONLIST_EMPTY = "___empty_";
		
		public delegate void TransitionQueueNotification();
		
		
		MusicTrackTransition _nullTransition;
		Dictionary<MusicTrack, MusicTrackTransition> _transitions = new Dictionary<MusicTrack, MusicTrackTransition>();
		Dictionary<MusicTrackTransition, Dictionary<string, TransitionQueueNotification>> _notifications = new Dictionary<MusicTrackTransition, Dictionary<string, TransitionQueueNotification>>();
		
		/// <summary>
		/// Example: if A→B is scheduled while X→A is still registered, adding A→B waits until X→A
		/// completes.
		/// </summary>
		public void ScheduleTransition(MusicTrackTransition trackTransition)
		{
			// Conditional check to make sure all the transitions happen in the right order
			NofiftyWhenTransitionClear(trackTransition.CurrentFromTrack, () =>
			{
				AddTransition(trackTransition);
			});
		}
		
		TransitionQueueNotification GetNotification(MusicTrackTransition transition, string notificationType)
		{
			if(!_notifications.ContainsKey(transition))
			{
				_notifications[transition] = new Dictionary<string, TransitionQueueNotification>();
			}
			
			if(!_notifications[transition].ContainsKey(notificationType))
			{
				return null;
			}
			
			return _notifications[transition][notificationType];
		}
		
		void SetNotification(MusicTrackTransition transition, string notificationType, TransitionQueueNotification callback)
		{
			if(!_notifications.ContainsKey(transition))
			{
				_notifications[transition] = new Dictionary<string, TransitionQueueNotification>();
			}
			
			// Only one callback is stored per transition and type, so a second waiter on the same
			// transition replaces the first.
			_notifications[transition][notificationType] = callback;
		}
		
		void RemoveNotification(MusicTrackTransition transition, string notificationType)
		{
			if(!_notifications.ContainsKey(transition))
			{
				return;
			}
			
			if(!_notifications[transition].ContainsKey(notificationType))
			{
				return;
			}
			
			_notifications[transition].Remove(notificationType);
			
			if(_notifications[transition].Count == 0)
			{
				_notifications.Remove(transition);
			}
		}
		
		void Notify(MusicTrackTransition transition, string notificationType)
		{
			if(!_notifications.ContainsKey(transition))
			{
				return;
			}
			
			if(!_notifications[transition].ContainsKey(notificationType))
			{
				return;
			}
			
			_notifications[transition][notificationType]();
		}
		
		MusicTrackTransition GetTransition(MusicTrack musicTrack)
		{
			if(musicTrack == null)
			{
				// A null track maps to the shared slot for transitions that target no track.
				return _nullTransition;
			}
			
			if(!_transitions.ContainsKey(musicTrack))
			{
				return null;	
			}
			
			return _transitions[musicTrack];
		}
		
		void AddTransition(MusicTrackTransition transition)
		{
			MusicTrackTransition existingTransition = GetTransition(transition.ToTrack);
			// Re-adding the transition already registered for its target is ignored, which also
			// avoids a second TransitionComplete subscription.
			if(existingTransition == transition)
			{
				return;
			}
			
			if(transition.ToTrack == null)
			{
				_nullTransition						= transition;
			}
			else
			{
				_transitions[transition.ToTrack]	= transition;
			}
			
			// The handler is subscribed before Begin because Begin can call Done synchronously
			// when the target is already current.
			transition.TransitionComplete 			+= HandleTransitionComplete;
			
			if(!transition.IsRunning)
			{
				transition.Begin();
			}
		}
		
		void RemoveTransition(MusicTrackTransition transition)
		{
			transition.TransitionComplete 										-= HandleTransitionComplete;
			
			if(_nullTransition == transition)
			{
				_nullTransition													= null;
				// The waiting callback runs before its entry is removed below. The slot is already
				// cleared at that point, so the callback can register the next transition.
				Notify(transition, NOTIFICATIONLIST_EMPTY);
			}
			else if(transition.ToTrack != null && _transitions[transition.ToTrack] == transition)
			{
				// Deliberately leaving the empty key in place. We can use this to check if track already has a transition
				_transitions[transition.ToTrack]								= null;
				Notify(transition, NOTIFICATIONLIST_EMPTY);
			}
			
			RemoveNotification(transition, NOTIFICATIONLIST_EMPTY);
		}
		
		void NofiftyWhenTransitionClear(MusicTrack musicTrack, TransitionQueueNotification callback)
		{
			if(GetTransition(musicTrack) != null)
			{
				SetNotification(GetTransition(musicTrack), NOTIFICATIONLIST_EMPTY, callback);
			}
			else
			{
				callback();
			}
		}
		
		void HandleTransitionComplete(MusicTrackTransition transition)
		{
			RemoveTransition(transition);
		}
	}
}
