/*
 * Keeps string pairs in a private Dictionary where lookups never throw. GetDebugInformation dumps
 * every pair as "key | value" lines.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

	/// <summary>
	/// A wrapper for converting .net exceptions into Unity errors.
	/// </summary>
	public sealed class SaveDictionary
	{
		private readonly Dictionary<string, string> _internalDict;

		public SaveDictionary()
		{
			_internalDict = new Dictionary<string, string>();
		}

		/// <summary>
		/// The getter returns null for an absent key. The setter overwrites silently and, unlike
		/// Add, lets a null-key exception propagate.
		/// </summary>
		public string this[string val]
		{
			get
			{
				return GetValue(val);
			}

			set
			{
				_internalDict[val] = value;
			}
		}

		/// <summary>
		/// Retrieves Value or returns null if it fails.
		/// </summary>
		private string GetValue(string key)
		{
			string val;
			_internalDict.TryGetValue(key, out val);
			return val;
		}


		/// <summary>
		/// A duplicate key is logged and the existing value is kept.
		/// </summary>
		public void Add(string key, string value)
		{
			try
			{
				_internalDict.Add(key, value);
			}
			catch (System.Exception e)
			{
				Debug.LogError("An exception while adding: " + key + ", " + value + ":" + e);
			}
		}

		public bool ContainsKey(string key)
		{
			try
			{
				// Only a null key makes this throw; it is logged and reported as absent.
				return _internalDict.ContainsKey(key);
			}
			catch (System.Exception)
			{
				Debug.LogError("An exception while checking whether contains: " + key);
			}
			return false;
		}

		public string GetDebugInformation()
		{
			StringBuilder debugBuilder = new StringBuilder();

			foreach (KeyValuePair<string, string> kvp in _internalDict)
			{
				debugBuilder.Append(kvp.Key + " | " + kvp.Value);
				debugBuilder.Append(System.Environment.NewLine);
			}

			return debugBuilder.ToString();
		}


	}
