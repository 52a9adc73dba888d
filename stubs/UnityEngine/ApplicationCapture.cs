// Stand-in for the Unity engine: Application.CaptureScreenshot, writing the screen (never drawn on here, so black) as a PNG file.
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		public static void CaptureScreenshot(string filename)
		{
			Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			shot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
			File.WriteAllBytes(filename, shot.EncodeToPNG());
		}
	}
}
