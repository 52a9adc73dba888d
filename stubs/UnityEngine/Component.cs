// Stand-in for the Unity engine: Component (what lives on a GameObject) and Behaviour (a component that can be enabled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		// every component not destroyed yet, in the order they were added (the order of the script messages)
		internal static readonly List<Component> s_All = new List<Component>();
		internal static bool s_Dirty;

		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_EnabledSent;    // OnEnable sent, OnDisable not yet: gets the per-frame messages
		internal bool m_Started;
		internal bool m_StartQueued;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.m_Transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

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

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return m_GameObject.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return m_GameObject.GetComponentInChildren(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return m_GameObject.GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public Component GetComponentInParent(Type type)
		{
			return m_GameObject.GetComponentInParent(type);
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

		public void BroadcastMessage(string methodName)
		{
			m_GameObject.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			m_GameObject.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName)
		{
			m_GameObject.SendMessageUpwards(methodName);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			m_GameObject.SendMessageUpwards(methodName, value);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessageUpwards(methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessageUpwards(methodName, value, options);
		}

		// whether the per-frame messages may reach it (a disabled Behaviour gets none)
		internal virtual bool IsEnabled
		{
			get { return true; }
		}

		// its GameObject became active in the scene, or it was added to an active one
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Messages.Send(this, "Awake");
			}
			if (m_Destroyed || !m_GameObject.m_Running || !IsEnabled || m_EnabledSent)
				return;
			m_EnabledSent = true;
			Messages.Send(this, "OnEnable");
			if (!m_Started)
				PlayerLoop.QueueStart(this);
		}

		internal void Deactivate()
		{
			if (m_EnabledSent)
			{
				m_EnabledSent = false;
				Messages.Send(this, "OnDisable");
			}
			MonoBehaviour mb = this as MonoBehaviour;
			if ((object)mb != null)
				mb.StopAllCoroutines();
		}

		internal void DestroyComponent()
		{
			Deactivate();
			if (m_Awoken)
				Messages.Send(this, "OnDestroy");
			m_GameObject.m_Components.Remove(this);
			m_Destroyed = true;
			s_Dirty = true;
		}
	}

	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>
		/// On a component that has been destroyed, this getter and setter still read and store the
		/// flag, and the setter then returns quietly; Unity throws a MissingReferenceException when
		/// a destroyed object is accessed.
		/// </summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_Destroyed || !m_Awoken || !m_GameObject.m_Running)
					return;
				if (value)
				{
					Activate();
				}
				else if (m_EnabledSent)
				{
					m_EnabledSent = false;
					Messages.Send(this, "OnDisable");
				}
			}
		}

		internal override bool IsEnabled
		{
			get { return m_Enabled; }
		}
	}
}
