// Stand-in for the Unity engine: Input; no device here: keys, mouse buttons (the keys Mouse0..) and axes are what the host set through PlayerLoop.
using System;

namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKey(KeyCode key)
		{
			return PlayerLoop.s_Held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return PlayerLoop.s_Down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return PlayerLoop.s_Up.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(KeyFromName(name));
		}

		// Unity's key names: "a", "1", "[1]" (keypad), "f1", "space", "left shift", ...
		static KeyCode KeyFromName(string name)
		{
			string n = name.ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
				return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
				return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
				return KeyCode.Keypad0 + (n[1] - '0');
			int f;
			if (n.Length > 1 && n[0] == 'f' && int.TryParse(n.Substring(1), out f) && f >= 1 && f <= 15)
				return KeyCode.F1 + (f - 1);
			switch (n)
			{
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "return": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "delete": return KeyCode.Delete;
				case "-": return KeyCode.Minus;
				case "[*]": return KeyCode.KeypadMultiply;
				case "enter": return KeyCode.KeypadEnter;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "left cmd": return KeyCode.LeftCommand;
			}
			// Names Unity accepts but this switch lacks, such as "home", throw here.
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis the host never set reads 0 here. Unity throws an ArgumentException for an
			// axis missing from its Input Manager.
			return PlayerLoop.s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			// Gives the same value as GetAxis here. Unity's raw reading skips the smoothing that
			// GetAxis applies.
			return GetAxis(axisName);
		}

		public static Vector3 mousePosition
		{
			get { return PlayerLoop.mousePosition; }
		}
	}
}
