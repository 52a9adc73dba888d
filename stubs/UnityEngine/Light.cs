// Stand-in for the Unity engine: Light and LightShadows, holding their values.
namespace UnityEngine
{
	public enum LightShadows
	{
		None = 0
	}

	public class Light : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public float intensity = 1f;
		public float range = 10f;
		public Texture cookie;
		public LightShadows shadows = LightShadows.None;
		public float shadowStrength = 1f;
	}
}
