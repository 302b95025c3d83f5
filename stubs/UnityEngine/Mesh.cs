// A stand-in for the Unity engine, written for this project: meshes (data only; also reads .obj files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The vertices read from a file, and their bounds.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Bounds m_Bounds;

		public Mesh()
		{
		}

		/// <summary>The axis-aligned box of the vertices, in the mesh's own space.</summary>
		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				Vector3 v = m_Vertices[i];
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>
		/// A mesh from the text of a Wavefront .obj file: its v lines. As Unity's importer does, x is mirrored
		/// (the file is right-handed).
		/// </summary>
		internal static Mesh FromObj(string name, string text)
		{
			List<Vector3> vertices = new List<Vector3>();

			using (StringReader reader = new StringReader(text))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int hash = line.IndexOf('#');
					if (hash >= 0)
						line = line.Substring(0, hash);
					string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length > 0 && parts[0] == "v")
						vertices.Add(new Vector3(-Number(parts, 1), Number(parts, 2), Number(parts, 3)));
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = name;
			mesh.m_Vertices = vertices.ToArray();
			mesh.RecalculateBounds();
			return mesh;
		}

		static float Number(string[] parts, int i)
		{
			float f;
			if (i < parts.Length && float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return 0f;
		}
	}
}
