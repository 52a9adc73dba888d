// Stand-in for the Unity engine: Application (the loaded level and LoadLevel, Quit, paths, platform) and RuntimePlatform.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		LinuxPlayer = 13
	}

	public static partial class Application
	{
		internal static string s_PendingLevel;
		static string s_LoadedLevelName = "";
		static int s_LoadedLevel = -1;
		// each scene gets an index the first time it loads
		static readonly List<string> s_Levels = new List<string>();

		public static string loadedLevelName
		{
			get { return s_LoadedLevelName; }
		}

		public static int loadedLevel
		{
			get { return s_LoadedLevel; }
		}

		// The old scene goes and the new one is built at the end of this frame (PlayerLoop.SceneLoader).
		public static void LoadLevel(string name)
		{
			s_PendingLevel = name;
		}

		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= s_Levels.Count)
			{
				Debug.LogError("Level index " + index + " is out of range: no such scene was loaded before.");
				return;
			}
			s_PendingLevel = s_Levels[index];
		}

		internal static int SetLoadedLevel(string name)
		{
			int index = s_Levels.IndexOf(name);
			if (index < 0)
			{
				index = s_Levels.Count;
				s_Levels.Add(name);
			}
			s_LoadedLevelName = name;
			s_LoadedLevel = index;
			return index;
		}

		internal static void ResetLevels()
		{
			s_PendingLevel = null;
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			s_Levels.Clear();
		}

		public static void Quit()
		{
			PlayerLoop.quitRequested = true;
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static int targetFrameRate { get; set; } = -1;

		// the data folder beside the game's assembly: Resources files are read from dataPath/Resources
		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		// the environment variable PERSISTENT_DATA_PATH, else a folder under the user's local data; made if missing
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Assembly-CSharp");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
