// Stand-in for the Unity engine: GameObject (components, activation, tags, Find, messages, destruction).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		// every GameObject not destroyed yet, scene objects and registered assets, in creation order
		internal static readonly List<GameObject> s_All = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Running;        // the last activation applied: active in the scene, not an asset, not being built or destroyed
		internal bool m_Constructing;   // being cloned by Instantiate
		internal bool m_Destroying;
		internal bool m_IsAsset;        // registered with PlayerLoop.RegisterAsset: a prefab, not in the scene
		internal bool m_Loaded;         // a registered prefab that Resources.Load has given out: in memory from then on
		internal bool m_DontDestroyOnLoad;
		internal string m_Tag = "Untagged";
		internal int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			RefreshActivation();
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool constructing)
		{
			m_Name = name;
			m_Constructing = constructing;
			s_All.Add(this);
			m_Transform = new Transform();
			Attach(m_Transform);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored here. Unity throws a UnityException when the tag is not defined
			// in the Tag Manager.
			set { m_Tag = value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is kept here. Unity logs an error for a layer outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined gives false here without a message. Unity logs an error
			// for it.
			return m_Tag == tag;
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		// A scene object, or a prefab once loaded: what Resources.FindObjectsOfTypeAll lists.
		internal bool InMemory
		{
			get { return !m_Transform.root.m_GameObject.m_IsAsset || m_Transform.root.m_GameObject.m_Loaded; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset)
						return false;
				return true;
			}
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			RefreshActivation();
		}

		internal bool ShouldRun()
		{
			if (m_Destroyed)
				return false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject g = t.m_GameObject;
				if (!g.m_ActiveSelf || g.m_IsAsset || g.m_Constructing || g.m_Destroying)
					return false;
			}
			return true;
		}

		// Applies a change of activation to this object and its children: Awake/OnEnable or OnDisable.
		// The whole hierarchy takes its new state first, so a script's Awake finds its children active.
		internal void RefreshActivation()
		{
			if (s_SceneLoading != null)
			{
				ApplyRunning(s_SceneLoading);
				return;
			}
			var changed = new List<GameObject>();
			ApplyRunning(changed);
			ActivateComponents(changed);
		}

		// While the host builds a scene, its objects take their active state at once and their
		// scripts get Awake/OnEnable only after the whole scene is there, as in a Unity scene load.
		internal static List<GameObject> s_SceneLoading;

		internal static void ActivateComponents(List<GameObject> changed)
		{
			foreach (GameObject go in changed)
			{
				bool run = go.m_Running;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (go.m_Running != run)
						break;
					if (run)
						c.Activate();
					else
						c.Deactivate();
				}
			}
		}

		void ApplyRunning(List<GameObject> changed)
		{
			bool run = ShouldRun();
			if (run != m_Running)
			{
				m_Running = run;
				changed.Add(this);
			}
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.ApplyRunning(changed);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			Component.s_All.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
						AddComponent(needed);
			Component c = (Component)CreateBlank(componentType);
			FillSerializedFields(c, 0);
			Attach(c);
			if (m_Running && s_SceneLoading == null)
				c.Activate();
			return c;
		}

		public Component AddComponent(string className)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(className, false);
				if (t != null && typeof(Component).IsAssignableFrom(t))
					return AddComponent(t);
			}
			Debug.LogError("AddComponent asking for invalid type " + className);
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
				if (c is T)
					result.Add((T)(object)c);
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					result.Add(c);
			return result.ToArray();
		}

		// This object and its children, depth first; only those active in the hierarchy unless includeInactive.
		internal void CollectInChildren(Type type, bool includeInactive, bool firstOnly, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, firstOnly, result);
				if (firstOnly && result.Count > 0)
					return;
			}
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, false, true, result);
			return result.Count > 0 ? result[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, false, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = (T)(object)found[i];
			return result;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, false, found);
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				Component c = t.m_GameObject.GetComponent(type);
				if ((object)c != null)
					return c;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Messages.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, null, false, options, 0);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, value, true, options, 0);
		}

		public void BroadcastMessage(string methodName)
		{
			Messages.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, 1);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messages.SendMessage(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, 1);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, null, false, options, 1);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, parameter, true, options, 1);
		}

		public void SendMessageUpwards(string methodName)
		{
			Messages.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, -1);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			Messages.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, -1);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, null, false, options, -1);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Messages.SendMessage(this, methodName, value, true, options, -1);
		}

		// A name finds an active root or child object; a path "a/b/c" walks down from an active root ("/a/b" likewise).
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in s_All)
					if (go.m_Running && go.m_Name == name)
						return go;
				return null;
			}
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in s_All)
			{
				if (!go.m_Running || (object)go.m_Transform.m_Parent != null || go.m_Name != parts[0])
					continue;
				Transform t = parts.Length > 1 ? go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.m_Transform;
				if ((object)t != null && t.m_GameObject.m_Running)
					return t.m_GameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws.
			foreach (GameObject go in s_All)
				if (go.m_Running && go.m_Tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			// A tag that is not defined gives an empty array here, while Unity throws.
			foreach (GameObject go in s_All)
				if (go.m_Running && go.m_Tag == tag)
					result.Add(go);
			return result.ToArray();
		}

		// OnDisable for everything in the hierarchy, then OnDestroy, then the objects count as null.
		internal void DestroyHierarchy()
		{
			if (m_Destroying || m_Destroyed)
				return;
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(all);
			foreach (GameObject g in all)
				g.m_Destroying = true;
			RefreshActivation();
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c.m_Awoken)
						Messages.Send(c, "OnDestroy");
			Transform parent = m_Transform.m_Parent;
			if ((object)parent != null)
			{
				parent.m_Children.Remove(m_Transform);
				m_Transform.m_Parent = null;
			}
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					Component.s_Dirty = true;
				}
			}
			s_All.RemoveAll(g => g.m_Destroyed);
		}

		void CollectHierarchy(List<GameObject> all)
		{
			all.Add(this);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectHierarchy(all);
		}
	}
}
