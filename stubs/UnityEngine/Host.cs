// A stand-in for the Unity engine, written for this project: the frame loop that the host (the player
// program, the tests) drives, and the dispatch of Unity's messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// Every behaviour ever added, in order; destroyed ones are dropped at the end of a frame.
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static int s_FrameIndex;

		sealed class PendingDestroy
		{
			internal Object m_Object;
			internal double m_Time;
		}

		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static bool s_InFrame;
		static bool s_QuitPending;
		static bool s_QuitCancelled;
		static bool s_QuitRequested;

		public static bool QuitRequested { get { return s_QuitRequested; } }

		// A fresh, empty world: everything destroyed (OnDisable, OnDestroy); the loop's state, Time, Input,
		// GUI and Physics reset.
		public static void Reset()
		{
			s_InFrame = false;
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
					GameObject.DestroyTree(go);
			}
			foreach (GameObject go in GameObject.s_All.ToArray())
				GameObject.DestroyTree(go);
			GameObject.s_All.Clear();
			s_Behaviours.Clear();
			Coroutine.s_Running.Clear();
			s_Destroys.Clear();
			s_FrameIndex = 0;
			s_QuitPending = false;
			s_QuitCancelled = false;
			s_QuitRequested = false;
			Event.current = null;
			Time.ResetTime();
			Input.ResetState();
			GUI.ResetState();
			Physics.ResetState();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		public static void Frame()
		{
			if (s_QuitRequested)
				return;
			s_InFrame = true;
			try
			{
				s_FrameIndex++;
				RunStarts();
				Physics.Step();
				CallAll("FixedUpdate");
				Coroutine.Run(Coroutine.WaitFixedUpdate);
				RunStarts();
				CallAll("Update");
				Coroutine.Run(Coroutine.WaitNextFrame);
				CallAll("LateUpdate");
				RunGUI();
				Coroutine.Run(Coroutine.WaitEndOfFrame);
				RunDestroys();
				if (s_QuitPending)
					ProcessQuit();
				Input.EndFrame();
				Time.Advance();
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				Coroutine.Cleanup();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// Start (a Start returning IEnumerator runs as a coroutine) for the live behaviours not yet started.
		static void RunStarts()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_Awoken || !mb.IsLive)
						continue;
					mb.m_Started = true;
					started = true;
					object result;
					if (Messages.TryInvoke(mb, "Start", null, false, out result) && result is IEnumerator && mb.IsLive)
						Coroutine.Start(mb, (IEnumerator)result);
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.IsLive && Messages.Find(mb.GetType(), message) != null)
					Messages.Call(mb, message);
			}
		}

		static void RunGUI()
		{
			foreach (Event e in Event.FrameEvents())
			{
				Event.current = e;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!mb.m_Started || !mb.IsLive || Messages.Find(mb.GetType(), "OnGUI") == null)
						continue;
					if (!mb.useGUILayout && e.type == EventType.Layout)
						continue;
					Messages.Call(mb, "OnGUI");
				}
			}
			Event.current = null;
		}

		internal static void ScheduleDestroy(Object obj, double time)
		{
			PendingDestroy pending = new PendingDestroy();
			pending.m_Object = obj;
			pending.m_Time = time;
			s_Destroys.Add(pending);
		}

		static void RunDestroys()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (PendingDestroy pending in s_Destroys.ToArray())
				{
					if (pending.m_Time > Time.s_Time + 1e-6)
						continue;
					s_Destroys.Remove(pending);
					any = true;
					Object.DestroyNow(pending.m_Object);
				}
			}
		}

		// Application.Quit: at the end of the frame (at once outside a frame) every behaviour gets
		// OnApplicationQuit; unless one calls Application.CancelQuit, the loop stops.
		internal static void RequestQuit()
		{
			if (s_InFrame)
				s_QuitPending = true;
			else
				ProcessQuit();
		}

		internal static void CancelQuit()
		{
			s_QuitCancelled = true;
		}

		static void ProcessQuit()
		{
			s_QuitPending = false;
			s_QuitCancelled = false;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && !mb.m_GameObject.m_IsPrefab && mb.m_GameObject.activeInHierarchy)
					Messages.Call(mb, "OnApplicationQuit");
			}
			if (!s_QuitCancelled)
				s_QuitRequested = true;
		}
	}

	// Unity's messages by name through reflection: private methods included, searched from the most
	// derived class up (the most derived wins), cached per type.
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache =
			new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		internal static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			HashSet<string> signatures = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
					BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length > 1 || (ps.Length == 1 && ps[0].ParameterType.IsByRef))
						continue;
					string signature = ps.Length == 0 ? "" : ps[0].ParameterType.AssemblyQualifiedName;
					if (signatures.Add(signature))
						list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// The parameterless method of that name, or null.
		internal static MethodInfo Find(Type type, string name)
		{
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			return null;
		}

		// Calls the parameterless method; false when there is none.
		internal static bool Call(MonoBehaviour mb, string name)
		{
			object result;
			return TryInvoke(mb, name, null, false, out result);
		}

		// A message as SendMessage delivers it: a returned IEnumerator runs as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object value, bool hasArg)
		{
			object result;
			if (!TryInvoke(mb, name, value, hasArg, out result))
				return false;
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
				Coroutine.Start(mb, routine);
			return true;
		}

		// With an argument: the method whose one parameter takes it (an int for an enum), else the
		// parameterless one. Without: the parameterless one.
		internal static bool TryInvoke(MonoBehaviour mb, string name, object value, bool hasArg, out object result)
		{
			result = null;
			MethodInfo[] candidates = Candidates(mb.GetType(), name);
			if (candidates.Length == 0)
				return false;
			if (hasArg)
			{
				foreach (MethodInfo m in candidates)
				{
					ParameterInfo[] ps = m.GetParameters();
					object arg;
					if (ps.Length == 1 && Accepts(ps[0].ParameterType, value, out arg))
					{
						result = Invoke(m, mb, new object[] { arg });
						return true;
					}
				}
			}
			foreach (MethodInfo m in candidates)
			{
				if (m.GetParameters().Length == 0)
				{
					result = Invoke(m, mb, null);
					return true;
				}
			}
			Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + "\n" +
				(hasArg ? "Calling function " + name + " with the wrong type of argument."
					: "Calling function " + name + " with no parameters but the function requires 1."));
			return true;
		}

		static bool Accepts(Type parameterType, object value, out object arg)
		{
			arg = value;
			if (value == null)
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			if (parameterType.IsInstanceOfType(value))
				return true;
			if (parameterType.IsEnum && (value is int || value.GetType() == Enum.GetUnderlyingType(parameterType)))
			{
				arg = Enum.ToObject(parameterType, value);
				return true;
			}
			return false;
		}

		static object Invoke(MethodInfo m, MonoBehaviour mb, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
