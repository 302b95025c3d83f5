// A stand-in for the Unity engine, written for this project: game objects (components, activation,
// layer and tag, messages by name, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every live GameObject of the world, in creation order (Host.Reset empties it).
		internal static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal int m_Layer;
		internal string m_Tag = "Untagged";
		// A registered prefab: kept out of the world (no frame messages, not found), but cloned by Instantiate.
		internal bool m_IsPrefab;
		bool m_Destroying;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			s_All.Add(this);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
			// error.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here, unlike Unity, which throws when the tag is not defined
			// in the project.
			set { m_Tag = value ?? "Untagged"; }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// ---- Activation ----------------------------------------------------------------------------

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				PropagateActive(this);
		}

		// After go's activeInHierarchy changed: Awake and OnEnable, or OnDisable and the coroutines
		// stopped, through the subtree that follows it.
		internal static void PropagateActive(GameObject go)
		{
			if (go.m_Destroyed)
				return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
					continue;
				if (active && go.activeInHierarchy)
					mb.AwakeAndEnable();
				else
				{
					mb.UpdateEnabledState();
					Coroutine.StopAll(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
					PropagateActive(child.m_GameObject);
			}
		}

		// Marks this object and its children as a prefab asset: out of the world until cloned.
		internal void MarkAsPrefab()
		{
			m_IsPrefab = true;
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.MarkAsPrefab();
		}

		// ---- Components ----------------------------------------------------------------------------

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the components that [RequireComponent] asks for first, then this one; runs Awake at once
		// (and OnEnable) when the object is active.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type required = rc.m_Type0;
				if (required != null && !required.IsAbstract && GetComponent(required) == null)
					AddComponent(required);
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			MonoBehaviour mb = component as MonoBehaviour;
			if ((object)mb != null)
			{
				Host.s_Behaviours.Add(mb);
				if (activeInHierarchy)
					mb.AwakeAndEnable();
			}
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, true, false, false, found);
			return found.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, false, true, true, found);
			return found.Count > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, true, false, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		// Pre-order, the object itself first; inactive objects are skipped unless includeInactive.
		static bool Collect(GameObject go, Type type, bool includeInactive, bool children, bool firstOnly,
			List<Component> found)
		{
			if (!includeInactive && children && !go.activeInHierarchy)
				return false;
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
					if (firstOnly)
						return true;
				}
			}
			if (!children)
				return false;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (Collect(child.m_GameObject, type, includeInactive, true, firstOnly, found))
					return true;
			}
			return false;
		}

		static T[] Cast<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++)
				result[i] = (T)(object)components[i];
			return result;
		}

		// ---- Messages ------------------------------------------------------------------------------

		public void SendMessage(string methodName)
		{
			Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options);
		}

		void Send(string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			// Unity sends no message to an object that is inactive in the hierarchy; here Deliver
			// skips only destroyed objects, so the behaviours of an inactive object still receive
			// the call.
			bool received = Deliver(this, methodName, value, hasArg);
			NoReceiver(received, methodName, options);
		}

		// To every behaviour of the object, disabled ones included.
		static bool Deliver(GameObject go, string methodName, object value, bool hasArg)
		{
			if (go.m_Destroyed)
				return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
					continue;
				if (Messages.Send(mb, methodName, value, hasArg))
					received = true;
			}
			return received;
		}

		static void NoReceiver(bool received, string methodName, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Find ----------------------------------------------------------------------------------

		// An active object by name, or by a path of names ("a/b"; a leading "/" anchors at a root).
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool anchored = name.StartsWith("/");
			string[] parts = name.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return null;
			foreach (GameObject go in s_All)
			{
				if (go.m_Destroyed || go.m_IsPrefab || go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.m_Transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.m_Name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && anchored && (object)t.m_Parent != null)
					match = false;
				if (match)
					return go;
			}
			return null;
		}

		// ---- Destroy -------------------------------------------------------------------------------

		// OnDisable, then OnDestroy, through the whole subtree; then the objects are gone.
		internal static void DestroyTree(GameObject go)
		{
			if (go.m_Destroyed || go.m_Destroying)
				return;
			List<GameObject> nodes = new List<GameObject>();
			CollectTree(go, nodes);
			foreach (GameObject node in nodes)
				node.m_Destroying = true;
			foreach (GameObject node in nodes)
			{
				foreach (Component c in node.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_Destroyed)
						continue;
					mb.Disable();
					Coroutine.StopAll(mb);
				}
			}
			foreach (GameObject node in nodes)
			{
				foreach (Component c in node.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken)
						Messages.Call(mb, "OnDestroy");
				}
			}
			foreach (GameObject node in nodes)
			{
				node.m_Destroyed = true;
				foreach (Component c in node.m_Components)
					c.m_Destroyed = true;
			}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null)
				parent.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			s_All.RemoveAll(g => g.m_Destroyed);
		}

		static void CollectTree(GameObject go, List<GameObject> nodes)
		{
			nodes.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectTree(child.m_GameObject, nodes);
		}
	}
}
