/*
 * Collects objective events into one short window and plays a single cue for the window. The
 * manager's added and updated events call RefreshObjectiveSound, which records the sound kind and
 * starts a 0.2 second countdown if none is running. Update counts the window down, then plays the
 * highest-priority recorded cue and clears the set.
 */
using UnityEngine;
using System.Collections.Generic;
using Audio;

namespace Audio
{
	public class ObjectivesAudioController : MonoBehaviour
	{
		private MissionObjectiveManager _missionObjectiveManager;

		[SerializeField] private SECTR_AudioCue _objectiveUpdatedSound;
		[SerializeField] private SECTR_AudioCue _objectiveAddedSound;
		[SerializeField] private SECTR_AudioCue _objectiveCompletedSound;
		[SerializeField] private SECTR_AudioCue _objectiveFailedSound;

		enum ObjectiveSound
		{
			Added,
			Updated,
			Completed,
			Failed,
		}

		readonly HashSet<ObjectiveSound> _registeredSounds = new HashSet<ObjectiveSound>();

		private void Awake()
		{
			// Requires a MissionObjectiveManager on the same GameObject; otherwise the
			// subscriptions throw.
			_missionObjectiveManager = GetComponent<MissionObjectiveManager>();
			_missionObjectiveManager.OnObjectiveAdded += OnObjectiveAdded;
			_missionObjectiveManager.OnObjectiveUpdated += OnObjectiveUpdated;
		}

		void RefreshObjectiveSound(ObjectiveSound sound)
		{
			// Events that arrive before the game starts are dropped and do not open a window.
			if(!MissionFlowManager.gameHasStarted)
				return;

			// A negative countdown means idle. A running window is not extended, so the cue comes
			// 0.2 seconds after the first event.
			if (_countdown < 0f)
			{
				_countdown = 0.2f;
			}

			if (_registeredSounds.Contains(sound))
				return;

			_registeredSounds.Add(sound);
		}

		void OnObjectiveUpdated(MissionObjectiveManager missionObjectiveManager, Objective objective)
		{
			// Statuses other than these three make no sound.
			switch (objective.status)
			{
				case Objective.Status.Active:
					RefreshObjectiveSound(ObjectiveSound.Updated);
					break;
				
				case Objective.Status.Completed:
					RefreshObjectiveSound(ObjectiveSound.Completed);
					break;
				
				case Objective.Status.Failed:
					RefreshObjectiveSound(ObjectiveSound.Failed);
					break;
			}
		}

		void OnObjectiveAdded(MissionObjectiveManager missionObjectiveManager, Objective objective)
		{
			RefreshObjectiveSound(ObjectiveSound.Added);
		}

		/// <summary>
		/// Set to -1 when idle, 0.2 when a window opens, and left negative again once it runs out.
		/// </summary>
		float _countdown = -1f;

		void Update()
		{
			Refresh(Time.deltaTime);
		}

		private readonly List<SECTR_AudioCue> _chain = new List<SECTR_AudioCue>(5);

		private void Refresh(float deltaTime)
		{
			if (_countdown < 0f)
				return;

			_countdown -= deltaTime;

			if (_countdown < 0f)
			{
				// Priority is Completed, then Failed, then Added, then Updated. Example: an add at
				// 0.0 s and a completion at 0.1 s play only the completed cue, at about 0.2 s.
				if (_registeredSounds.Contains(ObjectiveSound.Completed))
				{
					Play(_objectiveCompletedSound);
				} else if (_registeredSounds.Contains(ObjectiveSound.Failed))
				{
					
					Play(_objectiveFailedSound);
				}else if (_registeredSounds.Contains(ObjectiveSound.Added))
				{
					
					Play(_objectiveAddedSound);
				}else if (_registeredSounds.Contains(ObjectiveSound.Updated))
				{
					
					Play(_objectiveUpdatedSound);
				}
				
				// Cleared after every window, so events from one window never carry over into the
				// next.
				_registeredSounds.Clear();
			}
		}

		private static void Play(SECTR_AudioCue asset)
		{
			// Panned left on the SFX bus: -0.4 for the Agent role, -0.2 for others.
			JallaTec.Factory.New(asset).SetAudioBus(AudioBusManager.GetSFXBus()).SetPan2D(GameInfo.gameRole == GameRole.Agent ? -0.4f : -0.2f).SetPausable(true).InstantiateAndPlay();
		}
	}
}
