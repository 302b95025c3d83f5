// A stand-in for the Unity engine, written for this project: Component, Behaviour and MonoBehaviour
// (enabled, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		/// <summary>
		/// A component removed by DestroyComponent keeps m_GameObject, so gameObject, transform and
		/// the calls handed on to the object still reach it afterwards in this stub; Unity throws
		/// MissingReferenceException when a destroyed component is used this way.
		/// </summary>
		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

		internal override string GetName()
		{
			return (object)m_GameObject != null ? m_GameObject.m_Name : m_Name;
		}

		internal override void SetName(string value)
		{
			if ((object)m_GameObject != null)
				m_GameObject.m_Name = value;
			else
				m_Name = value;
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }

		public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }

		public Camera camera { get { return m_GameObject.GetComponent<Camera>(); } }

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		// OnDisable and OnDestroy, then the component leaves its object. A Transform stays.
		internal static void DestroyComponent(Component component)
		{
			if (component.m_Destroyed)
				return;
			if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour mb = component as MonoBehaviour;
			if ((object)mb != null)
			{
				mb.Disable();
				Coroutine.StopAll(mb);
				if (mb.m_Awoken)
					Messages.Call(mb, "OnDestroy");
			}
			component.m_Destroyed = true;
			if ((object)component.m_GameObject != null)
				component.m_GameObject.m_Components.Remove(component);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null)
					mb.UpdateEnabledState();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		// OnEnable has run and OnDisable not since.
		internal bool m_EnabledState;

		public MonoBehaviour()
		{
			useGUILayout = true;
		}

		public bool useGUILayout { get; set; }

		// Enabled, on an active object of the world, not destroyed: what the frame loop calls.
		internal bool IsLive
		{
			get
			{
				return !m_Destroyed && m_Enabled && (object)m_GameObject != null && !m_GameObject.m_Destroyed &&
					!m_GameObject.m_IsPrefab && m_GameObject.activeInHierarchy;
			}
		}

		internal void AwakeAndEnable()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Messages.Call(this, "Awake");
			}
			UpdateEnabledState();
		}

		internal void UpdateEnabledState()
		{
			bool should = m_Awoken && m_Enabled && !m_Destroyed && (object)m_GameObject != null &&
				!m_GameObject.m_Destroyed && m_GameObject.activeInHierarchy;
			if (should && !m_EnabledState)
			{
				m_EnabledState = true;
				Messages.Call(this, "OnEnable");
			}
			else if (!should && m_EnabledState)
			{
				m_EnabledState = false;
				Messages.Call(this, "OnDisable");
			}
		}

		internal void Disable()
		{
			if (m_EnabledState)
			{
				m_EnabledState = false;
				Messages.Call(this, "OnDisable");
			}
		}

		// ---- Coroutines ----------------------------------------------------------------------------

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartChecked(routine);
		}

		Coroutine StartChecked(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
	}
}
