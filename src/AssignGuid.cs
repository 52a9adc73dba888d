using System;
using UnityEngine;


public static class AssignGuid {
	
	/// <summary>
	/// The indicator for an invalid GUID.
	/// </summary>
	/// <returns>
	/// An empty string
	/// </returns>
	public static string GetInvalidGuid() {
		return string.Empty;
	}
	
	/// <summary>
	/// Checks if the GUID is valid or not.
	/// </summary>
	/// <param name="guid">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public static bool IsValidGuid(string guid) {
		// Any non-empty string counts as valid; its format is not checked.
		return !string.IsNullOrEmpty(guid);
	}
	
	public static bool TryUpdateGuid(Component comp) {
        SaveManager.GuidLink link = SaveManager.GetGuidLink(comp);

        // An existing guid is never replaced, so ids stay stable across runs.
        if (!IsValidGuid(link.guid))
        {
            link.guid = GetGuid();
            // Returns true only when a new guid was assigned.
            return true;
        }

        return false;
	}
	
	public static string GetGuid() {
		return System.Guid.NewGuid().ToString();
	}
}
