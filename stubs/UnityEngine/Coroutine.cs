// Stand-in for the Unity engine: coroutines (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		// An instruction of another part (AsyncOperation, ...) holds its coroutine while this is true.
		protected internal virtual bool keepWaiting
		{
			get { return false; }
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// A running coroutine: a stack of IEnumerators (a yielded IEnumerator runs nested) stepped by the frame loop.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, FixedUpdate, EndOfFrame }
		enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame, Routine, Instruction }

		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static int s_Tick;

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		Wait m_Wait;
		double m_ResumeTime;
		int m_YieldFrame;
		int m_YieldTick;
		YieldInstruction m_Awaited;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_Running.Add(c);
			c.Step();
			return c;
		}

		internal void Stop()
		{
			m_Done = true;
		}

		// Runs until the next yield that waits (or the end).
		void Step()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_Done = true;
					return;
				}
				if (m_Done)
					return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
						m_Done = true;
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				WaitOn(y);
				return;
			}
		}

		void WaitOn(object y)
		{
			m_YieldFrame = Time.s_FrameCount;
			m_YieldTick = s_Tick;
			m_Awaited = y as YieldInstruction;
			if (y is WaitForSeconds)
			{
				m_Wait = Wait.Seconds;
				m_ResumeTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForFixedUpdate)
				m_Wait = Wait.FixedUpdate;
			else if (y is WaitForEndOfFrame)
				m_Wait = Wait.EndOfFrame;
			else if (y is Coroutine)
				m_Wait = Wait.Routine;
			else if (m_Awaited != null)
				m_Wait = Wait.Instruction;
			else
				m_Wait = Wait.NextFrame;
		}

		bool Ready(Phase phase, int tick)
		{
			switch (m_Wait)
			{
				case Wait.FixedUpdate:
					return phase == Phase.FixedUpdate && m_YieldTick < tick;
				case Wait.EndOfFrame:
					return phase == Phase.EndOfFrame && m_YieldTick < tick;
				case Wait.Routine:
					return phase == Phase.Update && ((Coroutine)m_Awaited).m_Done;
			}
			if (phase != Phase.Update || m_YieldFrame >= Time.s_FrameCount)
				return false;
			if (m_Wait == Wait.Seconds)
				return Time.s_Time >= m_ResumeTime;
			if (m_Wait == Wait.Instruction)
				return !m_Awaited.keepWaiting;
			return true;
		}

		// Resumes the coroutines waiting for this step of the frame.
		internal static void Run(Phase phase)
		{
			int tick = ++s_Tick;
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
					continue;
				if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.m_GameObject.m_Running)
				{
					c.m_Done = true;
					continue;
				}
				if (c.Ready(phase, tick))
					c.Step();
			}
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
