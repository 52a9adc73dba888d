// Stand-in for the Unity engine: script messages sent by name through reflection (the loop's messages, SendMessage), and SendMessageOptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	internal static class Messages
	{
		// per type: its instance methods by name, public or not, declared on it or a base type (most derived first)
		static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_Methods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		static List<MethodInfo> Methods(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!s_Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<MethodInfo>>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
							continue;
						List<MethodInfo> list;
						if (!byName.TryGetValue(m.Name, out list))
							byName[m.Name] = list = new List<MethodInfo>();
						if (!list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition() || SameParameters(o, m)))
							list.Add(m);
					}
				}
				s_Methods[type] = byName;
			}
			List<MethodInfo> found;
			return byName.TryGetValue(name, out found) ? found : null;
		}

		static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters();
			ParameterInfo[] pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}

		// The method a message with (or without) a value calls: one taking the value, else one taking nothing.
		internal static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			List<MethodInfo> methods = Methods(type, name);
			if (methods == null)
				return null;
			MethodInfo none = null;
			MethodInfo one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0)
				{
					if (none == null)
						none = m;
				}
				else if (one == null && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))
				{
					one = m;
				}
			}
			if (hasValue && one != null)
				return one;
			if (none != null)
				return none;
			return hasValue ? null : methods[0];
		}

		internal static bool Send(Component c, string name)
		{
			return Send(c, name, null, false);
		}

		internal static bool Send(Component c, string name, object value, bool hasValue)
		{
			MethodInfo m = Pick(c.GetType(), name, value, hasValue);
			if (m == null)
				return false;
			if (m.GetParameters().Length == 1 && !hasValue)
			{
				Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires 1.");
				return true;
			}
			Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return true;
		}

		// Calls the method; an exception is logged and the caller goes on; a returned IEnumerator runs as a coroutine.
		internal static void Call(Component c, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = c as MonoBehaviour;
			if (routine != null && (object)mb != null)
				mb.StartRoutine(routine, m.Name);
		}

		// SendMessage (direction 0), BroadcastMessage (1: and the children), SendMessageUpwards (-1: and the parents).
		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, int direction)
		{
			bool received = false;
			List<GameObject> targets = new List<GameObject>();
			if (direction > 0)
				CollectActive(go, targets);
			else
				for (Transform t = go.m_Transform; (object)t != null; t = direction < 0 ? t.m_Parent : null)
					targets.Add(t.m_GameObject);
			foreach (GameObject target in targets)
			{
				if (!target.m_Running)
					continue;
				foreach (Component c in target.m_Components.ToArray())
					if (!c.m_Destroyed && Send(c, name, value, hasValue))
						received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void CollectActive(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectActive(child.m_GameObject, result);
		}

		// The per-frame messages: the parameterless method of that name, if the type has one.
		static readonly Dictionary<Type, MethodInfo>[] s_Loop = { new Dictionary<Type, MethodInfo>(), new Dictionary<Type, MethodInfo>(), new Dictionary<Type, MethodInfo>(), new Dictionary<Type, MethodInfo>() };
		static readonly string[] s_LoopNames = { "Update", "LateUpdate", "FixedUpdate", "OnGUI" };

		internal const int Update = 0, LateUpdate = 1, FixedUpdate = 2, OnGUI = 3;

		// Sends Update, LateUpdate, FixedUpdate or OnGUI to every started, enabled component of an active object.
		internal static void SendLoop(int which)
		{
			Dictionary<Type, MethodInfo> cache = s_Loop[which];
			foreach (Component c in Component.s_All.ToArray())
			{
				if (!c.m_Started || !c.m_EnabledSent || c.m_Destroyed)
					continue;
				Type type = c.GetType();
				MethodInfo m;
				if (!cache.TryGetValue(type, out m))
				{
					m = Pick(type, s_LoopNames[which], null, false);
					if (m != null && m.GetParameters().Length != 0)
						m = null;
					cache[type] = m;
				}
				if (m != null)
					Call(c, m, null);
			}
		}
	}
}
