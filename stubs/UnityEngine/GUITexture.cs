// Stand-in for the Unity engine: GUIElement and GUITexture, a screen-space image that holds its texture and placement.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
	}
}
