// A stand-in for the Unity engine, written for this project: meshes (data only; also reads .obj files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Vertices, normals, uvs and triangles with their bounds. The array properties hand out and take copies,
	/// as Unity's do. Setting vertices or triangles recalculates the bounds.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		int[] m_Triangles = new int[0];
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

		/// <summary>Each vertex normal is the normalised sum of the (area-weighted) normals of its triangles.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_Vertices.Length];
			for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
			{
				int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
				if (a < 0 || b < 0 || c < 0 || a >= sums.Length || b >= sums.Length || c >= sums.Length)
					continue;
				Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				sums[a] += n;
				sums[b] += n;
				sums[c] += n;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			m_Normals = sums;
		}

		/// <summary>
		/// A mesh from the text of a Wavefront .obj file: the v, vt, vn and f lines (faces triangulated as fans,
		/// indices 1-based or negative). As Unity's importer does, x is mirrored (the file is right-handed) and the
		/// winding reversed to keep faces front-facing. Without vn lines the normals are recalculated.
		/// </summary>
		internal static Mesh FromObj(string name, string text)
		{
			List<Vector3> positions = new List<Vector3>();
			List<Vector3> fileNormals = new List<Vector3>();
			List<Vector2> fileUvs = new List<Vector2>();
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			Dictionary<string, int> corners = new Dictionary<string, int>();
			bool hasNormals = false;

			using (StringReader reader = new StringReader(text))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int hash = line.IndexOf('#');
					if (hash >= 0)
						line = line.Substring(0, hash);
					string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 0)
						continue;

					switch (parts[0])
					{
					case "v":
						positions.Add(new Vector3(-Number(parts, 1), Number(parts, 2), Number(parts, 3)));
						break;
					case "vn":
						fileNormals.Add(new Vector3(-Number(parts, 1), Number(parts, 2), Number(parts, 3)));
						break;
					case "vt":
						fileUvs.Add(new Vector2(Number(parts, 1), Number(parts, 2)));
						break;
					case "f":
						List<int> face = new List<int>();
						for (int i = 1; i < parts.Length; i++)
						{
							int index;
							if (!corners.TryGetValue(parts[i], out index))
							{
								string[] refs = parts[i].Split('/');
								int vi = Reference(refs, 0, positions.Count);
								int ti = Reference(refs, 1, fileUvs.Count);
								int ni = Reference(refs, 2, fileNormals.Count);
								if (vi < 0)
									continue;
								index = vertices.Count;
								vertices.Add(positions[vi]);
								uvs.Add(ti >= 0 ? fileUvs[ti] : Vector2.zero);
								normals.Add(ni >= 0 ? fileNormals[ni] : Vector3.zero);
								if (ni >= 0)
									hasNormals = true;
								corners[parts[i]] = index;
							}
							face.Add(index);
						}
						for (int i = 1; i + 1 < face.Count; i++)
						{
							triangles.Add(face[0]);
							triangles.Add(face[i + 1]);
							triangles.Add(face[i]);
						}
						break;
					}
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = name;
			mesh.m_Vertices = vertices.ToArray();
			mesh.m_Uv = uvs.ToArray();
			mesh.m_Triangles = triangles.ToArray();
			mesh.RecalculateBounds();
			if (hasNormals)
				mesh.m_Normals = normals.ToArray();
			else
				mesh.RecalculateNormals();
			return mesh;
		}

		static float Number(string[] parts, int i)
		{
			float f;
			if (i < parts.Length && float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return 0f;
		}

		static int Reference(string[] refs, int i, int count)
		{
			int n;
			if (i >= refs.Length || !int.TryParse(refs[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				return -1;
			int index = n > 0 ? n - 1 : count + n;
			return index >= 0 && index < count ? index : -1;
		}
	}
}
