// Stand-in for the Unity engine: asynchronous loading (AsyncOperation, ResourceRequest, AssetBundleRequest, done at once), AssetBundle (none here: loads end empty) and WWW (file:// URLs read the file; others end with an error).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Done when made: a coroutine yielding one goes on at its next step.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		protected internal override bool keepWaiting
		{
			get { return !isDone; }
		}
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	// what a bundle here loads: nothing
	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset
		{
			get { return null; }
		}
	}

	// A bundle holds none of the game's assets here.
	public sealed class AssetBundle : Object
	{
		public bool Contains(string name)
		{
			return false;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest();
		}

		// the bundle goes; with unloadAllLoadedObjects what it loaded would go too (it loaded nothing)
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}

	// A download, finished when made: a file:// URL reads the file, any other ends with an error (no network here).
	public sealed class WWW : IDisposable
	{
		readonly string m_Url;
		readonly string m_Error;
		AssetBundle m_AssetBundle;

		public WWW(string url)
		{
			m_Url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring("file://".Length);
				while (path.StartsWith("//"))
					path = path.Substring(1);
				if (!File.Exists(path))
					m_Error = "Couldn't open file " + path;
			}
			else if (url.IndexOf("://", StringComparison.Ordinal) < 0)
			{
				m_Error = "<url> malformed";
			}
			else
			{
				m_Error = "Cannot connect to destination host";
			}
		}

		public bool isDone
		{
			get { return true; }
		}

		// null when it went well
		public string error
		{
			get { return m_Error; }
		}

		// the file as a bundle, which holds nothing here; none after an error
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Error != null)
					return null;
				if ((object)m_AssetBundle == null)
					m_AssetBundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(m_Url) };
				return m_AssetBundle;
			}
		}

		public void Dispose()
		{
		}
	}

	public static partial class Resources
	{
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { m_Asset = Load<T>(path) };
		}

		// the next Load of its path makes it again
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in new List<string>(s_Cache.Keys))
				if ((object)s_Cache[key] == assetToUnload)
					s_Cache.Remove(key);
		}

		// what is loaded is what the scripts still hold: nothing to free
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}
