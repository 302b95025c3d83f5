// A stand-in for the Unity engine, written for this project: renderers and mesh filters (nothing is drawn).
using System;

namespace UnityEngine
{
	/// <summary>
	/// A renderer: whether it is enabled, its materials (sharedMaterial and sharedMaterials, the assigned ones)
	/// and its world bounds.
	/// </summary>
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The first material.</summary>
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[] { value };
				}
				else
				{
					Material[] materials = (Material[])m_Materials.Clone();
					materials[0] = value;
					m_Materials = materials;
				}
			}
		}

		/// <summary>A copy of the array of materials, one per submesh.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>
		/// The world-space box around the mesh of this object's MeshFilter (its bounds' corners moved by the
		/// transform); a zero box at the object's position when there is no mesh.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);

				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds local = mesh.bounds;
				Vector3 lo = local.min;
				Vector3 hi = local.max;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z);
					Vector3 p = m.MultiplyPoint3x4(corner);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	/// <summary>The renderer of a MeshFilter's mesh.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Holds the mesh of an object (sharedMesh).</summary>
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
			}
		}
	}
}
