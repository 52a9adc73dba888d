// Stand-in for the Unity engine: Object, the base of every engine object (fake null, name, id, Destroy, Find, DontDestroyOnLoad).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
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
			return name + " (" + GetType().FullName + ")";
		}

		// Unity's "fake null": a destroyed object compares equal to null.
		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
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

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj))
				PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyNow(obj);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored and assets are destroyed the same way, unlike Unity,
		/// which refuses to destroy an asset with an error unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!IsAlive(obj))
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				go.DestroyHierarchy();
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				else
					c.DestroyComponent();
				return;
			}
			obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target))
				return;
			Component c = target as Component;
			GameObject go = (object)c != null ? c.gameObject : target as GameObject;
			// Any GameObject gets the flag here, children too, while Unity only keeps root
			// GameObjects and warns when given one that has a parent.
			if ((object)go != null)
				go.m_DontDestroyOnLoad = true;
		}

		// Live objects: GameObjects active in the scene and the components on them (disabled ones too);
		// with includeInactiveAndAssets, the inactive ones and the loaded prefabs too.
		internal static List<Object> FindAll(Type type, bool includeInactiveAndAssets)
		{
			List<Object> result = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject go in GameObject.s_All)
					if (!go.m_Destroyed && (includeInactiveAndAssets && go.InMemory || go.m_Running))
						result.Add(go);
			}
			foreach (Component c in Component.s_All)
				if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactiveAndAssets && c.m_GameObject.InMemory || c.m_GameObject.m_Running))
					result.Add(c);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> all = FindAll(type, false);
			return all.Count > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return FindAll(type, false).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> all = FindAll(typeof(T), false);
			T[] result = new T[all.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)all[i];
			return result;
		}
	}
}
