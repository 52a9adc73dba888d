// Stand-in for the Unity engine: PlayerLoop, the host's handle on the engine (not a Unity API): the frame loop, scenes, assets, input and the animation's output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// Other parts of the engine hook their per-step work here (physics triggers, agents' motion, ...).
		internal static readonly List<Action> fixedStepHooks = new List<Action>();
		internal static readonly List<Action> frameHooks = new List<Action>();
		internal static readonly List<Action> resetHooks = new List<Action>();

		// Called by Application.LoadLevel with the scene's name, once the old scene is gone: the host builds the scene.
		public static Action<string> SceneLoader;

		public static Vector3 mousePosition;

		public static bool quitRequested { get; internal set; }

		static readonly List<Component> s_PendingStarts = new List<Component>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static bool s_QuitSent;

		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly List<Event> s_KeyEvents = new List<Event>();

		// One frame: time, Start, fixed steps, frame hooks, Update, coroutines, Invoke, animation, LateUpdate, OnGUI, end of frame.
		public static void RunFrame()
		{
			Time.BeginFrame();
			RunStarts();
			while (Time.fixedDeltaTime > 0f && Time.s_NextFixedTime <= Time.s_Time)
			{
				Time.s_FixedTime = Time.s_NextFixedTime;
				Time.s_NextFixedTime += Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				Messages.SendLoop(Messages.FixedUpdate);
				RunHooks(fixedStepHooks);
				Coroutine.Run(Coroutine.Phase.FixedUpdate);
				Time.s_InFixedStep = false;
			}
			RunHooks(frameHooks);
			RunStarts();
			Messages.SendLoop(Messages.Update);
			Coroutine.Run(Coroutine.Phase.Update);
			Invocation.RunDue();
			Animator.UpdateAll();
			Messages.SendLoop(Messages.LateUpdate);
			SendOnGUI();
			Coroutine.Run(Coroutine.Phase.EndOfFrame);
			RunDestroys();
			if (Application.s_PendingLevel != null)
				LoadPendingLevel();
			if (quitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				foreach (Component c in Component.s_All.ToArray())
					if (!c.m_Destroyed && c.m_GameObject.m_Running)
						Messages.Send(c, "OnApplicationQuit");
			}
			EndFrameInput();
		}

		// Runs frames; stops early once Application.Quit was called.
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !quitRequested; i++)
				RunFrame();
		}

		static void RunHooks(List<Action> hooks)
		{
			foreach (Action hook in hooks.ToArray())
			{
				try
				{
					hook();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void QueueStart(Component c)
		{
			if (c.m_StartQueued)
				return;
			c.m_StartQueued = true;
			s_PendingStarts.Add(c);
		}

		static void RunStarts()
		{
			while (s_PendingStarts.Count > 0)
			{
				Component[] pending = s_PendingStarts.ToArray();
				s_PendingStarts.Clear();
				foreach (Component c in pending)
				{
					c.m_StartQueued = false;
					if (c.m_Started || c.m_Destroyed || !c.m_EnabledSent)
						continue;
					c.m_Started = true;
					Messages.Send(c, "Start");
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100 && s_PendingDestroys.Count > 0; guard++)
			{
				List<KeyValuePair<Object, double>> due = s_PendingDestroys.FindAll(p => p.Value <= Time.s_Time);
				if (due.Count == 0)
					break;
				s_PendingDestroys.RemoveAll(p => p.Value <= Time.s_Time);
				foreach (KeyValuePair<Object, double> p in due)
					Object.DestroyNow(p.Key);
			}
			if (Component.s_Dirty)
			{
				Component.s_Dirty = false;
				Component.s_All.RemoveAll(c => c.m_Destroyed);
			}
		}

		// The end of a frame that called Application.LoadLevel: the old scene goes, the host builds the new one.
		static void LoadPendingLevel()
		{
			string level = Application.s_PendingLevel;
			Application.s_PendingLevel = null;
			foreach (GameObject go in GameObject.s_All.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset && !go.m_DontDestroyOnLoad && (object)go.m_Transform.m_Parent == null)
					Object.DestroyNow(go);
			int index = Application.SetLoadedLevel(level);
			Time.s_LevelLoadTime = Time.s_Time;
			if (SceneLoader != null)
			{
				GameObject.s_SceneLoading = new List<GameObject>();
				try
				{
					SceneLoader(level);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				List<GameObject> scene = GameObject.s_SceneLoading;
				GameObject.s_SceneLoading = null;
				GameObject.ActivateComponents(scene);
			}
			foreach (Component c in Component.s_All.ToArray())
				if (!c.m_Destroyed && c.m_GameObject.m_Running)
					Messages.Send(c, "OnLevelWasLoaded", index, true);
		}

		// Destroys every scene object at once and starts over: time, input, scene, Quit; registered assets stay.
		public static void Reset()
		{
			for (int guard = 0; guard < 10; guard++)
			{
				List<GameObject> roots = GameObject.s_All.FindAll(go => !go.m_IsAsset && (object)go.m_Transform.m_Parent == null);
				if (roots.Count == 0)
					break;
				foreach (GameObject go in roots)
					Object.DestroyNow(go);
			}
			Component.s_All.RemoveAll(c => c.m_Destroyed);
			Component.s_Dirty = false;
			Coroutine.s_Running.Clear();
			Invocation.s_Pending.Clear();
			s_PendingStarts.Clear();
			s_PendingDestroys.Clear();
			RunHooks(resetHooks);
			Time.Reset();
			Application.ResetLevels();
			quitRequested = false;
			s_QuitSent = false;
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Tapped.Clear();
			s_Axes.Clear();
			s_KeyEvents.Clear();
			mousePosition = Vector3.zero;
		}

		// The host's stand-in for an asset file: Resources.Load finds it under this path. A GameObject
		// registered here is a prefab: out of the scene, it gets no messages (build it inactive, register it, then activate it).
		public static void RegisterAsset(string path, Object asset)
		{
			s_Assets[path] = asset;
			Resources.s_Cache.Clear();
			Component c = asset as Component;
			GameObject go = (object)c != null ? c.m_GameObject : asset as GameObject;
			if ((object)go != null)
			{
				go = go.m_Transform.root.m_GameObject;
				go.m_IsAsset = true;
				go.RefreshActivation();
			}
		}

		public static void ClearAssets()
		{
			foreach (Object asset in s_Assets.Values)
			{
				Component c = asset as Component;
				GameObject go = (object)c != null ? c.m_GameObject : asset as GameObject;
				if ((object)go != null)
					Object.DestroyNow(go.m_Transform.root.m_GameObject);
			}
			s_Assets.Clear();
			Resources.s_Cache.Clear();
		}

		// The key goes down this frame and comes up the next.
		public static void PressKey(KeyCode key)
		{
			s_Held.Add(key);
			s_Down.Add(key);
			s_Tapped.Add(key);
		}

		public static void HoldKey(KeyCode key, bool down)
		{
			s_Tapped.Remove(key);
			if (down && s_Held.Add(key))
				s_Down.Add(key);
			else if (!down && s_Held.Remove(key))
				s_Up.Add(key);
		}

		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		// A key event for the GUI this frame (keyCode Return with character '\n', a letter with its character,
		// Backspace): OnGUI is sent once for each, in order, before the frame's repaint.
		public static void KeyEvent(KeyCode keyCode, char character)
		{
			s_KeyEvents.Add(new Event { type = EventType.KeyDown, keyCode = keyCode, character = character });
		}

		static void SendOnGUI()
		{
			Event[] events = s_KeyEvents.ToArray();
			s_KeyEvents.Clear();
			foreach (Event e in events)
			{
				Event.s_Current = e;
				Messages.SendLoop(Messages.OnGUI);
			}
			Event.s_Current = new Event();
			Messages.SendLoop(Messages.OnGUI);
		}

		// The animation's output, as the animator's assets would give it, kept until set again. The layer's current
		// state (its name as the scripts write it, "Layer.State"; its tag; normalizedTime); setting it ends a transition.
		public static void SetAnimatorState(Animator animator, int layer, string name, string tag, float normalizedTime = 0f)
		{
			animator.m_Current[layer] = new AnimatorStateInfo { m_Name = name, m_Tag = tag, m_NormalizedTime = normalizedTime };
			animator.m_Next.Remove(layer);
		}

		// The state the layer is passing to: IsInTransition(layer) is true until it is set again with name null
		// (or the current state is set).
		public static void SetAnimatorNextState(Animator animator, int layer, string name, string tag, float normalizedTime = 0f)
		{
			if (name == null)
				animator.m_Next.Remove(layer);
			else
				animator.m_Next[layer] = new AnimatorStateInfo { m_Name = name, m_Tag = tag, m_NormalizedTime = normalizedTime };
		}

		// The root motion, from the next animation update on: velocity in metres per second in the animator's local
		// space (forward is where it faces), turn in degrees per second (Euler angles); each frame's deltaPosition is
		// the velocity turned to world space times deltaTime. Zero for none.
		public static void SetRootMotion(Animator animator, Vector3 velocity, Vector3 turn)
		{
			animator.m_RootVelocity = velocity;
			animator.m_RootTurn = turn;
		}

		static void EndFrameInput()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode key in s_Tapped)
			{
				s_Held.Remove(key);
				s_Up.Add(key);
			}
			s_Tapped.Clear();
		}
	}
}
