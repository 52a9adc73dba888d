/*
 * Links sound event IDs to audio cues for one layer and resolves its category through
 * NSoundEventLayerGraph. Lookups go through a dictionary built on the first GetAudioAssetWithID
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
using Audio.Configuration;
using System.Linq;
using System;

namespace Audio
{
	public class NSoundEventCollection : ScriptableObject
	{
		[Serializable]
		public struct SoundEventLink
		{
			public string SoundEvent;

			public SECTR_AudioCue AudioAsset;
		}

		[SerializeField]
		public string Layer;

		public string Category
		{
			get
			{
				return NSoundEventLayerGraph.Instance.GetCategoryForEventLayer(Layer);
			}
		}
		
		[SerializeField]
		public SoundEventLink[] SoundEventLinks;

		public SECTR_AudioCue GetAudioAssetWithID(string soundID)
		{
			if(_audioAssetsGroupedByID == null)
			{
				_InitializeCacheDictionary();
			}

			// An unknown ID returns null. A null ID makes ContainsKey throw.
			if (!_audioAssetsGroupedByID.ContainsKey(soundID))
				return null;

			return _audioAssetsGroupedByID[soundID];
		}

		private void _InitializeCacheDictionary()
		{
			// Rewrites the serialized array in place, keeping only the first link for each sound
			// event. Example: ("hit", A), ("hit", B) becomes ("hit", A), so "hit" resolves to A.
			SoundEventLinks = SoundEventLinks
				.GroupBy(idl => idl.SoundEvent)
				.Select(group =>
				        group.First())
				.ToArray();

			// Built once. Links changed after this are not seen by later lookups.
			_audioAssetsGroupedByID = SoundEventLinks
				.GroupBy(idl => idl.SoundEvent)
				.ToDictionary(group => group.Key, group =>
				              group.First().AudioAsset);

		}

		private Dictionary<string, SECTR_AudioCue> _audioAssetsGroupedByID;
	}
}
