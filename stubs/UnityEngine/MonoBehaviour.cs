// Stand-in for the Unity engine: MonoBehaviour, the base of the scripts (coroutines, Invoke, print).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			MethodInfo m = Messages.Pick(GetType(), methodName, value, hasValue);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			return StartRoutine(routine, methodName);
		}

		internal Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!m_GameObject.m_Running)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Coroutine.s_Running.ToArray())
				if ((object)c.m_Owner == this && c.m_MethodName == methodName)
					c.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Coroutine.s_Running.ToArray())
				if ((object)c.m_Owner == this && c.m_Routine == routine)
					c.Stop();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && (object)routine.m_Owner == this)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Coroutine.s_Running.ToArray())
				if ((object)c.m_Owner == this)
					c.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (Messages.Pick(GetType(), methodName, null, false) == null)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Invocation.s_Pending.Add(new Invocation { m_Owner = this, m_MethodName = methodName, m_Due = Time.s_Time + time, m_Repeat = repeatRate });
		}

		public void CancelInvoke()
		{
			foreach (Invocation i in Invocation.s_Pending)
				if ((object)i.m_Owner == this)
					i.m_Cancelled = true;
		}

		public void CancelInvoke(string methodName)
		{
			foreach (Invocation i in Invocation.s_Pending)
				if ((object)i.m_Owner == this && i.m_MethodName == methodName)
					i.m_Cancelled = true;
		}

		public bool IsInvoking()
		{
			return IsInvoking(null);
		}

		public bool IsInvoking(string methodName)
		{
			foreach (Invocation i in Invocation.s_Pending)
				if ((object)i.m_Owner == this && !i.m_Cancelled && (methodName == null || i.m_MethodName == methodName))
					return true;
			return false;
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// A pending Invoke/InvokeRepeating; called in the frame's Invoke step once its time has come.
	internal sealed class Invocation
	{
		internal static readonly List<Invocation> s_Pending = new List<Invocation>();

		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal double m_Due;
		internal float m_Repeat;
		internal bool m_Cancelled;

		internal static void RunDue()
		{
			foreach (Invocation i in s_Pending.ToArray())
			{
				if (i.m_Cancelled)
					continue;
				if (!Object.IsAlive(i.m_Owner))
				{
					i.m_Cancelled = true;
					continue;
				}
				if (!i.m_Owner.m_GameObject.m_Running || Time.s_Time < i.m_Due)
					continue;
				if (i.m_Repeat > 0f)
					i.m_Due += i.m_Repeat;
				else
					i.m_Cancelled = true;
				Messages.Send(i.m_Owner, i.m_MethodName);
			}
			s_Pending.RemoveAll(i => i.m_Cancelled);
		}
	}
}
