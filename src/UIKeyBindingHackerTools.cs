using UnityEngine;

/// <summary>
/// Trigger the OnClick() event on the specified target when any of the specified keys are pressed.
/// </summary>

public class UIKeyBindingHackerTools : UIKeyBinding { }
