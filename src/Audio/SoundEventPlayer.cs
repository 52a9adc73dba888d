using System;
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
	/// <summary>
	/// Plays a character's sound events, sent by id from its animations (e.g. "StepRun"), from the
	/// collections of the active layers: a collection whose layer has a category in the layer
	/// graph plays only while its layer is the one active in that category (e.g. the surface
	/// "Hard"); one without a category always plays.
	/// </summary>
	public class SoundEventPlayer : MonoBehaviour
	{
		public NSoundEventCollectionPack SoundEventCollectionPack;

		/// <summary>
		/// Sent before a sound event plays, so listeners can still pick its layers.
		/// </summary>
		public event Action<string> OnSoundEventWillPlayEvent;

		/// <summary>
		/// The active layer of each category.
		/// </summary>
		private readonly Dictionary<string, string> _activeLayers = new Dictionary<string, string>();

		private AudioZoneActor _audioZoneActor;

		private void Awake()
		{
			_audioZoneActor = gameObject.AddMissingComponent<AudioZoneMovingActor>();
		}

		/// <summary>
		/// Makes the layer the active one of its category, in place of the one before.
		/// </summary>
		public void ActivateSoundEventLayer(string layer)
		{
			_activeLayers[Configuration.NSoundEventLayerGraph.Instance.GetCategoryForEventLayer(layer)] = layer;
		}

		[UsedImplicitly]
		public void PlaySoundEvent(string soundEvent)
		{
			if (OnSoundEventWillPlayEvent != null)
			{
				OnSoundEventWillPlayEvent(soundEvent);
			}

			if (SoundEventCollectionPack == null)
			{
				return;
			}

			foreach (var collection in SoundEventCollectionPack.SoundEventCollections)
			{
				string category = collection.Category;
				string activeLayer;
				if (category != string.Empty && (!_activeLayers.TryGetValue(category, out activeLayer) || activeLayer != collection.Layer))
				{
					continue;
				}

				var audioCue = collection.GetAudioAssetWithID(soundEvent);
				if (audioCue != null)
				{
					_audioZoneActor.PlayCueOnActor(audioCue);
				}
			}
		}
	}
}
