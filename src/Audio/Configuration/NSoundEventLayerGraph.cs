/*
 * Maps sound event layers to their categories through one asset loaded from Resources, and
 * NSoundEventCollection.Category asks it through Instance. The Categories array is flattened into
 * a layer-to-category dictionary on the first lookup, and later lookups reuse it.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Audio.Configuration
{
	public class NSoundEventLayerGraph : ScriptableObject
	{
		private const string ResourcesPath = "SoundEventLayerGraph";
		private static NSoundEventLayerGraph _instance;

		public static NSoundEventLayerGraph Instance
		{
			get
			{
				// Loaded lazily. If no asset exists at this path, Resources.Load returns null and
				// each access tries again.
				if (_instance == null)
				{
					_instance = Resources.Load<NSoundEventLayerGraph>(ResourcesPath);
				}

				return _instance;
			}
		}

		[Serializable]
		public struct SoundEventCategory
		{
			public string Category;
			public string[] Layers;
		}

		[SerializeField]
		public SoundEventCategory[] Categories;

		private System.Collections.Generic.Dictionary<string, string> _soundEventLayers;

		private System.Collections.Generic.Dictionary<string, string> SoundEventLayers
		{
			get
			{
				if (_soundEventLayers == null)
				{
					// Example: category "UI" with layers "Menu" and "HUD" gives Menu to UI and HUD
					// to UI. A layer listed twice, even under different categories, makes
					// ToDictionary throw.
					_soundEventLayers = Categories.
						SelectMany(categoryLink => categoryLink.
						           Layers.
						           Select(layer => new
						           {
						           	Category = categoryLink.Category,
						           	Layer = layer
						           })).ToDictionary(k => k.Layer, k => k.Category);
				}

				return _soundEventLayers;
			}
		}

		public string GetCategoryForEventLayer(string eventLayer)
		{
			// An unknown layer gives an empty string instead of an exception.
			if (!SoundEventLayers.ContainsKey(eventLayer))
				return string.Empty;

			return SoundEventLayers[eventLayer];
		}
	}
}
