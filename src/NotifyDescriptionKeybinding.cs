/*
 * Shows the description for "Keybinding" plus the button's action while hovered; with no button,
 * the key is just "Keybinding".
 */
using UnityEngine;

public class NotifyDescriptionKeybinding : MonoBehaviour
{
	public KeybindingButton keybindingButton;

	private void OnHover(bool isOver)
	{
		if(isOver)
		{
			string keybindLabel = keybindingButton != null ? keybindingButton.Action : null;
			OptionsDescription.instance.ChangeDescription("Keybinding" + keybindLabel);
		}
		else
		{
			OptionsDescription.instance.ChangeDescription(null);
		}
	}
}
