/*
 * Static wrapper around cInput. Typed overloads for the Hacker, Misc and Spy control enums turn
 * the value into its name with EnumOptimization.Generics.Enum<T>.ToString and pass that string on.
 * The string-based members forward their arguments unchanged. Action names registered with cInput
 * must therefore match the enum member names exactly for the typed overloads to reach them.
 */
using UnityEngine;
using System;
using EnumOptimization.Generics;

public static class LAInput {
	private const float DEFAULT_CINPUT_SENSITIVITY = 3f;

	/// <summary>
	/// Scales relative to the baseline of 3: a sensitivity of 4.5 gives 1.5, 3 gives 1, and 0 gives
	/// 0.
	/// </summary>
	public static float GetSensitivityMultiplier() {
		return cInput.sensitivity / DEFAULT_CINPUT_SENSITIVITY;
	}

	public static float sensitivity {
		get {
			return cInput.sensitivity;
		}
		// Writes straight to cInput, so GetSensitivityMultiplier follows the new value.
		set {
			cInput.sensitivity = value;
		}
	}

	public static bool scanning {
		get {
			return cInput.scanning;
		}
	}

	public static bool allowDuplicates {
		get {
			return cInput.allowDuplicates;
		}
		set {
			cInput.allowDuplicates = value;
		}
	}

	/// <summary>
	/// Each enum overload in the GetButton, GetKey and Up/Down groups differs only in which enum it
	/// accepts, so adding a control set means adding a matching overload to every group.
	/// </summary>
	public static bool GetButton(Controls.Hacker b) {
		return cInput.GetButton(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(b));
	}

	public static bool GetButton(Controls.Misc b) {
		return cInput.GetButton(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(b));
	}

	public static bool GetButton(Controls.Spy b) {
		return cInput.GetButton(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(b));
	}

	public static bool GetButtonDown(Controls.Hacker b) {
		return cInput.GetButtonDown(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(b));
	}

	public static bool GetButtonDown(Controls.Misc b) {
		return cInput.GetButtonDown(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(b));
	}

	public static bool GetButtonDown(Controls.Spy b) {
		return cInput.GetButtonDown(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(b));
	}

	public static bool GetButtonUp(Controls.Hacker b) {
		return cInput.GetButtonUp(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(b));
	}

	public static bool GetButtonUp(Controls.Misc b) {
		return cInput.GetButtonUp(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(b));
	}
	
	public static bool GetButtonUp(Controls.Spy b) {
		return cInput.GetButtonUp(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(b));
	}

	/// <summary>
	/// The action string here is the name the typed overloads later look up, so it should equal a
	/// Controls enum member name. The int result comes from cInput and is passed back untouched.
	/// </summary>
	public static int SetKey(string action, string primary, string secondary) {
		return cInput.SetKey(action, primary, secondary);
	}

	public static bool GetKey(Controls.Hacker k) {
		return cInput.GetKey(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(k));
	}

	public static bool GetKey(Controls.Misc k) {
		return cInput.GetKey(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(k));
	}

	public static bool GetKey(Controls.Spy k) {
		return cInput.GetKey(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(k));
	}

	public static bool GetKeyDown(Controls.Hacker k) {
		return cInput.GetKeyDown(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(k));
	}

	public static bool GetKeyDown(Controls.Misc k) {
		return cInput.GetKeyDown(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(k));
	}

	public static bool GetKeyDown(Controls.Spy k) {
		return cInput.GetKeyDown(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(k));
	}

	public static bool GetKeyUp(Controls.Hacker k) {
		return cInput.GetKeyUp(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(k));
	}

	public static bool GetKeyUp(Controls.Misc k) {
		return cInput.GetKeyUp(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(k));
	}

	public static bool GetKeyUp(Controls.Spy k) {
		return cInput.GetKeyUp(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(k));
	}

	/// <summary>
	/// Axes have no enum overloads, so callers must reuse the axis string given to SetAxis when
	/// reading it through GetAxis and the related getters.
	/// </summary>
	public static int SetAxis(string action, string negative, string positive ) {
		return cInput.SetAxis(action, negative, positive);
	}
	
	public static float GetAxis(string axis) {
		return cInput.GetAxis(axis);
	}

	public static float GetAxisDeadzone(string a) {
		return cInput.GetAxisDeadzone(a);
	}

	public static float GetAxisGravity(string a) {
		return cInput.GetAxisGravity(a);
	}

	public static float GetAxisRaw (string axis) {
		return cInput.GetAxisRaw(axis);
	}

	public static float GetAxisSensitivity(string a) {
		return cInput.GetAxisSensitivity(a);
	}

	/// <summary>
	/// Forwards both arguments unchanged; cInput decides how invertedStatus is applied.
	/// </summary>
	public static bool AxisInverted(string axis, bool invertedStatus) {
		return cInput.AxisInverted(axis, invertedStatus);
	}

	public static string GetText(Controls.Hacker t) {
		return cInput.GetText(EnumOptimization.Generics.Enum<Controls.Hacker>.ToString(t));
	}

	public static string GetText(Controls.Misc t) {
		return cInput.GetText(EnumOptimization.Generics.Enum<Controls.Misc>.ToString(t));
	}

	public static string GetText(Controls.Spy t) {
		return cInput.GetText(EnumOptimization.Generics.Enum<Controls.Spy>.ToString(t));
	}

	/// <summary>
	/// String overloads skip the enum conversion, so they also reach actions that have no Controls
	/// member.
	/// </summary>
	public static string GetText(string action, int input ) {
		return cInput.GetText( action, input );
	}

	public static string GetText(string action) {
		return cInput.GetText( action );
	}

	public static void ChangeKey(string Action, int input) {
		cInput.ChangeKey(Action, input);
	}

	/// <summary>
	/// ChangeKey and ResetInputs act on cInput's bindings directly, and this class caches nothing,
	/// so there is no local state to refresh afterwards.
	/// </summary>
	public static void ChangeKey(string Action, string primary, string secondary) {
		cInput.ChangeKey(Action, primary, secondary);
	}

	public static void ResetInputs() {
		cInput.ResetInputs();
	}

	public static bool IsKeyDefined(string Action) {
		return cInput.IsKeyDefined(Action);
	}
}
