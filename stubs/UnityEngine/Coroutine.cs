// A stand-in for the Unity engine, written for this project: coroutines and what they yield
// (null, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, a nested IEnumerator or Coroutine, and
// any YieldInstruction that keeps waiting, such as WWW). The frame loop (Host) resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		// A coroutine that yielded this resumes, in the coroutine step after Update, once this is false.
		internal virtual bool KeepWaiting { get { return false; } }

		// Called when a coroutine yields this.
		internal virtual void Begin()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		readonly float m_Seconds;
		double m_End;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
			m_End = Time.s_Time + seconds;
		}

		internal override void Begin()
		{
			m_End = Time.s_Time + m_Seconds;
		}

		internal override bool KeepWaiting { get { return Time.s_Time + 1e-6 < m_End; } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal const int WaitNextFrame = 0;
		internal const int WaitFixedUpdate = 1;
		internal const int WaitEndOfFrame = 2;
		internal const int WaitInstruction = 3;
		internal const int WaitChild = 4;

		// The running coroutines, in the order they were started.
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal int m_Wait;
		internal int m_Frame;
		internal int m_Steps;
		internal YieldInstruction m_Instruction;
		internal List<Coroutine> m_Waiters;

		Coroutine()
		{
		}

		internal override bool KeepWaiting { get { return !m_Done; } }

		// Runs the routine at once up to its first yield.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			s_Running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.m_Done)
				return;
			if (c.m_Owner.m_Destroyed)
			{
				c.m_Done = true;
				return;
			}
			c.m_Steps++;
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done)
				return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object yielded = c.m_Routine.Current;
			c.m_Frame = Host.s_FrameIndex;
			c.m_Instruction = null;
			if (yielded == null)
				c.m_Wait = WaitNextFrame;
			else if (yielded is WaitForEndOfFrame)
				c.m_Wait = WaitEndOfFrame;
			else if (yielded is WaitForFixedUpdate)
				c.m_Wait = WaitFixedUpdate;
			else if (yielded is Coroutine)
				WaitFor(c, (Coroutine)yielded);
			else if (yielded is IEnumerator)
				WaitFor(c, Start(c.m_Owner, (IEnumerator)yielded));
			else if (yielded is YieldInstruction)
			{
				YieldInstruction instruction = (YieldInstruction)yielded;
				instruction.Begin();
				c.m_Instruction = instruction;
				c.m_Wait = WaitInstruction;
			}
			else
				c.m_Wait = WaitNextFrame;
		}

		static void WaitFor(Coroutine c, Coroutine child)
		{
			if (child.m_Done)
			{
				c.m_Wait = WaitNextFrame;
				return;
			}
			if (child.m_Waiters == null)
				child.m_Waiters = new List<Coroutine>();
			child.m_Waiters.Add(c);
			c.m_Wait = WaitChild;
		}

		// A finished coroutine resumes at once those that waited on it.
		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			if (c.m_Waiters == null)
				return;
			foreach (Coroutine waiter in c.m_Waiters)
			{
				if (!waiter.m_Done && waiter.m_Wait == WaitChild)
					Step(waiter);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running)
			{
				if (ReferenceEquals(c.m_Owner, owner))
					c.m_Done = true;
			}
		}

		// One step of the frame loop: resumes those waiting on the given kind. WaitNextFrame covers
		// null and the YieldInstructions, resumed no earlier than the frame after their yield.
		internal static void Run(int wait)
		{
			Coroutine[] running = s_Running.ToArray();
			int[] steps = new int[running.Length];
			for (int i = 0; i < running.Length; i++)
				steps[i] = running[i].m_Steps;
			for (int i = 0; i < running.Length; i++)
			{
				Coroutine c = running[i];
				if (c.m_Done || c.m_Steps != steps[i])
					continue;
				if (wait == WaitNextFrame)
				{
					if (c.m_Frame >= Host.s_FrameIndex)
						continue;
					if (c.m_Wait == WaitInstruction)
					{
						if (c.m_Instruction.KeepWaiting)
							continue;
					}
					else if (c.m_Wait != WaitNextFrame)
						continue;
				}
				else if (c.m_Wait != wait)
					continue;
				Step(c);
			}
		}

		internal static void Cleanup()
		{
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
