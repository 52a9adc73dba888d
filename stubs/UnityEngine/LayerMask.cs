// Stand-in for the Unity engine: LayerMask, a bit mask of layers, and the project's layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// The layer of each index: Unity's built-in names, then the names the scripts use, from 8 up.
		static readonly string[] layerNames = new string[]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Glass", "Cover", "MinimapActive", "MinimapInactive", "GUI_Layer", "FenceDoor", "HitBox",
			"SecurityCamera", "Door", "Reflected", "BlockPlayer", "BlockVisibility", "AssetBundlesTrigger", "HeatMap", "AI",
			"IgnoreCharacter", "Ground", "Interactable", "Minimap upper floor", "Minimap lower floor", "Radar upper floor", "Radar lower floor", "Block Visibility"
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The index of the named layer, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(layerNames, layerName);
		}

		/// <summary>The name of the layer, or "" when it has none.</summary>
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= layerNames.Length)
			{
				return "";
			}
			return layerNames[layer];
		}

		/// <summary>The mask with the bit of each named layer; unknown names add nothing.</summary>
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
