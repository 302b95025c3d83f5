/*
 * Draws an outline of the object with GL lines using the shared line material. When `diameter` is
 * positive the outline is a flat circle of `Common.numCircleSegment` points; otherwise it is the
 * twelve edges of the box between `min` and `max`. `Awake` sizes the point buffer and `Refresh`
 * fills it, every frame in the editor and once at `Start` in play. `OnRenderObject` draws in the
 * object's local space. `UpdateShape` sets `min` and `max` from a mesh's bounds or, for a group,
 * from the corners of child shapes, padding by 0.1 on each axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShapeObject : CachedComponentBase
{
	public Vector3 max;
	public Vector3 min;
	public float diameter;
	public Color shapeColor = Color.white;
	Vector3[] _vertices;
	float _unitAngle;

	void Awake()
	{
		// This is the angle between neighbouring points; with 36 segments it would be 2π/36, about
		// 0.1745 radians or 10 degrees.
		_unitAngle = 2 * Mathf.PI / Common.numCircleSegment;
		_vertices = new Vector3[Common.numCircleSegment];
	}

	void Start()
	{
		Refresh();
	}

	void Update()
	{
		// The inspector can change `diameter` in edit mode, so the circle is rebuilt each frame;
		// in play it is built at `Start` or by calling `Refresh`.
		if (!Application.isPlaying)
			Refresh();
	}

	public void Refresh()
	{
		// A zero or negative diameter leaves the points unchanged, and the box is drawn instead.
		if (diameter > 0f)
		{
			float radius = diameter / 2.0f;
			for (int i = 0; i < _vertices.Length; i++)
			{
				// Point i sits at i unit angles around the local Y axis, in the XZ plane.
				_vertices[i].x = Mathf.Cos(_unitAngle * i) * radius;
				_vertices[i].y = 0.0f;
				_vertices[i].z = Mathf.Sin(_unitAngle * i) * radius;
			}
		}
	}

	void OnRenderObject()
	{
		Common.GetLineMaterial().SetPass(0);
		GL.PushMatrix();
		// Vertices are local, so the object's matrix places, turns and scales the outline.
		GL.MultMatrix(CachedTransform.localToWorldMatrix);

		GL.Begin(GL.LINES);
		GL.Color(shapeColor);
		if (diameter > 0f)
		{
			for (int i = 0; i < _vertices.Length - 1; i++)
			{
				GL.Vertex(_vertices[i]);
				GL.Vertex(_vertices[i + 1]);
			}
			// This closing segment joins the last point back to the first.
			GL.Vertex(_vertices[_vertices.Length - 1]);
			GL.Vertex(_vertices[0]);
		}
		else
		{
			// Each vertex pair is one line: four top edges at `max.y`, four bottom edges at
			// `min.y`, then four vertical edges.
			GL.Vertex3(max.x, max.y, max.z);
			GL.Vertex3(max.x, max.y, min.z);
			GL.Vertex3(max.x, max.y, min.z);
			GL.Vertex3(min.x, max.y, min.z);
			GL.Vertex3(min.x, max.y, min.z);
			GL.Vertex3(min.x, max.y, max.z);
			GL.Vertex3(min.x, max.y, max.z);
			GL.Vertex3(max.x, max.y, max.z);

			GL.Vertex3(max.x, min.y, max.z);
			GL.Vertex3(max.x, min.y, min.z);
			GL.Vertex3(max.x, min.y, min.z);
			GL.Vertex3(min.x, min.y, min.z);
			GL.Vertex3(min.x, min.y, min.z);
			GL.Vertex3(min.x, min.y, max.z);
			GL.Vertex3(min.x, min.y, max.z);
			GL.Vertex3(max.x, min.y, max.z);

			GL.Vertex3(max.x, max.y, max.z);
			GL.Vertex3(max.x, min.y, max.z);

			GL.Vertex3(min.x, max.y, max.z);
			GL.Vertex3(min.x, min.y, max.z);

			GL.Vertex3(min.x, max.y, min.z);
			GL.Vertex3(min.x, min.y, min.z);

			GL.Vertex3(max.x, max.y, min.z);
			GL.Vertex3(max.x, min.y, min.z);
		}
		GL.End();
		GL.PopMatrix();
	}

	public void UpdateShape(bool isGroup, Mesh mesh = null)
	{
		if (isGroup == false)
		{
			if (mesh == null)
				mesh = GetComponent<MeshFilter>().sharedMesh;

			// Mesh bounds are in the mesh's local space, and 0.1 is added outward on each axis so
			// the box sits just outside the surface.
			max = mesh.bounds.max + new Vector3(0.1f, 0.1f, 0.1f);
			min = mesh.bounds.min + new Vector3(-0.1f, -0.1f, -0.1f);
		}
		else
		{
			// These locals shadow the fields; both still being zero marks that no corner has been
			// taken yet.
			Vector3 max = Vector3.zero;
			Vector3 min = Vector3.zero;
			foreach (Transform child in transform)
			{
				ShapeObject so = child.GetComponent<ShapeObject>();
				if (so == null) continue;
				Vector3[] vertices = new Vector3[2];
				// The child's own 0.1 padding is taken back off before its corners are used.
				vertices[0] = so.max + new Vector3(-0.1f, -0.1f, -0.1f);
				vertices[1] = so.min + new Vector3(0.1f, 0.1f, 0.1f);
				Vector3 point = Vector3.zero;
				// The three loops each take x, y and z from either vertex, giving the child box's
				// 8 corners, which pass through world space into this object's local space.
				foreach (Vector3 vx in vertices)
				{
					foreach (Vector3 vy in vertices)
					{
						foreach (Vector3 vz in vertices)
						{
							point = new Vector3(vx.x, vy.y, vz.z);
							Vector3 worldPoint = child.TransformPoint(point);
							Vector3 localPoint = transform.InverseTransformPoint(worldPoint);

							if (max.Equals(Vector3.zero) && min.Equals(Vector3.zero))
							{
								max = localPoint;
								min = localPoint;
							}
							else
							{
								if (localPoint.x > max.x)
								{
									max.x = localPoint.x;
								}

								if (localPoint.y > max.y)
								{
									max.y = localPoint.y;
								}

								if (localPoint.z > max.z)
								{
									max.z = localPoint.z;
								}

								if (localPoint.x < min.x)
								{
									min.x = localPoint.x;
								}

								if (localPoint.y < min.y)
								{
									min.y = localPoint.y;
								}

								if (localPoint.z < min.z)
								{
									min.z = localPoint.z;
								}
							}
						}
					}
				}
			}

			// The merged range gets the 0.1 padding again and is written to the fields.
			this.max = max + new Vector3(0.1f, 0.1f, 0.1f);
			this.min = min + new Vector3(-0.1f, -0.1f, -0.1f);
		}
	}
}
