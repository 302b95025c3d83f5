// A stand-in for the Unity engine, written for this project: materials and shaders (names and values only, nothing renders).
using System;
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

		/// <summary>The name in a shader source, the quoted text after "Shader" (empty when there is none).</summary>
		internal static string NameInSource(string contents)
		{
			if (contents == null)
				return "";
			int at = contents.IndexOf("Shader", StringComparison.Ordinal);
			if (at < 0)
				return "";
			int open = contents.IndexOf('"', at);
			if (open < 0)
				return "";
			int close = contents.IndexOf('"', open + 1);
			if (close < 0)
				return "";
			return contents.Substring(open + 1, close - open - 1);
		}
	}

	/// <summary>A material: a shader and the colours and textures set on it. Drawing with it is inert.</summary>
	public class Material : Object
	{
		Shader m_Shader;

		/// <summary>A material from shader source text; its shader takes the name given in the text.</summary>
		public Material(string contents)
		{
			name = "";
			m_Shader = new Shader(Shader.NameInSource(contents));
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
