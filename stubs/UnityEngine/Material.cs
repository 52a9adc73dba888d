// Stand-in for the Unity engine: Material (its shader and named properties, held and read back) and Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		// no shader files here: the named shader is a placeholder of that name
		public static Shader Find(string name)
		{
			// Unlike Unity, whose Find returns null for a shader name it does not know, this
			// always returns a new shader, so a caller's null check never fires.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		internal Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		// what Resources makes for a material that is not there
		internal Material()
		{
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		// the properties of the common shaders, and any that was set
		public bool HasProperty(string propertyName)
		{
			// _Color and _MainTex count as present whatever the shader is, whereas Unity asks the
			// material's shader for its properties.
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Floats.ContainsKey(propertyName)
				|| m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float value;
			return m_Floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		internal void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		internal Color GetColor(string propertyName)
		{
			Color value;
			return m_Colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		internal Texture GetTexture(string propertyName)
		{
			Texture value;
			return m_Textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets[propertyName] = offset;
		}

		internal Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 value;
			return m_Offsets.TryGetValue(propertyName, out value) ? value : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Scales[propertyName] = scale;
		}

		// activates the pass for drawing: nothing draws here
		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
