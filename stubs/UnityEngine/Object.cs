// A stand-in for the Unity engine, written for this project: the base of engine objects (name, identity,
// "destroyed equals null", Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Keeps one project-wide counter for instance ids, starting at 1. A destroyed or missing
	/// object equals null and converts to false, as in Unity. Destroy queues the object on Host for
	/// Time.s_Time + t, while DestroyImmediate destroys it at once through the GameObject or
	/// Component path. Instantiate copies a plain asset memberwise, or rebuilds the whole owning
	/// GameObject tree and points references into that tree at the copies.
	/// </summary>
	public class Object
	{
		static int s_NextInstanceID;

		internal int m_InstanceID;
		internal string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			if (m_Destroyed)
				return "null";
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x);
			bool yAlive = IsAlive(y);
			if (!xAlive || !yAlive)
				return xAlive == yAlive;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		// ---- Destroy -------------------------------------------------------------------------------

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// Takes effect at the end of the frame (or of the first frame at least t seconds later).
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
				return;
			Host.ScheduleDestroy(obj, Time.s_Time + t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		/// <summary>
		/// The body is empty here: in Unity the object is moved so that it outlives scene loads,
		/// but this stub marks and changes nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		internal static void DestroyNow(Object obj)
		{
			if (!IsAlive(obj))
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				GameObject.DestroyTree(go);
				return;
			}
			Component component = obj as Component;
			if ((object)component != null)
			{
				Component.DestroyComponent(component);
				return;
			}
			obj.m_Destroyed = true;
		}

		// ---- Instantiate ---------------------------------------------------------------------------

		public static Object Instantiate(Object original)
		{
			return Clone(original);
		}

		static Object Clone(Object original)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if ((object)go == null && (object)component != null)
				go = component.m_GameObject;
			if ((object)go == null)
			{
				// A plain asset: a memberwise copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_InstanceID = ++s_NextInstanceID;
				copy.m_Destroyed = false;
				copy.m_Name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map;
			GameObject root = CloneTree(go, out map);
			if ((object)component != null)
				return map[component];
			return root;
		}

		// Copies the tree: objects, transforms and components with all their fields (public and private,
		// through base classes). References into the copied tree point at the copies; others stay.
		static GameObject CloneTree(GameObject original, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyNode(original, null, map, pairs);
			root.m_Name = original.m_Name + "(Clone)";
			Dictionary<object, object> seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map, seen);
			if (root.activeInHierarchy)
				GameObject.PropagateActive(root);
			return root;
		}

		static GameObject CopyNode(GameObject original, Transform parent, Dictionary<Object, Object> map,
			List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(original.m_Name);
			copy.m_ActiveSelf = original.m_ActiveSelf;
			copy.m_Layer = original.m_Layer;
			copy.m_Tag = original.m_Tag;
			copy.hideFlags = original.hideFlags;
			Transform ot = original.m_Transform;
			Transform ct = copy.m_Transform;
			ct.m_LocalPosition = ot.m_LocalPosition;
			ct.m_LocalRotation = ot.m_LocalRotation;
			ct.m_LocalScale = ot.m_LocalScale;
			if ((object)parent != null)
			{
				ct.m_Parent = parent;
				parent.m_Children.Add(ct);
			}
			map[original] = copy;
			map[ot] = ct;
			foreach (Component oc in original.m_Components.ToArray())
			{
				if (oc is Transform || oc.m_Destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(oc.GetType(), true);
				cc.m_GameObject = copy;
				cc.hideFlags = oc.hideFlags;
				Behaviour ob = oc as Behaviour;
				if ((object)ob != null)
					((Behaviour)cc).m_Enabled = ob.m_Enabled;
				copy.m_Components.Add(cc);
				MonoBehaviour mb = cc as MonoBehaviour;
				if ((object)mb != null)
					Host.s_Behaviours.Add(mb);
				map[oc] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(oc, cc));
			}
			foreach (Transform child in ot.m_Children.ToArray())
			{
				if (!child.m_GameObject.m_Destroyed)
					CopyNode(child.m_GameObject, ct, map, pairs);
			}
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] DeclaredFields(Type type)
		{
			FieldInfo[] fields;
			if (!s_FieldCache.TryGetValue(type, out fields))
			{
				fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
					BindingFlags.DeclaredOnly);
				s_FieldCache[type] = fields;
			}
			return fields;
		}

		/// <summary>
		/// Copies every field declared on the component's own classes, private and [NonSerialized]
		/// ones included, so runtime state carries over; Unity's Instantiate copies only what its
		/// serializer keeps, such as public or [SerializeField] fields, and no dictionaries.
		/// </summary>
		static void CopyFields(Component original, Component copy, Dictionary<Object, Object> map,
			Dictionary<object, object> seen)
		{
			for (Type t = original.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) &&
				t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in DeclaredFields(t))
					f.SetValue(copy, CloneValue(f.GetValue(original), map, seen));
			}
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, Dictionary<object, object> seen)
		{
			if (value == null)
				return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string || value is Type || value is MemberInfo)
				return value;
			// Through seen, an object reached twice gets one shared copy, which also ends cycles;
			// Unity's serializer instead makes a separate copy of a plain [Serializable] object
			// for each field that refers to it.
			object done;
			if (seen.TryGetValue(value, out done))
				return done;
			Delegate del = value as Delegate;
			if ((object)del != null)
				return CloneDelegate(del, map);
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return array.Clone();
				Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				seen[value] = newArray;
				for (int i = 0; i < array.Length; i++)
					newArray.SetValue(CloneValue(array.GetValue(i), map, seen), i);
				return newArray;
			}
			if (type.IsGenericType)
			{
				Type definition = type.GetGenericTypeDefinition();
				if (definition == typeof(List<>))
				{
					IList list = (IList)value;
					IList newList = (IList)Activator.CreateInstance(type, list.Count);
					seen[value] = newList;
					foreach (object item in list)
						newList.Add(CloneValue(item, map, seen));
					return newList;
				}
				if (definition == typeof(Dictionary<,>))
				{
					IDictionary dict = (IDictionary)value;
					IDictionary newDict = (IDictionary)Activator.CreateInstance(type);
					seen[value] = newDict;
					foreach (DictionaryEntry entry in dict)
						newDict[CloneValue(entry.Key, map, seen)] = CloneValue(entry.Value, map, seen);
					return newDict;
				}
			}
			if (type.IsSerializable && !IsFrameworkType(type))
			{
				// A [Serializable] class of the project: copied by value, as Unity serializes it.
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				seen[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in DeclaredFields(t))
						f.SetValue(copy, CloneValue(f.GetValue(value), map, seen));
				}
				return copy;
			}
			return value;
		}

		static bool IsFrameworkType(Type type)
		{
			string ns = type.Namespace;
			return type.Assembly == typeof(object).Assembly || (ns != null && (ns == "System" || ns.StartsWith("System.")));
		}

		static object CloneDelegate(Delegate del, Dictionary<Object, Object> map)
		{
			Delegate[] list = del.GetInvocationList();
			bool changed = false;
			for (int i = 0; i < list.Length; i++)
			{
				Object target = list[i].Target as Object;
				Object mapped;
				if ((object)target != null && map.TryGetValue(target, out mapped))
				{
					list[i] = Delegate.CreateDelegate(list[i].GetType(), mapped, list[i].Method);
					changed = true;
				}
			}
			return changed ? Delegate.Combine(list) : del;
		}

		// ---- Find ----------------------------------------------------------------------------------

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = FindAll(type, false, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return FindAll(type, false, false).ToArray();
		}

		// Live objects of the world (GameObjects and their components) of the given type, in creation
		// order. With includeInactive, inactive objects and registered prefabs count too
		// (Resources.FindObjectsOfTypeAll).
		internal static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (go.m_Destroyed)
					continue;
				if (!includeInactive && (go.m_IsPrefab || !go.activeInHierarchy))
					continue;
				if (wantObjects)
				{
					found.Add(go);
					if (firstOnly)
						return found;
				}
				foreach (Component c in go.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
						if (firstOnly)
							return found;
					}
				}
			}
			return found;
		}
	}
}
