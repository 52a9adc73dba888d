// Stand-in for the Unity engine: Font (a dynamic font asset; no art here) and FontStyle, which NGUI labels carry.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0
	}

	public sealed class Font : Object
	{
	}
}
