// A stand-in for the Unity engine, written for this project: materials and shaders (names and values only, nothing renders).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader: only its name.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

		internal Shader(string shaderName)
		{
			name = shaderName;
		}

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			Shader shader;
			if (!s_Found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				s_Found[name] = shader;
			}
			return shader;
		}
	}

	/// <summary>A material: a shader and the colours and textures set on it. Drawing with it is inert.</summary>
	public class Material : Object
	{
		Shader m_Shader;

		/// <summary>A material from shader source text; the text is not read, its shader has no name.</summary>
		public Material(string contents)
		{
			name = "";
			m_Shader = new Shader("");
		}

		public Material(Shader shader)
		{
			name = "";
			m_Shader = shader;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		/// <summary>Readies the material for GL drawing: inert.</summary>
		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
