// Stand-in for the Unity engine: Screen (1280 x 720 unless set, again after PlayerLoop.Reset; a display whose modes, listed as Unity lists them in ascending order, end with that one) and Resolution.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static int s_Width;
		static int s_Height;
		static int s_RefreshRate;

		static Screen()
		{
			Reset();
			PlayerLoop.resetHooks.Add(Reset);
		}

		static void Reset()
		{
			s_Width = 1280;
			s_Height = 720;
			s_RefreshRate = 60;
			lockCursor = false;
		}

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		public static bool lockCursor { get; set; }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = s_Width, height = s_Height, refreshRate = s_RefreshRate }; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					new Resolution { width = 800, height = 600, refreshRate = 60 },
					new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1152, height = 864, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_Width = width;
			s_Height = height;
			if (preferredRefreshRate > 0)
				s_RefreshRate = preferredRefreshRate;
		}
	}
}
