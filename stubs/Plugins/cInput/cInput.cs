// Stand-in for cInput 2: named actions bound to a primary and a secondary input, axes made of two actions, and key rebinding by scanning; inputs are read through UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	// Shown for the binding being scanned, until a key is pressed.
	private const string ScanningText = ". . .";
	// An analog input counts as a pressed key beyond this.
	private const float PressThreshold = 0.5f;

	private class AxisSetting
	{
		public string negative;
		public string positive;
		public bool inverted;
		public float sensitivity = 3f;
		public float gravity = 3f;
		public float deadzone = 0.001f;
	}

	private static readonly List<string> actions = new List<string>();
	private static readonly Dictionary<string, string[]> bindings = new Dictionary<string, string[]>();
	private static readonly Dictionary<string, string[]> defaultBindings = new Dictionary<string, string[]>();
	private static readonly List<string> axisNames = new List<string>();
	private static readonly Dictionary<string, AxisSetting> axes = new Dictionary<string, AxisSetting>();
	// The analog inputs that read as pressed at the end of the last frame, for their down and up edges.
	private static readonly HashSet<string> analogPressedLastFrame = new HashSet<string>();
	private static cInputScanner scanner;
	private static string scanAction;
	private static int scanIndex;
	private static int scanStartFrame;

	public static float sensitivity = 3f;
	public static bool allowDuplicates;

	public static event Action<string, string, string> OnScanningComplete;

	public static bool scanning
	{
		get { return scanAction != null; }
	}

	// Defines an action with its default inputs; an action already defined keeps its current inputs.
	public static int SetKey(string action, string primary, string secondary)
	{
		if (!bindings.ContainsKey(action))
		{
			actions.Add(action);
			bindings[action] = new string[] { primary, secondary };
			defaultBindings[action] = new string[] { primary, secondary };
		}
		EnsureScanner();
		return actions.IndexOf(action);
	}

	// Defines (or redefines) an axis read as the positive action minus the negative one.
	public static int SetAxis(string axisName, string negative, string positive)
	{
		AxisSetting axis;
		if (!axes.TryGetValue(axisName, out axis))
		{
			axis = new AxisSetting();
			axes[axisName] = axis;
			axisNames.Add(axisName);
		}
		axis.negative = negative;
		axis.positive = positive;
		return axisNames.IndexOf(axisName);
	}

	public static bool IsKeyDefined(string action)
	{
		return bindings.ContainsKey(action);
	}

	public static bool GetKey(string action)
	{
		string[] inputs = Inputs(action);
		return inputs != null && (IsHeld(inputs[0]) || IsHeld(inputs[1]));
	}

	public static bool GetKeyDown(string action)
	{
		string[] inputs = Inputs(action);
		return inputs != null && (IsDown(inputs[0]) || IsDown(inputs[1]));
	}

	public static bool GetKeyUp(string action)
	{
		string[] inputs = Inputs(action);
		return inputs != null && (IsUp(inputs[0]) || IsUp(inputs[1]));
	}

	public static bool GetButton(string action)
	{
		return GetKey(action);
	}

	public static bool GetButtonDown(string action)
	{
		return GetKeyDown(action);
	}

	public static bool GetButtonUp(string action)
	{
		return GetKeyUp(action);
	}

	public static float GetAxisRaw(string axisName)
	{
		AxisSetting axis = Axis(axisName);
		if (axis == null)
			return 0f;
		float value = ActionValue(axis.positive) - ActionValue(axis.negative);
		return axis.inverted ? -value : value;
	}

	// The raw value with the axis' dead zone cut out.
	public static float GetAxis(string axisName)
	{
		AxisSetting axis = Axis(axisName);
		if (axis == null)
			return 0f;
		float value = GetAxisRaw(axisName);
		return Mathf.Abs(value) < axis.deadzone ? 0f : value;
	}

	public static float GetAxisSensitivity(string axisName)
	{
		AxisSetting axis = Axis(axisName);
		return axis != null ? axis.sensitivity : 0f;
	}

	public static float GetAxisGravity(string axisName)
	{
		AxisSetting axis = Axis(axisName);
		return axis != null ? axis.gravity : 0f;
	}

	public static float GetAxisDeadzone(string axisName)
	{
		AxisSetting axis = Axis(axisName);
		return axis != null ? axis.deadzone : 0f;
	}

	// Sets whether the axis reads inverted, and answers the new setting.
	public static bool AxisInverted(string axisName, bool invertedStatus)
	{
		AxisSetting axis = Axis(axisName);
		if (axis == null)
			return false;
		axis.inverted = invertedStatus;
		return invertedStatus;
	}

	public static string GetText(string action)
	{
		return GetText(action, 1);
	}

	// The name of the action's input: 1 primary, 2 secondary.
	public static string GetText(string action, int input)
	{
		string[] inputs = Inputs(action);
		if (inputs == null || input < 1 || input > 2)
			return string.Empty;
		if (scanAction == action && scanIndex == input)
			return ScanningText;
		return inputs[input - 1] ?? string.Empty;
	}

	// Waits for the next key pressed (from the next frame on) and binds it to the action's input (1 primary, 2 secondary).
	public static void ChangeKey(string action, int input)
	{
		if (Inputs(action) == null || input < 1 || input > 2)
			return;
		scanAction = action;
		scanIndex = input;
		scanStartFrame = Time.frameCount;
		EnsureScanner();
	}

	public static void ChangeKey(string action, string primary, string secondary)
	{
		string[] inputs = Inputs(action);
		if (inputs == null)
			return;
		inputs[0] = primary;
		inputs[1] = secondary;
	}

	// Puts every action back on the inputs it was defined with.
	public static void ResetInputs()
	{
		foreach (string action in actions)
		{
			bindings[action][0] = defaultBindings[action][0];
			bindings[action][1] = defaultBindings[action][1];
		}
	}

	private static string[] Inputs(string action)
	{
		string[] inputs;
		if (action != null && bindings.TryGetValue(action, out inputs))
			return inputs;
		Debug.LogError("cInput: no action named " + action);
		return null;
	}

	private static AxisSetting Axis(string axisName)
	{
		AxisSetting axis;
		if (axisName != null && axes.TryGetValue(axisName, out axis))
			return axis;
		Debug.LogError("cInput: no axis named " + axisName);
		return null;
	}

	private static float ActionValue(string action)
	{
		string[] inputs = Inputs(action);
		if (inputs == null)
			return 0f;
		return Mathf.Max(InputValue(inputs[0]), InputValue(inputs[1]));
	}

	// How far an input is pressed, 0 to 1 for keys; mouse motion may read more.
	private static float InputValue(string input)
	{
		if (string.IsNullOrEmpty(input))
			return 0f;
		KeyCode key;
		if (TryKey(input, out key))
			return Input.GetKey(key) ? 1f : 0f;
		string unityAxis;
		float direction;
		if (TryAnalog(input, out unityAxis, out direction))
			return Mathf.Max(0f, Input.GetAxisRaw(unityAxis) * direction);
		return 0f;
	}

	private static bool IsHeld(string input)
	{
		KeyCode key;
		if (TryKey(input, out key))
			return Input.GetKey(key);
		return InputValue(input) > PressThreshold;
	}

	private static bool IsDown(string input)
	{
		KeyCode key;
		if (TryKey(input, out key))
			return Input.GetKeyDown(key);
		return IsHeld(input) && !analogPressedLastFrame.Contains(input);
	}

	private static bool IsUp(string input)
	{
		KeyCode key;
		if (TryKey(input, out key))
			return Input.GetKeyUp(key);
		return !string.IsNullOrEmpty(input) && !IsHeld(input) && analogPressedLastFrame.Contains(input);
	}

	private static bool TryKey(string input, out KeyCode key)
	{
		key = KeyCode.None;
		return !string.IsNullOrEmpty(input) && !char.IsDigit(input[0]) && Enum.TryParse(input, out key);
	}

	// Mouse motion and wheel ("Mouse Left", "Mouse Wheel Up", ...) and joystick axes ("Joy1 Axis 6-"): the Unity axis and the direction read.
	private static bool TryAnalog(string input, out string unityAxis, out float direction)
	{
		unityAxis = null;
		direction = 0f;
		switch (input)
		{
			case "Mouse Left": unityAxis = "Mouse X"; direction = -1f; return true;
			case "Mouse Right": unityAxis = "Mouse X"; direction = 1f; return true;
			case "Mouse Down": unityAxis = "Mouse Y"; direction = -1f; return true;
			case "Mouse Up": unityAxis = "Mouse Y"; direction = 1f; return true;
			case "Mouse Wheel Down": unityAxis = "Mouse ScrollWheel"; direction = -1f; return true;
			case "Mouse Wheel Up": unityAxis = "Mouse ScrollWheel"; direction = 1f; return true;
		}
		if (input.StartsWith("Joy") && input.Contains(" Axis ") && (input.EndsWith("+") || input.EndsWith("-")))
		{
			unityAxis = input.Substring(0, input.Length - 1);
			direction = input.EndsWith("+") ? 1f : -1f;
			return true;
		}
		return false;
	}

	private static void EnsureScanner()
	{
		if (scanner == null)
		{
			GameObject go = new GameObject("cInput");
			UnityEngine.Object.DontDestroyOnLoad(go);
			scanner = go.AddComponent<cInputScanner>();
		}
	}

	// Each frame: a key pressed while scanning becomes the new binding; then the analog inputs' state is kept for the next frame's edges.
	internal static void EndOfFrame()
	{
		if (scanAction != null && Time.frameCount > scanStartFrame)
		{
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				if (key != KeyCode.None && Input.GetKeyDown(key))
				{
					string action = scanAction;
					bindings[action][scanIndex - 1] = key.ToString();
					scanAction = null;
					if (OnScanningComplete != null)
						OnScanningComplete(action, bindings[action][0], bindings[action][1]);
					break;
				}
			}
		}
		analogPressedLastFrame.Clear();
		foreach (string[] inputs in bindings.Values)
		{
			foreach (string input in inputs)
			{
				KeyCode key;
				if (!string.IsNullOrEmpty(input) && !TryKey(input, out key) && IsHeld(input))
					analogPressedLastFrame.Add(input);
			}
		}
	}
}

// The object that gives cInput its per-frame step.
internal class cInputScanner : MonoBehaviour
{
	private void LateUpdate()
	{
		cInput.EndOfFrame();
	}
}

// Input names of the Xbox pad's triggers, for bindings.
public static class Keys
{
	public const string Xbox1TriggerLeft = "Joy1 Axis 9+";
	public const string Xbox1TriggerRight = "Joy1 Axis 10+";
}
