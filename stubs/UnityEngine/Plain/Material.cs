// Stand-in for Unity's Material and Shader: a material holds its shader, main texture and the
// named colour and float properties set on it; `color` is the "_Color" property (white until set).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_dicColors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> m_dicFloats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			this.shader = shader;
			m_dicColors["_Color"] = new Color(1f, 1f, 1f, 1f);
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			name = source.name;
			m_dicColors = new Dictionary<string, Color>(source.m_dicColors);
			m_dicFloats = new Dictionary<string, float>(source.m_dicFloats);
		}

		public Shader shader { get; set; }

		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value)
		{
			m_dicColors[name] = value;
		}

		public Color GetColor(string name)
		{
			Color value;
			return m_dicColors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string name, float value)
		{
			m_dicFloats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_dicFloats.TryGetValue(name, out value) ? value : 0f;
		}
	}
}
