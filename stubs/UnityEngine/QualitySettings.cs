// Stand-in for the Unity engine: QualitySettings, the project's quality levels (Unity's default ones, then the game's Custom, last) and the settings, held (and reset by PlayerLoop.Reset).
namespace UnityEngine
{
	public static class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic", "Custom" };

		static QualitySettings()
		{
			Reset();
			PlayerLoop.resetHooks.Add(Reset);
		}

		static void Reset()
		{
			shadowDistance = 150f;
			masterTextureLimit = 0;
			vSyncCount = 1;
		}

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
		}

		public static float shadowDistance { get; set; }

		public static int masterTextureLimit { get; set; }

		public static int vSyncCount { get; set; }

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		// the levels' own settings live in the project's quality asset, which is not here: the values set stay
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}
}
