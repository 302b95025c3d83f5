// The start (player/): the hole and port prefabs, which were scene assets, built and registered in code.
using UnityEngine;

namespace Player
{
	public static partial class Scene
	{
		/// <summary>
		/// Registers the prefabs that Part.Load, Fixer.Load and Cable.Load instantiate:
		/// Prefab/Hole/Hole_3mm (a through hole: a SnapPoint on each face, partners of each other,
		/// each with a "select" child carrying a BaseObject and a collider on layer Hole),
		/// Prefab/Hole/Axis_3mm (a servo axis: one Axis SnapPoint with an "attach" child),
		/// Prefab/Hole/Pin_3mm and Pin_5mm (a fixer's pin: one SnapPoint facing down its shaft) and
		/// Prefab/Port/Port_3P (a Port on layer Port with its SnapObject, SnapPoint and BaseObject).
		/// Snap points are on layer Ignore Raycast, out of the mouse's reach; the layer collision
		/// matrix lets them meet only one another (and ports only ports), so a moving snap point
		/// is told only of other snap points.
		/// </summary>
		public static void RegisterPrefabs()
		{
			int snapLayer = LayerMask.NameToLayer("Ignore Raycast");
			int portLayer = LayerMask.NameToLayer("Port");
			for (int i = 0; i < 32; i++)
			{
				Physics.IgnoreLayerCollision(snapLayer, i, i != snapLayer);
				Physics.IgnoreLayerCollision(portLayer, i, i != portLayer);
			}

			Transform holder = Build.Root("Prefabs").transform;
			Resources.RegisterPrefab("Prefab/Hole/Hole_3mm", ThroughHole(holder, "Hole_3mm", 3f, 3f));
			Resources.RegisterPrefab("Prefab/Hole/Axis_3mm", AxisHole(holder, "Axis_3mm", 3f, 3f));
			Resources.RegisterPrefab("Prefab/Hole/Pin_3mm", Pin(holder, "Pin_3mm", 3f, 4f));
			Resources.RegisterPrefab("Prefab/Hole/Pin_5mm", Pin(holder, "Pin_5mm", 5f, 6f));
			Resources.RegisterPrefab("Prefab/Port/Port_3P", PortPrefab(holder, "Port_3P"));
		}

		static GameObject HoleRoot(Transform holder, string key)
		{
			GameObject go = Build.Node(holder, key);
			go.layer = LayerMask.NameToLayer("Hole");
			go.tag = "Hole";
			go.AddComponent<Hole>().key = key;
			go.AddComponent<SnapObject>();
			return go;
		}

		/// <summary>
		/// A snap point (up = out of the face, depth along -up), with the clickable child named after
		/// the hole's state when state is given.
		/// </summary>
		static SnapPoint Point(Transform parent, string name, Vector3 position, Quaternion rotation,
			float diameter, float depth, SnapPoint.SnapType type, string state)
		{
			GameObject go = Build.Node(parent, name);
			go.layer = LayerMask.NameToLayer("Ignore Raycast");
			go.transform.localPosition = position;
			go.transform.localRotation = rotation;
			go.AddComponent<SnapObject>();
			go.AddComponent<SphereCollider>().radius = diameter;
			SnapPoint point = go.AddComponent<SnapPoint>();
			point.diameter = diameter;
			point.depth = depth;
			point.snapType = type;

			if (state != null)
			{
				GameObject pick = Build.Node(go.transform, state);
				pick.layer = LayerMask.NameToLayer("Hole");
				pick.tag = "Hole";
				pick.AddComponent<BoxCollider>().size = new Vector3(diameter + 1f, 1f, diameter + 1f);
				pick.AddComponent<BaseObject>();
			}
			return point;
		}

		static GameObject ThroughHole(Transform holder, string key, float diameter, float depth)
		{
			GameObject go = HoleRoot(holder, key);
			SnapPoint top = Point(go.transform, "Top", Vector3.zero, Quaternion.identity, diameter, depth, SnapPoint.SnapType.Surface, "select");
			SnapPoint bottom = Point(go.transform, "Bottom", new Vector3(0f, -depth, 0f), Quaternion.Euler(0f, 0f, 180f),
				diameter, depth, SnapPoint.SnapType.Surface, "select");
			top.otherSnapPoint = bottom;
			bottom.otherSnapPoint = top;
			return go;
		}

		static GameObject AxisHole(Transform holder, string key, float diameter, float depth)
		{
			GameObject go = HoleRoot(holder, key);
			Point(go.transform, "Axis", Vector3.zero, Quaternion.identity, diameter, depth, SnapPoint.SnapType.Axis, "attach");
			return go;
		}

		static GameObject Pin(Transform holder, string key, float diameter, float depth)
		{
			GameObject go = HoleRoot(holder, key);
			Point(go.transform, "Pin", Vector3.zero, Quaternion.Euler(0f, 0f, 180f), diameter, depth, SnapPoint.SnapType.Surface, null);
			return go;
		}

		static GameObject PortPrefab(Transform holder, string key)
		{
			GameObject go = Build.Node(holder, key);
			go.layer = LayerMask.NameToLayer("Port");
			Port port = go.AddComponent<Port>();
			port.key = key;
			port.pins = new Pin[0];
			port.normalMaterial = Build.Material("PortNormal");
			port.selectMaterial = Build.Material("PortSelect");
			port.snapPoint = go;
			go.AddComponent<SnapObject>();
			go.AddComponent<BoxCollider>().size = new Vector3(6f, 2f, 3f);
			SnapPoint point = go.AddComponent<SnapPoint>();
			point.diameter = 3f;
			point.depth = 2f;
			go.AddComponent<BaseObject>();
			return go;
		}
	}
}
