// Stand-in for the Unity engine: Resources.Load/LoadAll (registered assets, TextAssets from the data files, blank art) and FindObjectsOfTypeAll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Resources
	{
		// what was loaded, so that a path loads the same object each time (cleared when assets are registered)
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static string Folder
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		// the art a path's first folder holds: what an untyped load of a missing asset there gives a placeholder of
		static readonly Dictionary<string, Type> s_ArtFolders = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Textures", typeof(Texture2D) },
			{ "Materials", typeof(Material) },
			{ "Audio", typeof(AudioClip) }
		};

		public static Object Load(string path)
		{
			Object loaded = Load(path, typeof(Object));
			Type art;
			if ((object)loaded == null && s_ArtFolders.TryGetValue(path.Split('/')[0], out art))
				loaded = Load(path, art);
			return loaded;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		// A registered asset, else a data file as a TextAsset, else for art or a settings asset a blank placeholder
		// named after the path (its serialized fields empty, as a new asset's are);
		// a prefab (GameObject or component) that is not there is null with an error, as for a wrong path.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object asset;
			if (PlayerLoop.s_Assets.TryGetValue(path, out asset) && Object.IsAlive(asset))
			{
				Object found = AsType(asset, type);
				if ((object)found != null)
				{
					GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).m_GameObject : null);
					if ((object)go != null)
						go.m_Transform.root.m_GameObject.m_Loaded = true;
					return found;
				}
			}
			string key = type.FullName + ":" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached))
				return cached;
			Object loaded = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
					loaded = ReadText(file);
			}
			if ((object)loaded == null && type != typeof(Object) && !type.IsAbstract && !typeof(TextAsset).IsAssignableFrom(type))
			{
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					Debug.LogError("Resources.Load: no " + type.Name + " at '" + path + "'.");
					return null;
				}
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
					return null;
				loaded = (Object)Activator.CreateInstance(type, true);
				Object.FillSerializedFields(loaded, 0);
				loaded.name = Path.GetFileName(path);
			}
			if ((object)loaded != null)
				s_Cache[key] = loaded;
			return loaded;
		}

		static Object AsType(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
				return asset;
			GameObject go = asset as GameObject;
			if ((object)go != null && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return null;
		}

		static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
					return file;
			return null;
		}

		static TextAsset ReadText(string file)
		{
			TextAsset text = new TextAsset();
			text.m_Bytes = File.ReadAllBytes(file);
			text.name = Path.GetFileNameWithoutExtension(file);
			return text;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)all[i];
			return result;
		}

		// Everything under the folder (subfolders too): registered assets, and the data files as TextAssets.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> pair in PlayerLoop.s_Assets)
			{
				if (!pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase))
					continue;
				Object found = Object.IsAlive(pair.Value) ? AsType(pair.Value, systemTypeInstance) : null;
				if ((object)found != null)
					result.Add(found);
			}
			string dir = Path.Combine(Folder, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
					result.Add(ReadText(file));
			}
			return result.ToArray();
		}

		// Every object, inactive ones and the registered prefabs loaded so far included.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindAll(type, true).ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<Object> all = Object.FindAll(typeof(T), true);
			T[] result = new T[all.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)all[i];
			return result;
		}
	}
}
