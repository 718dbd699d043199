// Stand-in for UnityEngine.Material and Shader: a material is a shader name and a dictionary of named properties.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public Shader() { }

		// Any name is found: there are no shader files here.
		public static Shader Find(string name)
		{
			name = name ?? "";
			Shader s;
			// An unknown name creates and caches a new shader, so later finds of that name return
			// the same object; Unity returns null for a name with no shader.
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
				s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		internal Renderer m_Owner;

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			CopyFrom(source);
		}

		void CopyFrom(Material source)
		{
			shader = source.shader;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		internal override void OnEngineClone(Object original)
		{
			m_Owner = null;
			CopyFrom((Material)original);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// A colour never set reads white, as the default of Unity's shaders.
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}

		// The properties set on this material, and _Color and _MainTex, which the default shader has.
		public bool HasProperty(string propertyName)
		{
			// Unity decides this from the properties the shader declares, but here any name ever
			// set on this material counts, and so do _Color and _MainTex.
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName)
				|| m_Textures.ContainsKey(propertyName) || m_Offsets.ContainsKey(propertyName) || m_Scales.ContainsKey(propertyName);
		}
	}
}
